/*
 * Exercises the view models and UI helpers against settings.xml: localized-text proxies, text
 * coverage of the XAML files, the macro collection, and the profile, post-option and proxy view
 * models. Each view model wraps a SettingsModel for one profile or for Job. Tests check both the
 * view model's property and the stored value after each set, and often the extension or text a set
 * derives. Unlike SettingsTests, the connector reads the shipped file directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BrewerUI.Localize;
using Xunit;

namespace BrewerUI.Tests
{
    public class ViewModelTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own connector and its
        /// own in-memory state.
        /// </summary>
        private readonly SettingsConnector connector_ = new SettingsConnector(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml"));

        private SettingsModel Profile(string id)
        {
            return new SettingsModel(connector_, "Profiles/" + id + "/Configuration");
        }

        [Fact]
        public void ProxiesTakeTheirTextAndRefreshWhenShown()
        {
            int updates = 0;
            ProxyFrameworkElement later = null, now = null;
            // With false the update waits until the proxy becomes visible; with true it runs at
            // once.
            ProxyFrameworkElement.Builder(ref later, "GlobalYes", () => updates++, false);
            Assert.Equal(0, updates);
            ProxyFrameworkElement.Builder(ref now, "GlobalNo", () => updates++, true);
            Assert.Equal(1, updates);
            Assert.Equal("Yes", later.Content);

            // Showing the proxy restores its localized text and runs the update once; the second
            // set with the same value triggers nothing, so the count is 2.
            later.Content = "stale";
            later.IsVisible = true;
            later.IsVisible = true;
            Assert.Equal("Yes", later.Content);
            Assert.Equal(2, updates);
            // Peek gives an empty string for an unknown key, and the next test relies on that to
            // find names without text.
            Assert.Equal("", LocalizedTexts.Peek("NoSuchKey"));
        }

        /// <summary>
        /// Every named text element without text of its own shows the text for its name.
        /// </summary>
        [Fact]
        public void EveryNamedTextElementHasAText()
        {
            // The src folder is reached by climbing five levels from the test output folder, so
            // the check depends on the build output layout.
            string src = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "src");
            // Only self-closing elements that have an x:Name and no Content or Text attribute are
            // checked. The join makes a failure list the offending names.
            var missing = Directory.GetFiles(src, "*.xaml")
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), "<(Label|TextBlock|CheckBox|RadioButton|Button)\\s[^>]*?x:Name=\"(\\w+)\"[^>]*?/>").Cast<Match>())
                .Where(element => !Regex.IsMatch(element.Value, "\\s(Content|Text)="))
                .Select(element => element.Groups[2].Value)
                .Where(name => LocalizedTexts.Peek(name) == "")
                .ToList();
            Assert.Equal("", string.Join(", ", missing));
        }

        [Fact]
        public void MacroCollectionPlacesItemsBeforeTheLastTwo()
        {
            // The new collection already holds the special "Add tag..." entry, since it has four
            // items after three adds.
            var macros = new SpecialObservableCollection<MacroObject>();
            macros.Add(new MacroObject { MacroText = "a" });
            macros.Add(new MacroObject { MacroText = "b" });
            macros.Add(new MacroObject { MacroText = "c" });

            // The first item goes after the special one, each later one two places from the end.
            Assert.Equal(new[] { "b", "c", "Add tag...", "a" }, macros.Select(m => m.ToString()));
            Assert.True(macros[2].IsSpecial);
        }

        [Fact]
        public void SecurityViewModelWritesTheModelAndTellsOfPasswords()
        {
            SettingsModel model = Profile("secured");
            var vm = new ProfileSecurityViewModel(model);
            var changed = new List<string>();
            vm.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // Setting the user password raises UserPassword and then AnyPasswordDefined.
            // EditOperations still reads false after being set to true.
            Assert.False(vm.AnyPasswordDefined);
            vm.UserPassword = "open sesame";
            vm.EditOperations = true;
            vm.Printing = false;

            Assert.True(vm.AnyPasswordDefined);
            Assert.Equal("open sesame", (string)model.GetProperty("EncryptUserPassword"));
            Assert.False(vm.EditOperations);
            Assert.False((bool)model.GetProperty("EncryptEnablePrinting"));
            Assert.Equal(new[] { "UserPassword", "AnyPasswordDefined" }, changed.Take(2));
        }

        [Fact]
        public void EInvoiceTypeAdaptsTheDestinationExtension()
        {
            SettingsModel model = Profile("standard");
            var vm = new ProfileEInvoiceViewModel(model);
            // The extension changes only when the output type switches to or from XML. XRechnung
            // alone keeps .pdf, with UseMarkup it becomes .xml, and Factur-X brings back .pdf.
            model.SetProperty("DestinationFilename", "Invoice.pdf");

            vm.XRechnungActive = true;
            Assert.Equal("Invoice.pdf", (string)model.GetProperty("DestinationFilename"));
            vm.UseMarkup = true;
            vm.XRechnungActive = true;
            Assert.Equal("Invoice.xml", (string)model.GetProperty("DestinationFilename"));
            // Clearing Zugferd2 leaves XRechnung on.
            vm.Zugferd2Active = false;
            Assert.True(vm.XRechnungActive);
            vm.FacturXActive = true;
            Assert.Equal("Invoice.pdf", (string)model.GetProperty("DestinationFilename"));

            // With UseTiff a ZUGFeRD 1 invoice gets .tiff, while an extension outside these, such
            // as .backup, is left alone.
            model.SetProperty("UseTiff", true);
            vm.Zugferd1Active = true;
            Assert.Equal("Invoice.tiff", (string)model.GetProperty("DestinationFilename"));
            model.SetProperty("DestinationFilename", "Invoice.backup");
            vm.FatturaPAActive = true;
            Assert.Equal("Invoice.backup", (string)model.GetProperty("DestinationFilename"));

            // An out-of-range conformance level reads back as 0. Payment-code index 4 stores
            // SEPACreditTransfer.
            vm.FacturXConformanceLevel = 7;
            Assert.Equal(0, vm.FacturXConformanceLevel);
            vm.Zugferd2PaymentTypeCodeIndex = 4;
            Assert.Equal("SEPACreditTransfer", (string)model.GetProperty("Zugferd2PaymentTypeCode"));
        }

        [Fact]
        public void FatturaPADataReachesTheJobOnlyOnCommit()
        {
            SettingsModel job = new SettingsModel(connector_, "Job/Configuration");
            // Values set on the view model stay in it until commitChanges writes them to the job.
            // A new view model then reads SdiCode back from the job.
            var vm = new PostOptionFatturaPAViewModel(job) { InvoiceNumber = "FT42", UseSdi = true, SdiCode = "ABC1234" };
            Assert.Equal("", (string)job.GetProperty("FatturaPAInvoiceNumber"));

            vm.commitChanges();
            Assert.Equal("FT42", (string)job.GetProperty("FatturaPAInvoiceNumber"));
            Assert.True((bool)job.GetProperty("FatturaPAUseSdi"));
            Assert.Equal("ABC1234", new PostOptionFatturaPAViewModel(job).SdiCode);
        }

        [Fact]
        public void CompressionSlidersShowTheTextsOfTheirPosition()
        {
            SettingsModel model = Profile("standard");
            var tiff = new ProfileTIFFCompressViewModel(model);
            // TIFF slider position 4 is the highest quality, stored as Maximum. For PDF, position
            // 0 stores CompressionProfile.Maximum and shows Highest quality with JPEG 2000 and
            // CCITT G4.
            tiff.SliderValue = 4;
            Assert.Equal("Highest", tiff.ImageQuality);
            Assert.Equal("../Resources/ic_quality_sample_100_percent.png", tiff.ImageSlider);
            Assert.Equal("Maximum", (string)model.GetProperty("TiffCompressionProfile"));
            tiff.SelectedCompression = 1;
            Assert.Equal(TiffCompression.LZW, model.GetProperty("TiffCompression").asEnum<TiffCompression>());

            var pdf = new ProfilePDFCompressViewModel(model);
            pdf.SliderValue = 0;
            Assert.Equal(CompressionProfile.Maximum, model.GetProperty("CompressionProfile").asEnum<CompressionProfile>());
            Assert.Equal("Highest", pdf.ImageQuality);
            Assert.Equal("JPEG 2000, CCITT G4", pdf.CompressionType);
        }

        [Fact]
        public void PdfCompressionShowsThePresetFineTunedValuesAndTheAutomaticEntry()
        {
            SettingsModel model = Profile("secured");
            var pdf = new ProfilePDFCompressViewModel(model);
            // Position 3 loads the preset values: 100 DPI for colour, 200 DPI for monochrome and
            // JBIG2, with no custom colour DPI.
            pdf.SliderValue = 3;
            Assert.Equal(100, pdf.ColorDPI);
            Assert.Equal(200, pdf.MonochromeDPI);
            Assert.Equal((int)MonochromeImageCompression.JBIG2, pdf.SelectedMonoCompression);
            Assert.False(pdf.SelectedCustomColorDPI);

            // Manual mode starts from the preset. Changing the colour DPI marks
            // SelectedCustomColorDPI, and clearing that flag sets 150, which the model stores as
            // text.
            pdf.SelectedManualCompression = true;
            Assert.Equal(100, pdf.ColorDPI);
            pdf.ColorDPI = 300;
            pdf.SelectedColorCompression = 2;
            Assert.Equal(300, pdf.ColorDPI);
            Assert.Equal(2, pdf.SelectedColorCompression);
            Assert.Equal("JPEG2000", (string)model.GetProperty("CompressionColorImage"));
            Assert.True(pdf.SelectedCustomColorDPI);
            pdf.SelectedCustomColorDPI = true;
            pdf.SelectedCustomColorDPI = false;
            Assert.Equal(150, pdf.ColorDPI);
            Assert.Equal("150", (string)model.GetProperty("CompressionColorDPI"));

            // Leaving manual mode restores the preset's 100 DPI. The automatic entry shows its own
            // type text, image and 250 DPI.
            pdf.SelectedManualCompression = false;
            Assert.Equal(100, pdf.ColorDPI);
            pdf.AICompressionChecked = true;
            Assert.Equal("Automatic", pdf.CompressionType);
            Assert.Equal("../Resources/ic_quality_sample_85_percent.png", pdf.ImageSlider);
            Assert.Equal(250, pdf.ColorDPI);
        }

        [Fact]
        public void ProxySettingsFallBackToTheSystemProxyAndKeepTheStoredPort()
        {
            var vm = new SettingsProxyViewModel(Profile("standard"));
            // The view model reads Proxy/Type when asked, so a change made after it was built
            // still counts: an unknown type shows as index 1. Index 2 stores Manual, and a null
            // port leaves the stored 8080.
            connector_.setProperty("Proxy/Type", "Unknown");
            Assert.Equal(1, vm.ProxyTypeIndex);

            vm.ProxyTypeIndex = 2;
            vm.Port = null;
            Assert.Equal("Manual", connector_.getProperty("Proxy/Type"));
            Assert.Equal(8080, vm.Port);
        }
    }
}
