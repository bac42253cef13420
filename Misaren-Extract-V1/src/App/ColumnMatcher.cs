/*
 * Keeps per-column matching settings together with static helpers that normalize column names,
 * measure great-circle distance and parse coordinates, plus ImportStats, a plain record of counts
 * and timing for one import.
 */
using Resources;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;

namespace App
{
    internal sealed class ColumnMatcher
    {
        internal string primaryKey;
        internal string secondaryKey;
        internal bool requireNumeric;
        internal bool allowBlank;
        internal bool useDistance;
        internal double referenceLatitude;
        internal double referenceLongitude;
        internal double maxDistanceKm = 3.0;
        /// <summary>
        /// The three index fields start at -1, a value that no zero-based column can take.
        /// </summary>
        internal int columnIndex = -1;
        internal int latitudeIndex = -1;
        internal int longitudeIndex = -1;
        /// <summary>
        /// The ordinal comparer makes membership tests exact and case-sensitive.
        /// </summary>
        internal HashSet<string> ignoredValues = new HashSet<string>(StringComparer.Ordinal);
        internal HashSet<string> allowedValues;

        /// <summary>
        /// A null name becomes the StringTable fallback string. The name is then trimmed, stripped
        /// of leading apostrophes and upper-cased invariantly before the StringTable pattern and
        /// the two literal removals run.
        /// </summary>
        internal static string NormalizeName(string name) => Regex.Replace(
                (name ?? StringTable.GetString12()).Trim().TrimStart('\'').ToUpperInvariant(), StringTable.ET(), StringTable.GetString12())
                                            .Replace(StringTable.GetString349(), StringTable.GetString12())
                                            .Replace(StringTable.GetString160(), StringTable.GetString12());

        internal static double HaversineKm(double lat1, double lon1, double lat2, double lon2)
        {
            double deltaLat = (lat2 - lat1) * Math.PI / 180.0, deltaLon = (lon2 - lon1) * Math.PI / 180.0;
            double half = (Math.Sin(deltaLat / 2) * Math.Sin(deltaLat / 2)) + (Math.Cos(lat1 * Math.PI / 180.0)
                      * Math.Cos(lat2 * Math.PI / 180.0) * Math.Sin(deltaLon / 2) * Math.Sin(deltaLon / 2));
            // Clamping half into [0,1] stops rounding from passing a negative number to Math.Sqrt,
            // which would return NaN. Example: a 1° step due north gives half ≈ 7.615e-5 and a
            // result of about 111.19 km.
            return 12742.0176 * Math.Atan2(Math.Sqrt(Math.Max(0, Math.Min(1, half))), Math.Sqrt(Math.Max(0, 1 - half)));
        }

        /// <summary>
        /// A comma counts as the decimal point, so "48,5" parses as 48.5, while "1,234.5" becomes
        /// "1.234.5" and fails. NaN and the infinities, which NumberStyles.Float accepts, are
        /// rejected afterwards.
        /// </summary>
        internal static bool TryParseCoordinate(string text, out double value) =>
            double.TryParse((text ?? StringTable.GetString12()).Trim().Replace(',', '.'), NumberStyles.Float,
                            CultureInfo.InvariantCulture, out value)
            && !double.IsNaN(value) && !double.IsInfinity(value);
    }

    internal sealed class ImportStats
    {
        internal long rowCount;
        internal long charCount;
        internal long entryCount;
        internal long skippedCount;
        internal double elapsedSeconds;
        internal string sourcePath;
    }
}
