using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BrewerUI
{
    /// <summary>
    /// The TIFF page's settings. The slider position is the stored TiffCompressionProfile, 0
    /// (Minimum) to 4 (Maximum); its texts come from the ProfileTIFFCompressSlider&lt;n&gt; keys.
    /// </summary>
    internal class ProfileTIFFCompressViewModel : ViewModelBase
    {
        private readonly SettingsModel model_;

        private static readonly string[] Images =
        {
            "../Resources/ic_quality_sample_30_percent.png",
            "../Resources/ic_quality_sample_50_percent.png",
            "../Resources/ic_quality_sample_70_percent.png",
            "../Resources/ic_quality_sample_85_percent.png",
            "../Resources/ic_quality_sample_100_percent.png"
        };

        // Localization pulls, one per slider position
        private readonly Localize.ProxyFrameworkElement[] ImageQualityTexts = new Localize.ProxyFrameworkElement[Images.Length];
        private readonly Localize.ProxyFrameworkElement[] OptimizedTexts = new Localize.ProxyFrameworkElement[Images.Length];

        public ProfileTIFFCompressViewModel(SettingsModel model)
        {
            model_ = model;
            for (int i = 0; i < Images.Length; i++)
            {
                Localize.ProxyFrameworkElement.Builder(ref ImageQualityTexts[i], "ProfileTIFFCompressSlider" + i + "ImageQuality", UpdateSlider, false);
                Localize.ProxyFrameworkElement.Builder(ref OptimizedTexts[i], "ProfileTIFFCompressSlider" + i + "Optimized", UpdateSlider, false);
            }
        }

        private void UpdateSlider()
        {
            OnPropertyChanged("ImageQuality");
            OnPropertyChanged("Optimized");
        }

        /// <summary>
        /// Passes the page's visibility to the localization proxies.
        /// </summary>
        public void SetVisibility(bool Value)
        {
            foreach (Localize.ProxyFrameworkElement proxy in ImageQualityTexts.Concat(OptimizedTexts))
                proxy.IsVisible = Value;
        }

        public int SliderValue
        {
            get => (int)model_.GetProperty("TiffCompressionProfile").asEnum<CompressionProfile>();
            set
            {
                model_.SetProperty("TiffCompressionProfile", (CompressionProfile)value);
                OnPropertyChanged("SliderValue");
                OnPropertyChanged("ImageSlider");
                UpdateSlider();
            }
        }

        public string ImageQuality => ImageQualityTexts[SliderValue].Content;

        public string Optimized => OptimizedTexts[SliderValue].Content;

        public string ImageSlider => Images[SliderValue];

        public IEnumerable<string> ColorDepthStrings => EnumUtils.GetEnumerableOf<TiffColorDepth>();

        public int SelectedColorDepth
        {
            get => (int)model_.GetProperty("TiffColorDepth").asEnum<TiffColorDepth>();
            set => model_.SetProperty("TiffColorDepth", (TiffColorDepth)value);
        }

        public IEnumerable<string> CompressionStrings => EnumUtils.GetEnumerableOf<TiffCompression>();

        public int SelectedCompression
        {
            get => (int)model_.GetProperty("TiffCompression").asEnum<TiffCompression>();
            set => model_.SetProperty("TiffCompression", (TiffCompression)value);
        }

        public IEnumerable<string> JPEGCompressionStrings => EnumUtils.GetEnumerableOf<JPEGCompression>();

        public int SelectedJPEGCompression
        {
            get => (int)model_.GetProperty("TiffJPEGQuality").asEnum<JPEGCompression>();
            set => model_.SetProperty("TiffJPEGQuality", (JPEGCompression)value);
        }
    }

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
