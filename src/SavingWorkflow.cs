/*
 * Moves a print job from the profile selection to its save: stateAccomplished and stateSkipped
 * move state_ forward through up to three optional post-option pages, and then save() runs the
 * format, existing-file and open-with dialogs. Each step checks state_ against the SavingState
 * order, so the order in which that enum declares its states decides which pages still come. All
 * answers are stored in job_, while the update page reads the connector directly. A cancelled
 * dialog goes back to the profile selection; a finished one sets the window's DialogResult.
 */
using System.IO;

namespace BrewerUI
{
    /// <summary>
    /// Leads a print job from the profile selection through the post options and the save
    /// dialogs. The main window stays open as a dialog until the job is saved or cancelled.
    /// </summary>
    public class SavingWorkflow
    {
        private readonly MainWindow window_;
        private readonly SettingsConnector connector_;
        private readonly SettingsModel job_;
        /// <summary>
        /// The step that is showing now. It is set before each page or dialog opens, so the next
        /// call to stateSkipped starts its search after that step.
        /// </summary>
        private SavingState state_;

        public SavingWorkflow(MainWindow window, ProfileManager manager)
        {
            window_ = window;
            connector_ = manager.Connector;
            // Every answer in this workflow is written below "Job/Configuration" in the manager's
            // store.
            job_ = new SettingsModel(connector_, "Job/Configuration");
        }

        /// <summary>
        /// Shows the profile selection; true when the job was saved, false when cancelled.
        /// </summary>
        public bool run()
        {
            return window_.NavigateToProfileSelection(this);
        }

        public void setState(SavingState state)
        {
            state_ = state;
        }

        public void stateAccomplished()
        {
            // Only steps after the profile selection commit the window's post actions. Both paths
            // then pick the next step in the same way.
            if (state_ != SavingState.SelectProfile)
                window_.commitPostActions();
            stateSkipped();
        }

        public void stateSkipped()
        {
            // A branch runs only when its state comes later in the enum than state_. For example,
            // coming back from PostOptionUpdate, the update test fails and the security and
            // FatturaPA tests decide. An empty update URL skips that page.
            if (state_ < SavingState.PostOptionUpdate && connector_.getProperty("update:response:url") != "")
            {
                setState(SavingState.PostOptionUpdate);
                window_.NavigateToPostOptionsAsync(new PostOptionUpdate(connector_), this);
            }
            else if (state_ < SavingState.PostOptionSecurity && job_.GetProperty("EncryptAskForPasswordEnabled").asBool())
            {
                setState(SavingState.PostOptionSecurity);
                ProfileSecurity security = new ProfileSecurity(job_);
                security.usedAsPostOption();
                window_.NavigateToPostOptionsAsync(security, this);
            }
            else if (state_ < SavingState.PostOptionFatturaPA && job_.GetProperty("UseMarkup").asBool()
                && job_.GetProperty("InvoiceType").asEnum<InvoiceType>() == InvoiceType.fatturapa)
            {
                // Both conditions must hold. A missing InvoiceType reads as the enum's 0.
                setState(SavingState.PostOptionFatturaPA);
                window_.NavigateToPostOptionsAsync(new PostOptionFatturaPA(job_), this);
            }
            else
                save();
        }

        /// <summary>
        /// Asks for the output format, what to do with an existing file and how to open the
        /// result. A cancelled dialog goes back to the profile selection.
        /// </summary>
        private void save()
        {
            setState(SavingState.SelectFormat);
            FormatDialog format = new FormatDialog { Owner = window_ };
            // ShowDialog returns bool?, so a window closed without a result (null) counts as a
            // cancel, just like false.
            if (format.ShowDialog() != true)
            {
                window_.NavigateToProfileSelection(this);
                return;
            }
            job_.SetProperty("OutputFormat", format.Format);
            job_.SetProperty("HybridSource", format.Filename);

            string destination = job_.GetProperty("DestinationFilename").asString();
            if (File.Exists(destination))
            {
                setState(SavingState.FilenameExists);
                FilenameExistsDialog exists = new FilenameExistsDialog(destination, !job_.GetProperty("UseTiff").asBool()) { Owner = window_ };
                exists.ShowDialog();
                if (!exists.DialogSuccess)
                {
                    window_.NavigateToProfileSelection(this);
                    return;
                }
                job_.SetProperty("FileExistsAction", exists.Action);
                // Only the auto-numbering choice changes the destination: the dialog's file name
                // is placed in the existing file's folder.
                if (exists.Action == FileExists.save_to_auto_destination)
                    job_.SetProperty("DestinationFilename", Path.Combine(Path.GetDirectoryName(destination), exists.AutoNumberingFilename));
            }

            setState(SavingState.OpenWith);
            // The dialog gets whether the format is Epdf, whether markup is on and the application
            // name. Its first argument is always false here.
            OpenWithDialog openWith = new OpenWithDialog(false, format.Format == OutputFormat.Epdf,
                job_.GetProperty("UseMarkup").asBool(), connector_.getProperty("ApplicationName")) { Owner = window_ };
            if (openWith.ShowDialog() != true)
            {
                window_.NavigateToProfileSelection(this);
                return;
            }
            job_.SetProperty("OpenWithState", openWith.GetOpenWithState());

            setState(SavingState.Saved);
            // In WPF, setting DialogResult closes a window shown with ShowDialog and makes that
            // call return true.
            window_.DialogResult = true;
        }
    }
}
