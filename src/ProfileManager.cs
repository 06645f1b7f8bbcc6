/*
 * Keeps the profiles stored in the settings tree and edits them through the SettingsConnector. The
 * constructor reads every child of "Profiles" into an observable list. AddProfile, ChangeProfile
 * and UseForJob write back through the connector, and dispose saves it. A profile's configuration
 * is reached as a SettingsModel rooted at its Configuration node, and UseForJob copies that node
 * to the job.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace BrewerUI
{
    public class ProfileData : ViewModelBase
    {
        private string title_;
        private string description_;

        public ProfileData(string id, string title, string description)
        {
            Id = id;
            title_ = title;
            description_ = description;
        }

        public string Id { get; private set; }

        public string Title
        {
            get { return title_; }
            // Raises a change notice on every set, even when the value is unchanged.
            set { title_ = value; OnPropertyChanged("Title"); }
        }

        public string Description
        {
            get { return description_; }
            set { description_ = value; OnPropertyChanged("Description"); }
        }
    }

    /// <summary>
    /// The profiles stored below "Profiles/&lt;id&gt;", each with a Title, a Description and a
    /// Configuration.
    /// </summary>
    public class ProfileManager
    {
        public ProfileManager(SettingsConnector connector)
        {
            Connector = connector;
            // Each child name of Profiles is taken as a profile id, and its Title and Description
            // are read once here.
            Profiles = new ObservableCollection<ProfileData>(Connector.getChildren("Profiles").Select(id => new ProfileData(
                id, Connector.getProperty("Profiles/" + id + "/Title"), Connector.getProperty("Profiles/" + id + "/Description"))));
        }

        public SettingsConnector Connector { get; private set; }

        public ObservableCollection<ProfileData> Profiles { get; private set; }

        public SettingsModel GetConfiguration(ProfileData profile)
        {
            return new SettingsModel(Connector, "Profiles/" + profile.Id + "/Configuration");
        }

        /// <summary>
        /// Adds a new profile; with copyOf, it starts with a copy of that profile's configuration.
        /// </summary>
        public ProfileData AddProfile(string title, string description, ProfileData copyOf = null)
        {
            // The "N" format gives 32 hex digits without hyphens, which then serve as the settings
            // node name.
            ProfileData profile = new ProfileData(Guid.NewGuid().ToString("N"), title, description);
            // Without copyOf, nothing is written under the new Configuration node here.
            if (copyOf != null)
                Connector.copy("Profiles/" + copyOf.Id + "/Configuration", "Profiles/" + profile.Id + "/Configuration");
            Profiles.Add(profile);
            // Stores Title and Description under the new id in the settings; the list entry
            // already holds them.
            ChangeProfile(profile, title, description);
            return profile;
        }

        public void ChangeProfile(ProfileData profile, string title, string description)
        {
            profile.Title = title;
            profile.Description = description;
            Connector.setProperty("Profiles/" + profile.Id + "/Title", title);
            Connector.setProperty("Profiles/" + profile.Id + "/Description", description);
        }

        /// <summary>
        /// Makes the profile the job's: its configuration is copied to "Job/Configuration".
        /// </summary>
        public void UseForJob(ProfileData profile)
        {
            // The copy comes before the id is recorded; Job/UsedProfile is the value
            // ProfileSelection reads to preselect a profile.
            Connector.copy("Profiles/" + profile.Id + "/Configuration", "Job/Configuration");
            Connector.setProperty("Job/UsedProfile", profile.Id);
        }

        public void dispose()
        {
            Connector.save();
        }
    }
}
