using BrewerUI.Properties;
using Microsoft.Win32;
using System.IO;
using System.Windows;

namespace BrewerUI {
  /// <summary>
  /// Interaktionslogik für FormatDialog.xaml
  /// </summary>
  public partial class FormatDialog : Window {
    /// <summary>
    /// Constructor
    /// </summary>
    public FormatDialog() {
      InitializeComponent ();
      // Stays empty for plain PDF. Only the hybrid path sets a source file.
      Filename = "";
      Format = OutputFormat.Pdf;
      DataContext = this;
    }
    public string Filename { get; set; }
    public OutputFormat Format { get; set; }
    private void onButtonClickCancel( object sender, RoutedEventArgs e ) {
      DialogResult = false;
      Close();
    }

    /// <summary>
    /// Check if file exists
    /// </summary>
    /// <param name="filename">filename</param>
    private bool validate( string filename ) {
      return File.Exists( filename );
    }

    /// <summary>
    /// Message in case of invalid source
    /// </summary>
    private string InvalidSourceText
    {
      get => Properties.Resources.ERROR_INVALID_SOURCE;
    }
    /// <summary>
    /// Title in case of invalid source
    /// </summary>
    private string InvalidSourceTitle
    {
      get => Properties.Resources.ZUGFeRDErrorCategoryError;
    }

    /// <summary>
    /// Callback for Hybrid PDF
    /// </summary>
    private void onButtonClickHybridPdf( object sender, RoutedEventArgs e ) {
      // first ask for a filename
      OpenFileDialog dlg = new OpenFileDialog();

      dlg.Title = Properties.Resources.FormatDialogFileSelectionTitle;
      // If file selection is cancelled, this dialog stays open and Format and Filename keep their
      // values.
      if ( dlg.ShowDialog() == true ) {
        Format = OutputFormat.Epdf;
        Filename = dlg.FileName;
        // Setting DialogResult requires the window to be shown with ShowDialog. With Show it
        // throws.
        DialogResult = true;

        Close();
      }
    }

    /// <summary>
    /// Callback for PDF
    /// </summary>
    private void onButtonClickPdf( object sender, RoutedEventArgs e ) {
      Format = OutputFormat.Pdf;
      DialogResult = true;

      Close();
    }
  }
}
