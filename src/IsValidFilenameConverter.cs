/*
 * One-way WPF converter that returns true for any value and throws NotSupportedException when a
 * binding converts back.
 */
using System.Globalization;
using System.Windows.Data;
using System;

namespace BrewerUI
{
    sealed class IsValidFilenameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
