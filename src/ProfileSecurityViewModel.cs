/*
 * Exposes a configuration's encryption and permission settings as bindable properties. Each getter
 * reads one key of the SettingsModel as a bool or a string. Each setter writes the value back and
 * raises change notices for itself and for AnyPasswordDefined.
 */
namespace BrewerUI
{
    /// <summary>
    /// The security settings of a configuration; each property is the model property of the same
    /// meaning.
    /// </summary>
    public class ProfileSecurityViewModel : ProfileSecurityAbstractViewModel
    {
        private readonly SettingsModel model_;

        public ProfileSecurityViewModel(SettingsModel model)
        {
            model_ = model;
        }

        /// <summary>
        /// The shared reader for the boolean keys; the two passwords read their keys as strings
        /// instead.
        /// </summary>
        private bool Get(string name)
        {
            return model_.GetProperty(name).asBool();
        }

        /// <summary>
        /// Generic so that bool and string values share one path. AnyPasswordDefined is announced
        /// on every change, the boolean ones included, so anything bound to it reads it again.
        /// </summary>
        private void Set<T>(string name, T value, string property)
        {
            model_.SetProperty(name, value);
            OnPropertyChanged(property);
            OnPropertyChanged("AnyPasswordDefined");
        }

        /// <summary>
        /// Key names differ from property names: UseEncryption is stored as Encrypt, ReadAloud as
        /// EncryptEnableExtract and EditOperations as EncryptEnableAssembling.
        /// </summary>
        public override bool UseEncryption { get => Get("Encrypt"); set => Set("Encrypt", value, "UseEncryption"); }

        public override bool AskForPassword { get => Get("EncryptAskForPasswordEnabled"); set => Set("EncryptAskForPasswordEnabled", value, "AskForPassword"); }

        public override string UserPassword { get => model_.GetProperty("EncryptUserPassword").asString(); set => Set("EncryptUserPassword", value, "UserPassword"); }

        public override string OwnerPassword { get => model_.GetProperty("EncryptOwnerPassword").asString(); set => Set("EncryptOwnerPassword", value, "OwnerPassword"); }

        public override bool Printing { get => Get("EncryptEnablePrinting"); set => Set("EncryptEnablePrinting", value, "Printing"); }

        public override bool ChangeDocument { get => Get("EncryptEnableModifying"); set => Set("EncryptEnableModifying", value, "ChangeDocument"); }

        public override bool Comment { get => Get("EncryptEnableNotes"); set => Set("EncryptEnableNotes", value, "Comment"); }

        public override bool CopyContents { get => Get("EncryptEnableClipboard"); set => Set("EncryptEnableClipboard", value, "CopyContents"); }

        public override bool ReadAloud { get => Get("EncryptEnableExtract"); set => Set("EncryptEnableExtract", value, "ReadAloud"); }

        public override bool FillInForms { get => Get("EncryptEnableForms"); set => Set("EncryptEnableForms", value, "FillInForms"); }

        public override bool EditOperations { get => Get("EncryptEnableAssembling"); set => Set("EncryptEnableAssembling", value, "EditOperations"); }
    }
}
