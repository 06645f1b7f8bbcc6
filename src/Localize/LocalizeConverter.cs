/*
 * Turns a bound value into its English text from the resources, looking up either the Name of the
 * element or proxy it gets or the value itself as the key; it has no way back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BrewerUI.Localize
{
    /// <summary>
    /// Gives the text for the Name of the element or proxy it is given.
    /// </summary>
    public class LocalizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ProxyFrameworkElement)
                return LocalizedTexts.Peek(((ProxyFrameworkElement)value).Name);
            if (value is FrameworkElement)
                return LocalizedTexts.Peek(((FrameworkElement)value).Name);
            // A value that is neither an element nor a string becomes null here, and Peek gives ""
            // for null, so the binding shows empty text.
            return LocalizedTexts.Peek(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
