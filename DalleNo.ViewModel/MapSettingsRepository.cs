using System;
using System.Globalization;
using System.Linq;
using Microsoft.FSharp.Core;
using DalleNo.SharedKernel.Generic;

namespace DalleNo.ViewModel
{
    /// <summary>
    /// The map camera kept between runs: centre and zoom level (Android) under "MapSettings", centre and
    /// span in degrees (iOS) under "MapSettings_iOS", each as invariant numbers joined by ';'.
    /// </summary>
    public static class MapSettingsRepository
    {
        public sealed class MapSettings
        {
            public MapSettings(double latitude, double longitude, double zoom) { Latitude = latitude; Longitude = longitude; Zoom = zoom; }
            public double Latitude { get; }
            public double Longitude { get; }
            public double Zoom { get; }
        }

        public sealed class MapSettings_iOS
        {
            public MapSettings_iOS(double latitude, double longitude, double zoomLatitude, double zoomLongitude) { Latitude = latitude; Longitude = longitude; ZoomLatitude = zoomLatitude; ZoomLongitude = zoomLongitude; }
            public double Latitude { get; }
            public double Longitude { get; }
            public double ZoomLatitude { get; }
            public double ZoomLongitude { get; }
        }

        internal static double[] read(ISettings settings, string key, int count)
        {
            string[] parts = (settings.GetStringValue(key) ?? "").Split(';');
            if (parts.Length != count) return null;
            double[] values = new double[count];
            for (int i = 0; i < count; i++)
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i])) return null;
            return values;
        }

        public static void saveMapSettings(MapSettings mapSettings, ISettings settings) =>
            settings.SaveStringValue("MapSettings", string.Join(";", new[] { mapSettings.Latitude, mapSettings.Longitude, mapSettings.Zoom }.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));

        public static FSharpOption<MapSettings> getMapSettings(ISettings settings)
        {
            double[] v = read(settings, "MapSettings", 3);
            return v == null ? FSharpOption<MapSettings>.None : FSharpOption<MapSettings>.Some(new MapSettings(v[0], v[1], v[2]));
        }

        public static bool areMapSettings_iOS(ISettings settings) => read(settings, "MapSettings_iOS", 4) != null;

        public static MapSettings_iOS getMapSettings_iOS(ISettings settings)
        {
            double[] v = read(settings, "MapSettings_iOS", 4);
            return new MapSettings_iOS(v[0], v[1], v[2], v[3]);
        }
    }
}
