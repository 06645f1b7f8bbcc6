/*
 * Backs the PDF compression settings page: a quality slider picks one of five preset
 * configurations, or an automatic entry while AI compression is on. Detail properties show either
 * that entry's preset DPI and compression values or, under fine tune, values stored in the
 * settings model. Most values are read from and written to the SettingsModel rather than kept in
 * fields; only the three custom-DPI checkbox states live in the view model. Slider texts come from
 * localization proxies whose content UpdateSlider copies into the SliderData entries. The slider
 * position runs opposite to the stored profile value (position = 4 - stored). The user control
 * creates the view model as its DataContext, fills the DPI comboboxes and forwards page visibility
 * to the proxies.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace BrewerUI
{
    // Data structure to hold all the information for a
    // compression configuration.
    public class CompressionConfigurationHelper : System.ICloneable
    {
        /// <summary>
        /// Gray images take the same compression type as color, while monochrome has its own type.
        /// </summary>
        public ColorImageCompression ColorCompression { get; set; }
        public ColorImageCompression GrayCompression { get; set; }
        public MonochromeImageCompression MonochromeCompression { get; set; }
        public JPEGCompression JPEGCompression { get; set; }
        /// <summary>
        /// DPIs are plain ints with no range check here; the presets use 50 to 250 for color and
        /// gray, and monochrome goes from 100 to 500.
        /// </summary>
        public int ColorDPI { get; set; }
        public int GrayDPI { get; set; }
        public int MonochromeDPI { get; set; }
        /// <summary>
        /// Copies all seven properties into a new instance. Each one is a value type: the
        /// compression types pass FineTunedCompression's struct constraint below. Changes to the
        /// clone therefore never reach the original, even when the original is one of the shared
        /// presets.
        /// </summary>
        public object Clone()
        {
            return new CompressionConfigurationHelper
            {
                ColorCompression = this.ColorCompression,
                GrayCompression = this.GrayCompression,
                MonochromeCompression = this.MonochromeCompression,
                JPEGCompression = this.JPEGCompression,
                ColorDPI = this.ColorDPI,
                GrayDPI = this.GrayDPI,
                MonochromeDPI = this.MonochromeDPI
            };
        }
    }

    /// <summary>
    /// Five shared preset configurations ordered by rising DPI. Color and gray go 50, 100, 150,
    /// 200, 250 from Minimum to Maximum, and monochrome is always double, 100 to 500. The fields
    /// are readonly but the objects' properties are settable, so a change made through any
    /// reference alters the preset everywhere; Clone gives a separate copy.
    /// </summary>
    public class PredefinedCompressionConfiguration
    {
        public static readonly CompressionConfigurationHelper Minimum = new CompressionConfigurationHelper
        {
            ColorCompression = ColorImageCompression.LosslessZIP,
            GrayCompression = ColorImageCompression.LosslessZIP,
            MonochromeCompression = MonochromeImageCompression.JBIG2,
            JPEGCompression = JPEGCompression.Minimum,
            ColorDPI = 50,
            GrayDPI = 50,
            MonochromeDPI = 100,
        };
        public static readonly CompressionConfigurationHelper Low = new CompressionConfigurationHelper
        {
            ColorCompression = ColorImageCompression.LosslessZIP,
            GrayCompression = ColorImageCompression.LosslessZIP,
            MonochromeCompression = MonochromeImageCompression.JBIG2,
            JPEGCompression = JPEGCompression.Low,
            ColorDPI = 100,
            GrayDPI = 100,
            MonochromeDPI = 200,
        };
        /// <summary>
        /// Medium's 150 for color and gray and 300 for monochrome are the same numbers that the
        /// custom-DPI checkboxes below compare against and reset to.
        /// </summary>
        public static readonly CompressionConfigurationHelper Medium = new CompressionConfigurationHelper
        {
            ColorCompression = ColorImageCompression.JPEG,
            GrayCompression = ColorImageCompression.JPEG,
            MonochromeCompression = MonochromeImageCompression.JBIG2,
            JPEGCompression = JPEGCompression.Medium,
            ColorDPI = 150,
            GrayDPI = 150,
            MonochromeDPI = 300,
        };
        public static readonly CompressionConfigurationHelper High = new CompressionConfigurationHelper
        {
            ColorCompression = ColorImageCompression.JPEG,
            GrayCompression = ColorImageCompression.JPEG,
            MonochromeCompression = MonochromeImageCompression.CCITTGroup4,
            JPEGCompression = JPEGCompression.High,
            ColorDPI = 200,
            GrayDPI = 200,
            MonochromeDPI = 400,
        };
        public static readonly CompressionConfigurationHelper Maximum = new CompressionConfigurationHelper
        {
            ColorCompression = ColorImageCompression.JPEG2000,
            GrayCompression = ColorImageCompression.JPEG2000,
            MonochromeCompression = MonochromeImageCompression.CCITTGroup4,
            JPEGCompression = JPEGCompression.Maximum,
            ColorDPI = 250,
            GrayDPI = 250,
            MonochromeDPI = 500,
        };
    }

    /// <summary>
    /// One slider stop: the four localized texts that UpdateSlider fills in, the sample image path,
    /// and the preset whose values the detail properties fall back to.
    /// </summary>
    internal class SliderHelper
    {
        public string FileSize { get; set; }
        public string CompressionType { get; set; }
        public string ImageQuality { get; set; }
        public string Optimized { get; set; }
        public string Image { get; set; }

        public CompressionConfigurationHelper Configuration { get; set; }
    }

    internal class ProfilePDFCompressViewModel : ViewModelBase
    { 
        /// <summary>
        /// Source and destination for the stored profile, the AI flag, the fine-tune flag, and the
        /// detail DPIs and compressions.
        /// </summary>
        SettingsModel model_;
        /// <summary>
        /// Indexed by slider position, 0 = Maximum through 4 = Minimum. Index 5 is the automatic
        /// entry, which reuses the Maximum preset and the 85 percent sample image; ShownEntry picks
        /// it only while AI compression is checked.
        /// </summary>
        private readonly List<SliderHelper> SliderData = new List<SliderHelper>
        {
            //   0: Maximum
            new SliderHelper(){
                Image = "../Resources/ic_quality_sample_100_percent.png",
                Configuration = PredefinedCompressionConfiguration.Maximum
            },
            //   1: High
            new SliderHelper(){
                Image = "../Resources/ic_quality_sample_85_percent.png",
                Configuration = PredefinedCompressionConfiguration.High
            },
            //   2: Medium
            new SliderHelper(){
                Image = "../Resources/ic_quality_sample_70_percent.png",
                Configuration = PredefinedCompressionConfiguration.Medium
            },
            //   3: Low
            new SliderHelper(){
                Image = "../Resources/ic_quality_sample_50_percent.png",
                Configuration = PredefinedCompressionConfiguration.Low
            },
            //   4: Minimum
            new SliderHelper(){
                Image = "../Resources/ic_quality_sample_30_percent.png",
                Configuration = PredefinedCompressionConfiguration.Minimum
            },
            //   5: Automatic
            new SliderHelper(){
                Image = "../Resources/ic_quality_sample_85_percent.png",
                Configuration = PredefinedCompressionConfiguration.Maximum
            }
        };

        /// <summary>
        /// Copies each proxy's current Content into the entries. Key number n fills entry 4 - n for
        /// n from 0 to 4, so the key number equals the stored CompressionProfile value: entry 1,
        /// High, is stored as 3 and takes the Slider3 texts. Key 5 fills the automatic entry. The
        /// method ends by raising changes for the four text properties; ImageSlider is not raised
        /// because images are not localized.
        /// </summary>
        public void UpdateSlider()
        {
            SliderData[5].CompressionType = Slider5CompressionType.Content;
            SliderData[5].FileSize = Slider5FileSize.Content;
            SliderData[5].ImageQuality = Slider5ImageQuality.Content;
            SliderData[5].Optimized = Slider5Optimized.Content;

            SliderData[4].CompressionType = Slider0CompressionType.Content;
            SliderData[4].FileSize = Slider0FileSize.Content;
            SliderData[4].ImageQuality = Slider0ImageQuality.Content;
            SliderData[4].Optimized = Slider0Optimized.Content;

            SliderData[3].CompressionType = Slider1CompressionType.Content;
            SliderData[3].FileSize = Slider1FileSize.Content;
            SliderData[3].ImageQuality = Slider1ImageQuality.Content;
            SliderData[3].Optimized = Slider1Optimized.Content;
            
            SliderData[2].CompressionType = Slider2CompressionType.Content;
            SliderData[2].FileSize = Slider2FileSize.Content;
            SliderData[2].ImageQuality = Slider2ImageQuality.Content;
            SliderData[2].Optimized = Slider2Optimized.Content;
            
            SliderData[1].CompressionType = Slider3CompressionType.Content;
            SliderData[1].FileSize = Slider3FileSize.Content;
            SliderData[1].ImageQuality = Slider3ImageQuality.Content;
            SliderData[1].Optimized = Slider3Optimized.Content;
            
            SliderData[0].CompressionType = Slider4CompressionType.Content;
            SliderData[0].FileSize = Slider4FileSize.Content;
            SliderData[0].ImageQuality = Slider4ImageQuality.Content;
            SliderData[0].Optimized = Slider4Optimized.Content;

            OnPropertyChanged("CompressionType");
            OnPropertyChanged("FileSize");
            OnPropertyChanged("ImageQuality");
            OnPropertyChanged("Optimized");
        }

        // Localization pulls
        Localize.ProxyFrameworkElement Slider0CompressionType = null;
        Localize.ProxyFrameworkElement Slider0FileSize = null;
        Localize.ProxyFrameworkElement Slider0ImageQuality = null;
        Localize.ProxyFrameworkElement Slider0Optimized = null;
        Localize.ProxyFrameworkElement Slider1CompressionType = null;
        Localize.ProxyFrameworkElement Slider1FileSize = null;
        Localize.ProxyFrameworkElement Slider1ImageQuality = null;
        Localize.ProxyFrameworkElement Slider1Optimized = null;
        Localize.ProxyFrameworkElement Slider2CompressionType = null;
        Localize.ProxyFrameworkElement Slider2FileSize = null;
        Localize.ProxyFrameworkElement Slider2ImageQuality = null;
        Localize.ProxyFrameworkElement Slider2Optimized = null;
        Localize.ProxyFrameworkElement Slider3CompressionType = null;
        Localize.ProxyFrameworkElement Slider3FileSize = null;
        Localize.ProxyFrameworkElement Slider3ImageQuality = null;
        Localize.ProxyFrameworkElement Slider3Optimized = null;
        Localize.ProxyFrameworkElement Slider4CompressionType = null;
        Localize.ProxyFrameworkElement Slider4FileSize = null;
        Localize.ProxyFrameworkElement Slider4ImageQuality = null;
        Localize.ProxyFrameworkElement Slider4Optimized = null;
        Localize.ProxyFrameworkElement Slider5CompressionType = null;
        Localize.ProxyFrameworkElement Slider5FileSize = null;
        Localize.ProxyFrameworkElement Slider5ImageQuality = null;
        Localize.ProxyFrameworkElement Slider5Optimized = null;
        
        public ProfilePDFCompressViewModel(SettingsModel model)
        {
            model_ = model;
            // Each Builder call receives its field by ref, the key name and UpdateSlider as the
            // callback. The fields start null, so all 24 calls must run before the explicit
            // UpdateSlider call below, which reads every proxy's Content.
            Localize.ProxyFrameworkElement.Builder(ref Slider0CompressionType,"ProfilePDFCompressSlider0CompressionType",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider0FileSize,"ProfilePDFCompressSlider0FileSize",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider0ImageQuality,"ProfilePDFCompressSlider0ImageQuality",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider0Optimized,"ProfilePDFCompressSlider0Optimized",UpdateSlider,false);
            
            Localize.ProxyFrameworkElement.Builder(ref Slider1CompressionType,"ProfilePDFCompressSlider1CompressionType",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider1FileSize,"ProfilePDFCompressSlider1FileSize",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider1ImageQuality,"ProfilePDFCompressSlider1ImageQuality",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider1Optimized,"ProfilePDFCompressSlider1Optimized",UpdateSlider,false);
            
            Localize.ProxyFrameworkElement.Builder(ref Slider2CompressionType,"ProfilePDFCompressSlider2CompressionType",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider2FileSize,"ProfilePDFCompressSlider2FileSize",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider2ImageQuality,"ProfilePDFCompressSlider2ImageQuality",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider2Optimized,"ProfilePDFCompressSlider2Optimized",UpdateSlider,false);
            
            Localize.ProxyFrameworkElement.Builder(ref Slider3CompressionType,"ProfilePDFCompressSlider3CompressionType",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider3FileSize,"ProfilePDFCompressSlider3FileSize",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider3ImageQuality,"ProfilePDFCompressSlider3ImageQuality",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider3Optimized,"ProfilePDFCompressSlider3Optimized",UpdateSlider,false);

            Localize.ProxyFrameworkElement.Builder(ref Slider4CompressionType,"ProfilePDFCompressSlider4CompressionType",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider4FileSize,"ProfilePDFCompressSlider4FileSize",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider4ImageQuality,"ProfilePDFCompressSlider4ImageQuality",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider4Optimized,"ProfilePDFCompressSlider4Optimized",UpdateSlider,false);

            Localize.ProxyFrameworkElement.Builder(ref Slider5CompressionType,"ProfilePDFCompressSlider5CompressionType",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider5FileSize,"ProfilePDFCompressSlider5FileSize",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider5ImageQuality,"ProfilePDFCompressSlider5ImageQuality",UpdateSlider,false);
            Localize.ProxyFrameworkElement.Builder(ref Slider5Optimized,"ProfilePDFCompressSlider5Optimized",UpdateSlider,false);

            // Fill the SliderData entries
            UpdateSlider();
        }
        /// <summary>
        /// Passes the page's visibility to the proxies of keys 0 through 4.
        /// </summary>
        public void SetVisibility(bool Value)
        {
            Slider0CompressionType.IsVisible = Value;
            Slider0FileSize.IsVisible = Value;
            Slider0ImageQuality.IsVisible = Value;
            Slider0Optimized.IsVisible = Value;

            Slider1CompressionType.IsVisible = Value;
            Slider1FileSize.IsVisible = Value;
            Slider1ImageQuality.IsVisible = Value;
            Slider1Optimized.IsVisible = Value;

            Slider2CompressionType.IsVisible = Value;
            Slider2FileSize.IsVisible = Value;
            Slider2ImageQuality.IsVisible = Value;
            Slider2Optimized.IsVisible = Value;

            Slider3CompressionType.IsVisible = Value;
            Slider3FileSize.IsVisible = Value;
            Slider3ImageQuality.IsVisible = Value;
            Slider3Optimized.IsVisible = Value;

            Slider4CompressionType.IsVisible = Value;
            Slider4FileSize.IsVisible = Value;
            Slider4ImageQuality.IsVisible = Value;
            Slider4Optimized.IsVisible = Value;
        }

        /// <summary>
        /// Reading raises change notifications for the ten detail properties (DPIs, custom-DPI
        /// checkboxes and compressions) before returning SliderPosition. So whenever a binding
        /// reads the slider, those bound controls re-read their values too. SliderValue itself is
        /// raised by AICompressionChecked's setter, not here.
        /// </summary>
        public int SliderValue {
            get {
                OnPropertyChanged( "ColorDPI" );
                OnPropertyChanged( "GrayDPI" );
                OnPropertyChanged( "MonochromeDPI" );
                OnPropertyChanged( "SelectedCustomColorDPI" );
                OnPropertyChanged( "SelectedCustomGrayDPI" );
                OnPropertyChanged( "SelectedCustomMonochromeDPI" );
                OnPropertyChanged( "SelectedColorCompression" );
                OnPropertyChanged( "SelectedGrayCompression" );
                OnPropertyChanged( "SelectedMonoCompression" );
                OnPropertyChanged( "SelectedJPEGCompression" );
                return SliderPosition;
            }
            set
            {
                // Stored reversed: slider value 0 (Maximum) stores 4, value 4 stores 0, and
                // SliderPosition undoes this. The notifications that follow cover the texts, image
                // and detail values, all of which depend on ShownEntry.
                model_.SetProperty("CompressionProfile",(4-value));
                OnPropertyChanged( "AICompressionChecked" );
                OnPropertyChanged( "FileSize" );
                OnPropertyChanged( "CompressionType" );
                OnPropertyChanged( "ImageQuality" );
                OnPropertyChanged( "Optimized" );
                OnPropertyChanged( "ImageSlider" );
                OnPropertyChanged( "ColorDPI" );
                OnPropertyChanged( "GrayDPI" );
                OnPropertyChanged( "MonochromeDPI" );
                OnPropertyChanged( "SelectedCustomColorDPI" );
                OnPropertyChanged( "SelectedCustomGrayDPI" );
                OnPropertyChanged( "SelectedCustomMonochromeDPI" );
                OnPropertyChanged( "SelectedColorCompression" );
                OnPropertyChanged( "SelectedGrayCompression" );
                OnPropertyChanged( "SelectedMonoCompression" );
                OnPropertyChanged( "SelectedJPEGCompression" );
            }
        }
        /// <summary>
        /// The slider position for the stored profile value; reading it raises nothing.
        /// </summary>
        private int SliderPosition
        {
            // A stored profile outside 0 to 4 yields a position outside the first five entries
            // (stored 5 gives -1), and the SliderData indexer in ShownEntry then throws.
            get => 4 - (int)model_.GetProperty("CompressionProfile").asEnum<CompressionProfile>();
        }
        /// <summary>
        /// The entry shown: the automatic entry 5 while AI compression is on, else the slider
        /// position's entry.
        /// </summary>
        private SliderHelper ShownEntry
        {
            // While AI compression is on, the slider position plays no part in any text, image or
            // preset lookup.
            get => SliderData[AICompressionChecked ? 5 : SliderPosition];
        }
        public string FileSize
        {
            // The text and image properties all look up the shown entry, so each read goes
            // through the stored profile value.
            get => ShownEntry.FileSize;
        }
        public string CompressionType
        {
            get =>
                ShownEntry.CompressionType;
        }
        public string ImageQuality
        {
            get =>
                ShownEntry.ImageQuality;
        }
        public string Optimized
        {
            get =>
                ShownEntry.Optimized;
        }
        public string ImageSlider
        {
            get =>
                ShownEntry.Image;
        }
        #region Custom Slider dependent items
        /// <summary>
        /// Under fine tune the value stored in the profile, else (and while none is stored) the
        /// shown entry's preset value.
        /// </summary>
        private int FineTunedDPI(string name, int preset)
        {
            int stored;
            // Short-circuits: with fine tune off, the profile is not read at all. With it on, a
            // stored value that does not parse as an int also falls back to the preset. For
            // example, Medium with fine tune on and a stored CompressionColorDPI of 200 gives 200;
            // with fine tune off it gives 150.
            return SelectedManualCompression && int.TryParse(model_.GetProperty(name).asString(), out stored) ? stored : preset;
        }
        private int FineTunedCompression<T>(string name, T preset) where T : struct
        {
            SettingsValue stored = model_.GetProperty(name);
            // Unlike FineTunedDPI, the profile is read before the fine-tune test. The
            // conditional's result has type T, is boxed, and is turned into its integer value by
            // Convert.ToInt32, which is the int the Selected properties expose.
            return System.Convert.ToInt32(SelectedManualCompression && stored.asString() != "" ? stored.asEnum<T>() : preset);
        }
        /// <summary>
        /// Setting a detail value stores it in the profile (DPIs as numbers, compressions by their
        /// enum names) and raises its change.
        /// </summary>
        public int ColorDPI
        {
            get => FineTunedDPI("CompressionColorDPI", ShownEntry.Configuration.ColorDPI);
            // Storing a value does not turn on fine tune. The getter keeps returning the preset
            // until SelectedManualCompression is true, and only then returns what was stored.
            set { model_.SetProperty("CompressionColorDPI", value); OnPropertyChanged("ColorDPI"); }
        }
        public int GrayDPI
        {
            get => FineTunedDPI("CompressionGrayDPI", ShownEntry.Configuration.GrayDPI);
            set { model_.SetProperty("CompressionGrayDPI", value); OnPropertyChanged("GrayDPI"); }
        }
        public int MonochromeDPI
        {
            get => FineTunedDPI("CompressionMonochromeDPI", ShownEntry.Configuration.MonochromeDPI);
            set { model_.SetProperty("CompressionMonochromeDPI", value); OnPropertyChanged("MonochromeDPI"); }
        }
        public int SelectedColorCompression
        {
            get => FineTunedCompression("CompressionColorImage", ShownEntry.Configuration.ColorCompression);
            // The int is cast to the compression type before storing, so the getter's
            // Convert.ToInt32 hands back the same integer. Gray also uses ColorImageCompression.
            set { model_.SetProperty("CompressionColorImage", (ColorImageCompression)value); OnPropertyChanged("SelectedColorCompression"); }
        }
        public int SelectedGrayCompression
        {
            get => FineTunedCompression("CompressionGrayImage", ShownEntry.Configuration.GrayCompression);
            set { model_.SetProperty("CompressionGrayImage", (ColorImageCompression)value); OnPropertyChanged("SelectedGrayCompression"); }
        }
        public int SelectedMonoCompression
        {
            get => FineTunedCompression("CompressionMonochromeImage", ShownEntry.Configuration.MonochromeCompression);
            set { model_.SetProperty("CompressionMonochromeImage", (MonochromeImageCompression)value); OnPropertyChanged("SelectedMonoCompression"); }
        }
        public int SelectedJPEGCompression
        {
            get => FineTunedCompression("CompressionJPEGQuality", ShownEntry.Configuration.JPEGCompression);
            set { model_.SetProperty("CompressionJPEGQuality", (JPEGCompression)value); OnPropertyChanged("SelectedJPEGCompression"); }
        }

        #endregion
        #region Rest dependent items
        /// <summary>
        /// GrayCompression shares the ColorImageCompression type, so there is no separate gray
        /// list.
        /// </summary>
        public IEnumerable<string> ColorImageCompressionStrings
        {
            get => EnumUtils.GetEnumerableOf<ColorImageCompression>();
        }
        public IEnumerable<string> MonochromeCompressionStrings
        {
            get => EnumUtils.GetEnumerableOf<MonochromeImageCompression>();
        }
        public IEnumerable<string> JPEGCompressionStrings
        {
            get => EnumUtils.GetEnumerableOf<JPEGCompression>();
        }
        #endregion
        #region Automatic Setting
        public bool AICompressionChecked
        {
            get
            {
                return model_.GetProperty("CompressionProfileUseAI").asBool();
            }
            set 
            {
                // Switching AI on makes ShownEntry use the automatic entry 5 whatever the slider
                // says. The detail values are not raised here directly; they refresh when a
                // binding re-reads SliderValue, whose getter raises them.
                model_.SetProperty("CompressionProfileUseAI",value);
                OnPropertyChanged("AICompressionChecked");
                OnPropertyChanged( "SliderValue" );
                OnPropertyChanged( "FileSize" );
                OnPropertyChanged( "CompressionType" );
                OnPropertyChanged( "ImageQuality" );
                OnPropertyChanged( "Optimized" );
                OnPropertyChanged( "ImageSlider" );
            }
        }
        #endregion
        #region Custom Settings

        public bool SelectedManualCompression
        {
            get=>model_.GetProperty("CompressionFineTune").asBool();
            set
            {
                // The setter raises no change notification. The DPI, compression and checkbox
                // getters that depend on this flag refresh only when their own notifications are
                // raised elsewhere, such as by reading SliderValue.
                model_.SetProperty("CompressionFineTune",value);
            }
        }

        // Track the checkbox state separately, since it is set
        // independently from the DPI values.
        private bool ColorDPIHolder = false;
        private bool GrayDPIHolder = false;
        private bool MonochromeDPIHolder = false;
        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, the getter is (fine &amp;&amp; holder) || (fine
        /// &amp;&amp; dpi != 150), so it always reads false with fine tune off. With fine tune on,
        /// a stored 200 shows the box ticked even while ColorDPIHolder is false.
        /// </summary>
        public bool SelectedCustomColorDPI
        {
            get=> 
                SelectedManualCompression && ColorDPIHolder ||
                SelectedManualCompression && (ColorDPI != 150);
            set
            {
                // Only a change from ticked to unticked, as recorded by the holder, writes 150
                // back to the profile through ColorDPI. Ticking, or setting the same value, only
                // updates the holder. The setter raises no notification for the checkbox itself.
                if( ColorDPIHolder == true && value == false)
                {
                    ColorDPI = 150;
                }
                ColorDPIHolder = value;
            }
        }

        public bool SelectedCustomGrayDPI
        {
            get=>
                SelectedManualCompression && GrayDPIHolder ||
                SelectedManualCompression && (GrayDPI != 150);
            set 
            {
                // Same rule as the color checkbox, with 150 as the gray value.
                if( GrayDPIHolder == true && value == false)
                {
                    GrayDPI = 150;
                }
                GrayDPIHolder = value;
            }
        }

        public bool SelectedCustomMonochromeDPI
        {
            get=>
                SelectedManualCompression && MonochromeDPIHolder ||
                SelectedManualCompression && (MonochromeDPI != 300); 
            set
            {
                // The monochrome value is 300, the Medium preset's monochrome DPI, where color and
                // gray use 150.
                if( MonochromeDPIHolder == true && value == false)
                {
                    MonochromeDPI = 300;
                }
                MonochromeDPIHolder = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Interaction logic for ProfilePDFCompress.xaml
    /// </summary>
    public partial class ProfilePDFCompress : UserControl
    {

        public ProfilePDFCompress(SettingsModel model)
        {
            // The view model is assigned before InitializeComponent, so the DataContext is already
            // in place while the XAML loads.
            this.DataContext = new ProfilePDFCompressViewModel(model);
            InitializeComponent();
            #region Fill PDF Combobox
            // Each DPI combobox gets the same seven items, 100 to 400 in steps of 50. Some preset
            // values, such as the Minimum preset's 50 and the Maximum preset's monochrome 500, are
            // not among them.
            colorDPI.Items.Add(100);
            colorDPI.Items.Add(150);
            colorDPI.Items.Add(200);
            colorDPI.Items.Add(250);
            colorDPI.Items.Add(300);
            colorDPI.Items.Add(350);
            colorDPI.Items.Add(400);
            grayDPI.Items.Add(100);
            grayDPI.Items.Add(150);
            grayDPI.Items.Add(200);
            grayDPI.Items.Add(250);
            grayDPI.Items.Add(300);
            grayDPI.Items.Add(350);
            grayDPI.Items.Add(400);
            // twocolDPI gets the same seven values as the color and gray boxes.
            twocolDPI.Items.Add(100);
            twocolDPI.Items.Add(150);
            twocolDPI.Items.Add(200);
            twocolDPI.Items.Add(250);
            twocolDPI.Items.Add(300);
            twocolDPI.Items.Add(350);
            twocolDPI.Items.Add(400);
            #endregion
        }

        /// <summary>
        /// Raised if this page is visibility is changed.
        /// </summary>
        void PageIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (this.DataContext as ProfilePDFCompressViewModel).SetVisibility(this.IsVisible);
        }
    }
}
