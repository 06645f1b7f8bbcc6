/*
 * Frames one option control with Save, Skip, Cancel and Update buttons and turns the user's click
 * into a SavingWorkflow step. Save marks the state accomplished, Skip marks it skipped, and Cancel
 * either stops a running update download or returns to profile selection. setControl picks button
 * and footer visibility by the control's type before showing it. The DownloadingUpdate flag is
 * shared by the update and cancel handlers, so a stopped download does not go on to start the
 * downloaded file. ParentWindow is set only on Loaded, so Cancel depends on that event having
 * fired.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

using BrewerUI.Localize;

namespace BrewerUI
{
    internal class PostOptionsViewModel : ViewModelBase
    {
        UserControl content_;

        public PostOptionsViewModel()
        {
        }

        public UserControl OptionContent
        {
            get
            {
                return content_;
            }

            set
            {
                content_ = value;
                OnPropertyChanged("OptionContent");
            }
        }
    }


    public partial class PostOptions
    {
        public PostOptions(SavingWorkflow workflow, SettingsConnector connector, UserControl control)
        {
            connector_ = connector;
            workflow_ = workflow;

            viewModel_ = new PostOptionsViewModel();
            DataContext = viewModel_;
            DownloadingUpdate = false;

            InitializeComponent();

            // This must follow InitializeComponent, because setControl touches the named buttons
            // that the markup creates.
            setControl(control);            

            TheHeader.SetConnector(connector);
        }

        public void commitChanges()
        {
            if (viewModel_.OptionContent is PostOptionFatturaPA)
                ((PostOptionFatturaPA)viewModel_.OptionContent).commitChanges();
        }

        public void setControl(UserControl control)
        {
            // Save is reset to visible on every call, because MainWindow reuses this page and
            // swaps controls through this method.
            SaveButton.Visibility = Visibility.Visible;
            if (control is PostOptionShowActions)
            {
                Footer.Visibility = Visibility.Collapsed;
            } else
            {
                Footer.Visibility = Visibility.Visible;
            }

            if (control is PostOptionUpdate)
            {
                SaveButton.Visibility = Visibility.Hidden;
                UpdateButton.Visibility = Visibility.Visible;
            }
            else if (control is PostOptionHybrid)
            {
                SaveButton.Visibility = Visibility.Hidden;
            }

            if (control is PostOptionFatturaPA)
                ButtonSkip.Visibility = Visibility.Hidden;
            else
                ButtonSkip.Visibility = Visibility.Visible;

            if(control is ProfileSecurity)
            {
                SaveButton.Visibility = Visibility.Hidden;
                // The setting is read per profile. For example, a used profile "Default" reads
                // "Profiles/Default/Configuration/SkipPostOptionSecurityVisibility". Collapsed,
                // unlike Hidden, leaves no space for the button.
                ButtonSkip.Visibility = connector_.getPropertyAsBool(
                    "Profiles/"
                    + connector_.getProperty("Job/UsedProfile")
                    + "/Configuration/SkipPostOptionSecurityVisibility"
                ) ? Visibility.Visible : Visibility.Collapsed;

                var PSAVM = ((ProfileSecurity)control).DataContext as ProfileSecurityAbstractViewModel;
                // Save stays hidden until the security view model raises any property change. From
                // then on, Save is shown only while a user or owner password is set.
                if(PSAVM != null)
                    PSAVM.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs e) => { SaveButton.Visibility = PSAVM.AnyPasswordDefined ? Visibility.Visible : Visibility.Hidden; };
            }

            // The control is assigned last, after all button states are decided for it.
            viewModel_.OptionContent = control;
        }

        private void PostOptionsLoaded(object sender, RoutedEventArgs e)
        {
            // GetWindow needs the control to be in a window's tree, which is the case only once it
            // is loaded.
            ParentWindow = System.Windows.Window.GetWindow(this) as MainWindow;
        }

        private void ButtonCancelClick(object sender, RoutedEventArgs e)
        {
            // Stopping a running download counts as finishing this state rather than going back to
            // profile selection.
            if (DownloadingUpdate)
            {
                connector_.execute("stopdownload");
                DownloadingUpdate = false;

                workflow_.stateAccomplished();
            }
            else
            {
                ParentWindow.NavigateToProfileSelection(workflow_);
            }
        }

        private void ButtonSaveClick(object sender, RoutedEventArgs e)
        {
            workflow_.stateAccomplished();
        }

        private void ButtonSkipClick(object sender, RoutedEventArgs e)
        {
            workflow_.stateSkipped();
        }

        public async void ButtonUpdateClick(object sender, RoutedEventArgs e)
        {
            DownloadingUpdate = true;
            UpdateButton.Visibility = Visibility.Hidden;
            ButtonSkip.Visibility = Visibility.Hidden;
            
            // The "as" cast gives null when the shown control is not a PostOptionUpdate.
            await PostOptionUpdate.StartDownload(
                viewModel_.OptionContent as PostOptionUpdate,
                connector_
            );

            // A stopped download has moved the workflow on already.
            if (!DownloadingUpdate)
                return;

            // Cancel is hidden once the download has finished, so the stop branch can no longer
            // run.
            ButtonCancel.Visibility = Visibility.Hidden;

            // Starts the downloaded file at the path the connector reports, then moves the
            // workflow on.
            Process.Start(connector_.getProperty("update:response:downloadedfile"));

            workflow_.stateAccomplished();
        }

        private MainWindow ParentWindow;

        SavingWorkflow workflow_;
        SettingsConnector connector_;
        PostOptionsViewModel viewModel_;
        bool DownloadingUpdate;
    }
}
