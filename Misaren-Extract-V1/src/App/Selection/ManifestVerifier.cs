/*
 * Checks signed JSON documents: an envelope carries a base64 payload and a base64 RSA signature.
 * The payload is verified against a public key held in the string table, then parsed and checked
 * for an expected type. ReadManifest adds checks on an update manifest's version, download
 * location, hash and size, and the file helpers compare a file on disk with those size and hash
 * fields. Every failure throws an Exception, so a returned manifest has passed all of its checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Resources;

namespace App.Selection
{
    internal static class ManifestVerifier
    {
        internal static Dictionary<string, object> ReadVerifiedPayload(object document, string expectedType)
        {
            var envelope = SignedApiClient.AsDictionary(document);
            byte[] payload = Convert.FromBase64String(SignedApiClient.GetString(envelope, StringTable.CachedString686()));
            byte[] signature = Convert.FromBase64String(SignedApiClient.GetString(envelope, StringTable.CachedString687()));
            // The size cap is checked before the signature work, so an oversized payload is
            // rejected without being hashed.
            if (payload.Length > 16384)
            {
                throw new Exception(StringTable.CachedString688());
            }
            using (var rsa = new RSACryptoServiceProvider())
            {
                // Keeps the imported key out of the machine's key container; it is only needed for
                // this one verification.
                rsa.PersistKeyInCsp = false;
                rsa.FromXmlString(StringTable.CachedString689());
                if (!rsa.VerifyData(payload, CryptoConfig.MapNameToOID(StringTable.GetString170()), signature))
                {
                    throw new Exception(StringTable.CachedString690());
                }
            }

            var manifest = SignedApiClient.AsDictionary(SignedApiClient.Json.DeserializeObject(Encoding.UTF8.GetString(payload)));
            // The type field must equal expectedType and the number read with GetLong must be
            // exactly 1, so a correctly signed document of another kind is refused.
            if (SignedApiClient.GetString(manifest, StringTable.GetString138()) != expectedType || SignedApiClient.GetLong(manifest, StringTable.GetString217()) != 1L)
            {
                throw new Exception(StringTable.CachedString691());
            }
            return manifest;
        }

        internal static Dictionary<string, object> ReadManifest(object document)
        {
            Dictionary<string, object> manifest = ReadVerifiedPayload(document, StringTable.CachedString692());
            if (!global::System.Version.TryParse(SignedApiClient.GetString(manifest, StringTable.GetString116()), out var version) || version.Build < 0 || version.Revision >= 0)
            {
                throw new Exception(StringTable.CachedString693());
            }
            string scope = StringTable.CachedString694() + SignedApiClient.GetString(manifest, StringTable.GetString116()) + StringTable.CachedString695();
            // The download location must be one of two fixed prefixes followed by a path built
            // from the version, tying the signed version to where the file comes from; the size
            // must lie between 10000 bytes and 50 MiB.
            if ((SignedApiClient.GetString(manifest, StringTable.CachedString696()) != StringTable.GetString141() + scope && SignedApiClient.GetString(manifest, StringTable.CachedString696()) != StringTable.CachedString697() + scope) ||
                !Regex.IsMatch(SignedApiClient.GetString(manifest, StringTable.CachedString698()), StringTable.CachedString699()) ||
                SignedApiClient.GetLong(manifest, StringTable.CachedString700()) < 10000 ||
                SignedApiClient.GetLong(manifest, StringTable.CachedString700()) > 52428800)
            {
                throw new Exception(StringTable.CachedString701());
            }
            return manifest;
        }

        /// <summary>
        /// Returns the hash in SignedApiClient.ToHexString's format; callers compare it by exact
        /// string equality, so a manifest hash must use the same letter case.
        /// </summary>
        internal static string ComputeFileSha256(string path)
        {
            using (var stream = File.OpenRead(path))
            using (var sha = SHA256.Create())
            {
                return SignedApiClient.ToHexString(sha.ComputeHash(stream));
            }
        }

        internal static void VerifyFileAgainstManifest(string path, Dictionary<string, object> manifest)
        {
            // The length check runs first and short-circuits, so a file of the wrong size is never
            // hashed.
            if (new FileInfo(path).Length != SignedApiClient.GetLong(manifest, StringTable.CachedString700()) || ComputeFileSha256(path) != SignedApiClient.GetString(manifest, StringTable.CachedString698()))
            {
                throw new Exception(StringTable.CachedString702());
            }
        }
    }
}
