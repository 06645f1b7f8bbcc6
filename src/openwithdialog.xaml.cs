/*
 * Asks how a file should be opened and stores the chosen option for the caller. The constructor
 * reveals extra buttons, picks the icon and sets the title and label texts depending on whether
 * the file is hybrid, ZUGFeRD, or both. With neither flag set, the XAML defaults stay in place.
 * Each button handler stores one OpenWithState value and ends the modal dialog with a true result.
 * The caller then reads the packed choice from GetOpenWithState.
 */
using BrewerUI.Localize;
using BrewerUI.Properties;
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


namespace BrewerUI {
  /// <summary>
  /// Interaction logic for OpenWithDialog.xaml
  /// </summary>
  public partial class OpenWithDialog : MetroWindow {
    ProxyFrameworkElement WindowTitleHandler = null;

    /// <summary>
    /// Update title with localization
    /// </summary>
    public void UpdateTitle()
    {
      // Builds the title from the application name, a separator and the localized text held by the
      // proxy.
      Title = applicationName_ + " | " + WindowTitleHandler.Content;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="state">state</param>
    public OpenWithDialog(bool state, bool isHybrid, bool isZugferd, string applicationName) {
      applicationName_ = applicationName;

      InitializeComponent();

      // The combined case is tested first because it must show the buttons of both single cases
      // together with the ZUGFeRD icon and texts; each later branch shows only its own subset.
      if (isHybrid && isZugferd) {
        OpenWithDialogButtonExport.Visibility = Visibility.Visible;
        EditButton.Visibility = Visibility.Visible;
        OpenWithDialogButtonOpenInDoXiView.Visibility = Visibility.Visible;
        OpenWithDialogButtonOpenXml.Visibility = Visibility.Visible;

        OpenWithDialogButtonOpenImage.Source = new BitmapImage(new Uri("../Resources/InvoiceOpen.png", UriKind.Relative));
        OpenWithDialogButtonTextOpen.Text = LocalizedTexts.Peek("OpenWithDialogButtonTextOpenZugferd");

        // The title is set here directly from the localized label text, using the same key as the
        // first label.
        Title = applicationName + " | " + LocalizedTexts.Peek("OpenWithDialogLabel1HybridZugferd");

        OpenWithDialogLabel1.Text = LocalizedTexts.Peek("OpenWithDialogLabel1HybridZugferd");
        OpenWithDialogLabel2.Text = LocalizedTexts.Peek("OpenWithDialogLabel2HybridZugferd");

      } else if (isHybrid) {
        OpenWithDialogButtonExport.Visibility = Visibility.Visible;
        EditButton.Visibility = Visibility.Visible;

        OpenWithDialogButtonOpenImage.Source = new BitmapImage(new Uri("../Resources/PDFOpen.png", UriKind.Relative));
        OpenWithDialogButtonTextOpen.Text = LocalizedTexts.Peek("OpenWithDialogButtonTextOpen");

        Title = applicationName + " | " + LocalizedTexts.Peek("OpenWithDialogLabel1");

        OpenWithDialogLabel1.Text = LocalizedTexts.Peek("OpenWithDialogLabel1");
        OpenWithDialogLabel2.Text = LocalizedTexts.Peek("OpenWithDialogLabel2");

      } else if (isZugferd) {
        OpenWithDialogButtonOpenInDoXiView.Visibility = Visibility.Visible;
        OpenWithDialogButtonOpenXml.Visibility = Visibility.Visible;
        OpenWithDialogButtonOpenImage.Source = new BitmapImage(new Uri("../Resources/InvoiceOpen.png", UriKind.Relative));
        OpenWithDialogButtonTextOpen.Text = LocalizedTexts.Peek("OpenWithDialogButtonTextOpenZugferd");

        Title = applicationName + " | " + LocalizedTexts.Peek("OpenWithDialogLabel1Zugferd");

        OpenWithDialogLabel1.Text = LocalizedTexts.Peek("OpenWithDialogLabel1Zugferd");
        OpenWithDialogLabel2.Text = LocalizedTexts.Peek("OpenWithDialogLabel2Zugferd");

      }
    }

    /// <summary>
    /// store the result
    /// </summary>
    /// <returns></returns>
    public byte GetOpenWithState() {
            // Packs the state into the upper four bits and the checkbox flag into the lowest bit;
            // an enum value of 2 with the flag set gives (2 << 4) | 1 = 33, and the parts come
            // back by shifting right by four and masking with 1.
            return (byte)((((byte)openWithState_) << 4) | Convert.ToByte(isCheckedStore));
        }
        /// <summary>
        /// Defaults to OpenPdf, so a dialog closed without a button click still reports that value.
        /// </summary>
        private OpenWithState openWithState_ = OpenWithState.OpenPdf;
        bool isCheckedStore = false;
        private string applicationName_ = "";

        
        //! callback for click on open pdf
        private void onButtonClickOpenPdf(object sender, RoutedEventArgs e) {

            openWithState_ = OpenWithState.OpenPdf;

            // Setting DialogResult ends ShowDialog with a true result, which requires the window
            // to have been shown modally.
            DialogResult = true;
            Close();

        }
        //! callback for click on edit hybrid
        private void onButtonClickEdit(object sender, RoutedEventArgs e) {

            openWithState_ = OpenWithState.OpenSourceAndEdit;

            DialogResult = true;
            Close();
        }

        //! callback for click on open xml
        private void onButtonClickOpenXml(object sender, RoutedEventArgs e) {

            openWithState_ = OpenWithState.OpenXml;

            DialogResult = true;
            Close();
        }

        //! callback for click on export source
        private void onButtonClickExportSource(object sender, RoutedEventArgs e) {
            openWithState_ = OpenWithState.ExportSource;

            DialogResult = true;
            Close();
        }

        //! callback for click for open with doxiview
        private void onButtonClickOpenDoXiView(object sender, RoutedEventArgs e) {
            openWithState_ = OpenWithState.OpenDoXiView;

            DialogResult = true;
            Close();
        }
    }
}
