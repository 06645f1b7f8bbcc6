/*
 * Hosts one page at a time by assigning ContentWindow on its view model, whose change notification
 * lets the view show either profile selection or the post options. Each navigation method first
 * builds or updates the page and then opens the window modally if it is not yet visible. Later
 * calls only swap or adjust the page inside the already open dialog. The title joins the
 * connector's application name with a localized text held by a proxy element, and dispose hands
 * cleanup to the profile manager.
 */
using System;
using System.Windows;
using System.Windows.Media;

using MahApps.Metro.Controls;

using Alvavex.UI;

using BrewerUI.Localize;

namespace BrewerUI
{
    internal class MainWindowViewModel : ViewModelBase
    {
        private object content_;

        /// <summary>
        /// The page the window shows: the profile selection or the post options.
        /// </summary>
        public object ContentWindow
        {
            get { return content_; }
            set { content_ = value; OnPropertyChanged("ContentWindow"); }
        }
    }

    public partial class MainWindow : MetroWindow
    {
        public MainWindow(ProfileManager manager)
        {
            manager_ = manager;
            vm_ = new MainWindowViewModel();
            DataContext = vm_;            
            InitializeComponent();

            Icon = (ImageSource)(new ImageColorSchemeConverter()).Convert(
                null,
                null,
                "Resources/brewer_256.png|#FFFFFFFF||1",
                null
            );

            // Builder gets the ProxyTitle field by reference along with UpdateTitle, which reads
            // ProxyTitle.Content to rebuild the title.
            ProxyFrameworkElement.Builder(
                ref ProxyTitle,
                "ProfileSelectionWindow",
                new Action(UpdateTitle),
                true
            );
        }

        private void UpdateTitle()
        {
            Title = manager_.Connector.getProperty("ApplicationName") + ProxyTitle.Content;
        }

        public void dispose()
        {
            manager_.dispose();
        }

        internal bool NavigateToProfileSelection(SavingWorkflow workflow, bool isFake = false)
        {
            workflow.setState(SavingState.SelectProfile);
            vm_.ContentWindow = new ProfileSelection(manager_, workflow, isFake);
            // ShowDialog blocks until the window closes. When the window is already open, only the
            // page changes and the method returns true at once. Otherwise it returns false unless
            // the dialog result is true.
            if (!this.IsVisible && ShowDialog() != true)
                return false;

            return true;
        }

        internal void commitPostActions()
        {
            if (vm_.ContentWindow is PostOptions)
                ((PostOptions)vm_.ContentWindow).commitChanges();
        }

        internal void NavigateToPostOptionsAsync(System.Windows.Controls.UserControl control, SavingWorkflow workflow)
        {
            // An existing PostOptions page is kept and only its inner control is replaced. This
            // keeps the same workflow and connector it was built with.
            if (vm_.ContentWindow is PostOptions)
                ((PostOptions)vm_.ContentWindow).setControl(control);
            else
                vm_.ContentWindow = new PostOptions(workflow, manager_.Connector, control);

            // Despite the name, ShowDialog blocks here the first time, and its result is ignored.
            if (!this.IsVisible)
                ShowDialog();        
        }

        ProfileManager manager_;
        MainWindowViewModel vm_;

        private Localize.ProxyFrameworkElement ProxyTitle;
    }
}
