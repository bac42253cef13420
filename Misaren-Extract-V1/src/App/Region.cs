using System.Collections.Generic;

namespace App
{
    /// <summary>
    /// A named region with its outline rings and bounding values. The bounds start empty, each
    /// at the opposite end of the world range, and widen with every point read.
    /// </summary>
    sealed class Region
    {
        internal string Name, Code;
        internal double MaxLatitude = -90, MinLatitude = 90, MaxLongitude = -180, MinLongitude = 180;
        /// <summary>
        /// Each polygon is one ring of [longitude, latitude] pairs, following the coordinate order
        /// used in the map data.
        /// </summary>
        internal List<double[][]> Polygons = new List<double[][]>();
    }
}
