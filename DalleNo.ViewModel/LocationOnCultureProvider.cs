using System;
using System.Globalization;
using System.IO;
using DalleNo.SharedKernel;

namespace DalleNo.ViewModel
{
    /// <summary>
    /// The default map centre of a country, read from the embedded table CountryCentres.csv (one
    /// "ISO code;latitude;longitude" line per country).
    /// </summary>
    public static class LocationOnCultureProvider
    {
        /// <summary>
        /// Opens a manifest resource of the ViewModel assembly by name; the platform project sets it.
        /// </summary>
        public static Func<string, Stream> getResourceStreamFunc { get; set; }

        /// <summary>
        /// The region code is matched without regard to case. A country missing from the table gets
        /// the centre of "US", the region that ILocalize falls back to.
        /// </summary>
        public static Coordinate getLocation(string twoLetterISORegionName)
        {
            Coordinate fallback = null;
            using (StreamReader reader = new StreamReader(getResourceStreamFunc("CountryCentres.csv")))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] fields = line.Split(';');
                    Coordinate centre = new Coordinate(double.Parse(fields[1], CultureInfo.InvariantCulture), double.Parse(fields[2], CultureInfo.InvariantCulture));
                    if (string.Equals(fields[0], twoLetterISORegionName, StringComparison.OrdinalIgnoreCase))
                        return centre;
                    if (fields[0] == "US")
                        fallback = centre;
                }
            }
            return fallback;
        }
    }
}
