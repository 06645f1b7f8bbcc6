using System.Windows;
using System.Windows.Controls;

namespace BrewerUI
{
    // This is the TIFF export compression page
    public partial class ProfileTIFFCompress : UserControl
    {
        /// <summary>
        /// View model for this page; it is also the DataContext, so the visibility handler can
        /// reach it through a cast.
        /// </summary>
        private ProfileTIFFCompressViewModel VM;

        public ProfileTIFFCompress(SettingsModel model)
        {
            // The view model is created and set as DataContext before InitializeComponent, so
            // bindings and event handlers that fire while the XAML loads already find it.
            VM = new ProfileTIFFCompressViewModel(model);
            this.DataContext = VM;
            InitializeComponent();
        }

        // Same as the PDF version, but different control names.
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (this.DataContext as ProfileTIFFCompressViewModel).SetVisibility(this.IsVisible);
        }

        /// <summary>
        /// Left empty on purpose; the XAML still wires this handler to the compression combo.
        /// </summary>
        private void CompressSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void ProfileTIFFCompressColorDepthCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // It's possible for the bit depth combobox to send its selection changed event before InitializeComponent has been called.
            // If that's the case we don't want to do anything (plus, everything would be such a disaster if we tried to.)
            if (ProfileTIFFCompressCombo != null)
            {
                // Put the compression combobox back to its default value (index 0)
                // when it has no selection.
                if (ProfileTIFFCompressCombo.SelectedIndex == -1)
                {
                    // Index 0 is the combo's first entry, so the compression combo always ends up
                    // with a selection after a bit depth change.
                    ProfileTIFFCompressCombo.SelectedIndex = 0;
                }
            }
        }
    }
}
