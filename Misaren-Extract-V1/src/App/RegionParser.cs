/*
 * Builds Region objects from a parsed feature list. Each feature gives a name, a code and an
 * optional geometry; the geometry's points are collected into rings while the region's bounds
 * widen. Only features with a geometry are returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Resources;

namespace App
{
    static class RegionParser
    {
        internal static List<Region> Parse(Dictionary<string, object> document)
        {
            var regions = new List<Region>();
            double longitude;
            double latitude;
            foreach (var feature in SignedApiClient.AsArray(document[StringTable.Ep()]))
            {
                var properties = SignedApiClient.AsDictionary(feature);
                var region = new Region();
                region.Name = SignedApiClient.GetString(properties, StringTable.GetString0());
                region.Code = SignedApiClient.GetString(properties, StringTable.GetString179());
                if (properties.ContainsKey(StringTable.EQ()) && properties[StringTable.EQ()] != null)
                {
                    var geometry = SignedApiClient.AsDictionary(properties[StringTable.EQ()]);
                    var coordinates = SignedApiClient.AsArray(geometry[StringTable.Eq()]);
                    var geometryType = SignedApiClient.GetString(geometry, StringTable.ER());
                    // A single polygon is wrapped in an array so both geometry types are walked as
                    // polygons of rings. Any other type gives no rings, but the region is still
                    // added.
                    var polygons = geometryType == StringTable.Er() ? new[] { coordinates } : geometryType == StringTable.ES() ? coordinates : new object[0];
                    foreach (var polygon in polygons)
                    {
                        foreach (var ring in SignedApiClient.AsArray(polygon))
                        {
                            var points = new List<double[]>();
                            // Each point is read as longitude then latitude; points with fewer
                            // than two values are skipped, and extra values are ignored.
                            foreach (var point in SignedApiClient.AsArray(ring))
                            {
                                var values = SignedApiClient.AsArray(point);
                                if (values.Length >= 2)
                                {
                                    longitude = System.Convert.ToDouble(values[0], CultureInfo.InvariantCulture);
                                    latitude = System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture);
                                    points.Add(new[] { longitude, latitude });
                                    // The bounds include every valid point, even points of a ring
                                    // that is dropped below for having fewer than three points.
                                    region.MaxLatitude = Math.Max(region.MaxLatitude, latitude);
                                    region.MinLatitude = Math.Min(region.MinLatitude, latitude);
                                    region.MaxLongitude = Math.Max(region.MaxLongitude, longitude);
                                    region.MinLongitude = Math.Min(region.MinLongitude, longitude);
                                }
                            }
                            // Rings from all polygons go into one flat list, with no mark of which
                            // polygon they came from or whether they are holes.
                            if (points.Count >= 3) region.Polygons.Add(points.ToArray());
                        }
                    }
                    // Features whose geometry is missing or null are not added at all.
                    regions.Add(region);
                }
            }
            return regions;
        }
    }
}
