using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Controls;

namespace BrewerUI
{
    public partial class PostOptionFatturaPA
    {
        public PostOptionFatturaPA(SettingsModel model)
        {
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
            e.Handled = !AllowedChars.IsMatch(e.Text);
        }
    }
}
