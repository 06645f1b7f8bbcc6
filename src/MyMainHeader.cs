/*
 * Shows a bold title of size 20 read from the "ApplicationName" setting; the text stays empty
 * until SetConnector runs, which reads it once and does not follow later changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace BrewerUI
{
    /// <summary>
    /// The header with the application name.
    /// </summary>
    public class MyMainHeader : UserControl
    {
        private readonly TextBlock title_ = new TextBlock { FontSize = 20, FontWeight = FontWeights.Bold, Margin = new Thickness(10) };

        public MyMainHeader()
        {
            Content = title_;
        }

        public void SetConnector(SettingsConnector connector)
        {
            title_.Text = connector.getProperty("ApplicationName");
        }
    }
}
