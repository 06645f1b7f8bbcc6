/*
 * Abstract base for the profile security view models. Subclasses supply the encryption flags, both
 * passwords and the permission flags, and the base derives AnyPasswordDefined from the two
 * passwords.
 */
namespace BrewerUI {
    public abstract class ProfileSecurityAbstractViewModel : ViewModelBase
    {
        public bool AnyPasswordDefined
        {
            // Blank counts as unset. A user password of "  " and a null owner password give false.
            // This property raises no change of its own; PostOptions re-reads it on any
            // PropertyChanged.
            get { return !string.IsNullOrWhiteSpace(UserPassword) || !string.IsNullOrWhiteSpace(OwnerPassword); }
        }

        public abstract bool AskForPassword { get; set; }

        public abstract bool UseEncryption { get; set; }

        public abstract string UserPassword { get; set; }

        public abstract string OwnerPassword { get; set; }

        public abstract bool Printing { get; set; }

        public abstract bool ChangeDocument { get; set; }

        public abstract bool Comment { get; set; }

        public abstract bool CopyContents { get; set; }

        public abstract bool ReadAloud { get; set; }

        public abstract bool FillInForms { get; set; }

        public abstract bool EditOperations { get; set; }
    }
}
