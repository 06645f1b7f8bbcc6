/*
 * Holds the six FatturaPA settings of a job in a view model. The constructor copies them out of
 * the SettingsModel, the properties hold the user's edits, and commitChanges writes all six back
 * under the same keys. Until that call, nothing reaches the model. The PostOptionFatturaPA control
 * creates this view model as its DataContext, forwards commitChanges to it, and rejects any typed
 * text that is not made only of ASCII letters and digits.
 */
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Controls;

namespace BrewerUI
{
    /// <summary>
    /// The FatturaPA data of a job. The inputs are kept here until commitChanges writes them into
    /// the model.
    /// </summary>
    internal class PostOptionFatturaPAViewModel : ViewModelBase
    {
        private readonly SettingsModel model_;

        public PostOptionFatturaPAViewModel(SettingsModel model)
        {
            model_ = model;
            InvoiceNumber = model.GetProperty("FatturaPAInvoiceNumber").asString();
            PublicAdministration = model.GetProperty("FatturaPAPublicAdministration").asBool();
            PAIndex = model.GetProperty("FatturaPAIndex").asString();
            UseSdi = model.GetProperty("FatturaPAUseSdi").asBool();
            SdiCode = model.GetProperty("FatturaPASdiCode").asString();
            PEC = model.GetProperty("FatturaPAPEC").asString();
        }

        public string InvoiceNumber { get; set; }

        public bool PublicAdministration { get; set; }

        public string PAIndex { get; set; }

        public bool UseSdi { get; set; }

        public string SdiCode { get; set; }

        public string PEC { get; set; }

        /// <summary>
        /// Writes every value back, changed or not, so a value that was read as empty is stored
        /// again as read.
        /// </summary>
        public void commitChanges()
        {
            model_.SetProperty("FatturaPAInvoiceNumber", InvoiceNumber);
            model_.SetProperty("FatturaPAPublicAdministration", PublicAdministration);
            model_.SetProperty("FatturaPAIndex", PAIndex);
            model_.SetProperty("FatturaPAUseSdi", UseSdi);
            model_.SetProperty("FatturaPASdiCode", SdiCode);
            model_.SetProperty("FatturaPAPEC", PEC);
        }
    }

    public partial class PostOptionFatturaPA
    {
        public PostOptionFatturaPA(SettingsModel model)
        {
            // The DataContext is set before InitializeComponent, so the markup has the view model
            // from the start.
            DataContext = new PostOptionFatturaPAViewModel(model);

            InitializeComponent();
        }

        public void commitChanges()
        {
            ((PostOptionFatturaPAViewModel)this.DataContext).commitChanges();
        }

        private static readonly Regex AllowedChars = new Regex("^[0-9A-Za-z]+$");
        private void TestPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled stops the text from being inserted. For example, "A7"
            // matches and passes, while "-", a space or "è" fail the anchored pattern and are
            // dropped.
            e.Handled = !AllowedChars.IsMatch(e.Text);
        }
    }
}
