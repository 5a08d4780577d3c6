using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ValleRen.Converters
{
    /// <summary>
    /// True gives Visible; false, null or any other value gives Collapsed.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
