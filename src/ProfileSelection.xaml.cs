/*
 * Code-behind of the profile page. It lists the manager's profiles, rebuilds the settings pages
 * for the selected one, and opens a dialog to add, copy or rename profiles. Save copies the
 * selected profile's configuration to the job and tells the workflow the step is done. Cancel sets
 * a false dialog result on the window.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BrewerUI
{
    /// <summary>
    /// The profile list with the selected profile's pages. Save makes the selection the job's
    /// profile.
    /// </summary>
    public partial class ProfileSelection : UserControl
    {
        private readonly ProfileManager manager_;
        private readonly SavingWorkflow workflow_;

        public ProfileSelection(ProfileManager manager, SavingWorkflow workflow, bool isFake)
        {
            manager_ = manager;
            workflow_ = workflow;
            DataContext = manager;
            InitializeComponent();

            TheHeader.SetConnector(manager.Connector);
            string used = manager.Connector.getProperty("Job/UsedProfile");
            // Preselects the profile recorded as Job/UsedProfile, else the first one; with no
            // profiles nothing is selected, and Save then does nothing.
            ProfileList.SelectedItem = manager.Profiles.FirstOrDefault(profile => profile.Id == used) ?? manager.Profiles.FirstOrDefault();
        }

        private ProfileData Selected
        {
            get { return ProfileList.SelectedItem as ProfileData; }
        }

        private void ProfileListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Selected == null)
                return;

            // All five pages share one new SettingsModel on that profile's configuration, and they
            // are created anew on each selection change.
            SettingsModel model = manager_.GetConfiguration(Selected);
            PdfPage.Content = new ProfilePDFCompress(model);
            TiffPage.Content = new ProfileTIFFCompress(model);
            SecurityPage.Content = new ProfileSecurity(model);
            EInvoicePage.Content = new ProfileEInvoice(model);
            ProxyPage.Content = new SettingsProxy(model);
        }

        /// <summary>
        /// Shows the profile dialog; null when it was cancelled.
        /// </summary>
        private NewProfileViewModel AskForProfile(ProfileData profile, bool asCopy)
        {
            NewProfile dialog = new NewProfile(manager_.Profiles, profile, asCopy, manager_.Connector.getProperty("ApplicationName"))
            {
                Owner = Window.GetWindow(this)
            };
            // Blocks until the dialog closes, and Owner keeps the dialog above this window.
            dialog.ShowDialog();
            return dialog.Canceled ? null : (NewProfileViewModel)dialog.DataContext;
        }

        private void NewClick(object sender, RoutedEventArgs e)
        {
            NewProfileViewModel data = AskForProfile(null, false);
            if (data != null)
                ProfileList.SelectedItem = manager_.AddProfile(data.Title, data.Description);
        }

        private void CopyClick(object sender, RoutedEventArgs e)
        {
            ProfileData source = Selected;
            // Without a selection no dialog opens and nothing is copied.
            NewProfileViewModel data = source == null ? null : AskForProfile(source, true);
            if (data != null)
                ProfileList.SelectedItem = manager_.AddProfile(data.Title, data.Description, source);
        }

        private void EditClick(object sender, RoutedEventArgs e)
        {
            NewProfileViewModel data = Selected == null ? null : AskForProfile(Selected, false);
            // Only the title and description change; the profile's configuration is kept.
            if (data != null)
                manager_.ChangeProfile(Selected, data.Title, data.Description);
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window that was shown with ShowDialog; on a window
            // shown any other way, WPF throws InvalidOperationException.
            Window.GetWindow(this).DialogResult = false;
        }

        private void SaveClick(object sender, RoutedEventArgs e)
        {
            if (Selected == null)
                return;

            // The configuration copy and Job/UsedProfile are written before the workflow is told
            // the step is done.
            manager_.UseForJob(Selected);
            workflow_.stateAccomplished();
        }
    }
}
