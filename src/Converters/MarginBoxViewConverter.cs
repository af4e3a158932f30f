using System.Globalization;

namespace com.albedex.velmevex.Converters
{
    /// <summary>
    /// Turns a menu row's MarginLeft into the margin of its separator line, so a sub-entry's line
    /// starts where its content starts.
    /// </summary>
    public class MarginBoxViewConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Thickness((int)value, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
