/*
 * Lets the user name a profile that is new, copied or being edited, and rejects blank or duplicate
 * titles before closing. The view model keeps the title and description in plain fields whose
 * setters raise no notification, and the constructor fills them in before InitializeComponent.
 * Canceled stays true unless a save passes validation.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using System.Collections.ObjectModel;
using System;
namespace BrewerUI
{
    internal class NewProfileViewModel : ViewModelBase
    {
        private string title_;
        private string description_;

        public NewProfileViewModel()
        {

        }
        public string Title
        {
            get
            {
                return title_;
            }
            set
            {
                title_ = value;
            }
        }

        public string Description
        {
            get
            {
                return description_;
            }
            set
            {
                description_ = value;
            }
        }
    }
    /// <summary>
    /// Interaction logic for NewProfile.xaml
    /// </summary>
    public partial class NewProfile : MetroWindow
    {
        ObservableCollection<ProfileData> existingProfiles_;
        ProfileData currentProfile_;
        Localize.ProxyFrameworkElement ProxyTitle;
        string ApplicationName;

        public NewProfile(ObservableCollection<ProfileData> existingProfiles, ProfileData profile, bool asCopy, string applicationName)
        {
            NewProfileViewModel myData = new NewProfileViewModel();
            this.DataContext = myData;
            existingProfiles_ = existingProfiles;
            // The profile is remembered only when editing, so titleExists skips it and an
            // unchanged title stays valid; for a copy, the original's title still counts as taken.
            if (!asCopy)
                currentProfile_ = profile;
            if(profile == null || asCopy)
            {
                string Title = "New Profile";
                string Description = "";
                if (profile != null)
                {
                    Title = profile.Title;
                    Description = profile.Description;
                }
                
                // Appends " (n)" until the name is free: with "Base" and "Base (1)" taken this
                // yields "Base (2)". Each candidate is built from the base title, not from the
                // previous candidate.
                string Name = Title;
                int count = 1;
                while (titleExists(Name))
                {
                    Name = Title + " (" + count.ToString() + ")";
                    count++;
                };
                myData.Title = Name;
                myData.Description = Description;

            }
            else
            {
                myData.Title = profile.Title;
                myData.Description = profile.Description;
            }

            InitializeComponent();
            // Set after InitializeComponent; any close other than a valid save leaves it true.
            Canceled = true;

            ApplicationName = applicationName;
            Localize.ProxyFrameworkElement.Builder(ref ProxyTitle, "NewProfileWindow",
                new Action(UpdateTitle), true);
        }

        private void UpdateTitle()
        {
            // The application name and the localized text are joined with no separator.
            this.Title = ApplicationName + ProxyTitle.Content;
        }

        public bool Canceled { get; internal set; } 

        private bool titleExists(string title)
        {

            foreach (ProfileData profile in existingProfiles_)
            {
                if (profile != currentProfile_ && profile.Title == title)
                    return true;
            }
            return false;
        }

        private void SaveProfileClick(object sender, RoutedEventArgs e)
        {
            NewProfileViewModel myData = (NewProfileViewModel)this.DataContext;
            if (string.IsNullOrWhiteSpace(myData.Title))
            {
               // The dialog is not awaited; the method returns at once and the window stays open.
               MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this, Localize.LocalizedTexts.Peek("GlobalError"),
                    Localize.LocalizedTexts.Peek("NewProfileSetName"));
                return;
            }
            if (titleExists(myData.Title))
            {
                MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this, Localize.LocalizedTexts.Peek("GlobalError"),
                    Localize.LocalizedTexts.Peek("NewProfileUseDifferent"));
                return;
            }
            Canceled = false;
            this.Close();
             
        }
    }
}
