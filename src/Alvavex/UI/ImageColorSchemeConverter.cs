using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Alvavex.UI
{
    /// <summary>
    /// Loads the image named by the first part of a "path|colour|…|…" parameter from the main
    /// assembly's WPF resources; the other parts are not used.
    /// </summary>
    public class ImageColorSchemeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = ((string)parameter).Split('|')[0];
            return new BitmapImage(new Uri("pack://application:,,,/" + path));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
