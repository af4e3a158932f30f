using System.Globalization;

namespace com.albedex.velmevex.Converters
{
    /// <summary>
    /// Turns a menu row's MarginLeft into the row's margin, indenting a sub-entry on both sides.
    /// </summary>
    public class LeftRightThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int margin = (int)value;
            return new Thickness(margin, 0, margin, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
