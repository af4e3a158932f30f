// Stand-in for Microsoft.Maui.Controls.Maps (no package is served here): a Map control that keeps
// its pins and its visible region and draws nothing, as a renderer-less map would.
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

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan) => VisibleRegion = mapSpan;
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
        Distance(double meters) => Meters = meters;

        public double Meters { get; }
        public double Kilometers => Meters / 1000;

        public static Distance FromKilometers(double kilometers) => new(kilometers * 1000);
    }

    public sealed class MapSpan
    {
        const double EarthRadiusKm = 6371;

        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Location Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        public static MapSpan FromCenterAndRadius(Location center, Distance radius)
        {
            double latitude = 2 * radius.Kilometers / EarthRadiusKm * 180 / Math.PI;
            double longitude = latitude / Math.Cos(center.Latitude * Math.PI / 180);
            return new MapSpan(center, latitude, longitude);
        }
    }
}
