// Stand-in for CommunityToolkit.Maui's FuncConverter (the only toolkit member the app uses):
// a value converter made from a function.
using System.Globalization;

namespace CommunityToolkit.Maui.Converters;

public class FuncConverter<TFrom, TTo> : IValueConverter
{
    readonly Func<TFrom, TTo> convert;

    public FuncConverter(Func<TFrom, TTo> convert) => this.convert = convert;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is TFrom from ? convert(from) : convert(default);

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
