/*
 * Tests a host name by exact, case-sensitive comparison against two string-table entries, so null
 * or any other value yields false.
 */
using System.Windows.Forms;
using Resources;

namespace App
{
    internal static class HostFilter
    {
        internal const string PrimaryHost = "primary-host.example";
        internal const string SecondaryHost = "secondary-host.example";
    
    
        internal static bool IsKnownHost(string host) => (host == StringTable.GetString608() || host == StringTable.GetString609()); 
    }
}
