/*
 * Supplies assemblies the runtime cannot find by loading deflate-compressed copies embedded as
 * manifest resources in the running assembly. Register hooks Resolve into the current AppDomain's
 * AssemblyResolve event. Resolve first checks a cache keyed by simple name, ignoring case.
 * Otherwise it inflates the resource named by a fixed prefix plus that name, loads the assembly
 * from the bytes and caches it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Resources;

namespace App
{
    internal static class EmbeddedAssemblyResolver
    {
        private static readonly object syncRoot = new object();

        private static readonly Dictionary<string, Assembly> loaded = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

        internal static void Register()
        {
            AppDomain.CurrentDomain.AssemblyResolve += Resolve;
        }

        private static Assembly Resolve(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            // Names with this suffix are turned down at once; returning null leaves the runtime to
            // its normal failure.
            if (name.EndsWith(StringTable.GetString417(), StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            // The lock stops two threads from inflating and loading the same assembly twice.
            lock (syncRoot)
            {
                Assembly value;
                if (loaded.TryGetValue(name, out value))
                {
                    return value;
                }
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.GetString418() + name))
                {
                    // No embedded copy exists under that name, so resolution fails normally.
                    if (stream == null)
                    {
                        return null;
                    }
                    using (DeflateStream deflateStream = new DeflateStream(stream, CompressionMode.Decompress))
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        deflateStream.CopyTo(memoryStream);
                        value = Assembly.Load(memoryStream.ToArray());
                        loaded[name] = value;
                        return value;
                    }
                }
            }
        }
    }
}
