/*
 * Saves an object as JSON, encrypted with Windows DPAPI for the current user, and reads it back as
 * a dictionary. A file that does not exist loads as an empty dictionary, so callers treat it as
 * holding no data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Resources;

namespace App
{
    internal static class ProtectedFile
    {
        internal static Dictionary<string, object> LoadProtected(string path)
        {
            if (!File.Exists(path))
            {
                return new Dictionary<string, object>();
            }
            return SignedApiClient.AsDictionary(SignedApiClient.Json.DeserializeObject(Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(path), null, DataProtectionScope.CurrentUser))));
        }

        internal static void SaveProtected(string path, object value)
        {
            // Creates the parent directory so the write and move below have somewhere to go.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(SignedApiClient.Json.Serialize(value)), null, DataProtectionScope.CurrentUser);
            // The data is written to a uniquely named temporary file next to the target and then
            // swapped or moved into place, so the target never holds a partly written file. The
            // finally block removes the temporary file if any step left it behind.
            string tempPath = path + StringTable.GetString181() + Guid.NewGuid().ToString(StringTable.GetString149()) + StringTable.GetString182();
            try
            {
                File.WriteAllBytes(tempPath, data);
                if (File.Exists(path))
                {
                    File.Replace(tempPath, path, null);
                }
                else
                {
                    File.Move(tempPath, path);
                }
            }
            finally
            {
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
            }
        }
    }
}
