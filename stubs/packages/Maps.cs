// Stand-in for Microsoft.Maui.Controls.Maps (no package is served here): a Map control that keeps
// its pins and draws nothing, as a renderer-less map would; the region it is moved to is not kept.
using System.Collections.ObjectModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui/maps", "Microsoft.Maui.Controls.Maps")]

namespace Microsoft.Maui.Controls.Maps
{
    public class Map : View
    {
        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public ObservableCollection<Pin> Pins { get; } = new();

        public void MoveToRegion(MapSpan mapSpan) { }
    }

    public class Pin : Element
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public Location Location { get; set; }
    }
}

namespace Microsoft.Maui.Maps
{
    public readonly struct Distance
    {
        public static Distance FromKilometers(double kilometers) => default;
    }

    public sealed class MapSpan
    {
        MapSpan() { }

        public static MapSpan FromCenterAndRadius(Location center, Distance radius) => new();
    }
}
