using System.Globalization;

namespace com.albedex.velmevex.Converters
{
    /// <summary>
    /// Colours a weekday of an enrolment: the server sends "1" for a day the service is served
    /// (light green, as ProfilePage's SetFrameColor) and "0" otherwise (white).
    /// </summary>
    public class FrameColorDayService : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((value as string) == "1")
                return Color.FromArgb("#D4EDDA");
            return Colors.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
