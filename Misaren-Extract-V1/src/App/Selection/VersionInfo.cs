/*
 * Reports this build's version string and the SHA-256 of its own executable, computing the hash
 * once and caching it.
 */
using System.Collections.Generic;
using System.Reflection;
using Resources;

namespace App.Selection
{
    internal static class VersionInfo
    {
        internal const string Version = "1.7.4";

        internal static string GetAssemblyHash()
        {
            // Two threads calling at first use may both hash the file, but they store the same
            // value.
            if (assemblyHash == null)
            {
                assemblyHash = ManifestVerifier.ComputeFileSha256(Assembly.GetExecutingAssembly().Location);
            }
            return assemblyHash;
        }

        private static string assemblyHash;

        /// <summary>
        /// Uses the same key that ReadManifest reads the version from.
        /// </summary>
        internal static Dictionary<string, object> CreateManifestSeed()
        {
            return new Dictionary<string, object>
            {
                { StringTable.GetString116(), StringTable.CachedString577() },
                { StringTable.CachedString705(), VersionInfo.GetAssemblyHash() },
            };
        }
    }
}
