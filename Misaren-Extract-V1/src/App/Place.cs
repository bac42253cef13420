/*
 * Holds one catalog place; ToString shows the name and at most five aliases, adding a marker when
 * more exist.
 */
using System.Linq;
using Resources;

namespace App
{
    sealed class Place
    {
        internal string Id, Name, Kind;
        internal double Latitude, Longitude;
        internal string[] Aliases;
        public override string ToString() { return this.Name + StringTable.GetString176() + string.Join(StringTable.GetString371(), this.Aliases.Take(5)) + (this.Aliases.Length > 5 ? StringTable.En() : StringTable.GetString12()); }
    }
}
