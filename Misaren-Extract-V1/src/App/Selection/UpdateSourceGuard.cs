/*
 * Keeps the set of trusted SHA-256 public-key hashes used to accept server certificates, and lets
 * a signed pin list fetched from a fixed address replace it. IsTrustedCertificate hashes a
 * certificate's public key and looks it up; FetchManifestAsync downloads and checks a signed
 * document and swaps in its pins. Both use the same lock, and the set is replaced whole rather
 * than edited, so a lookup sees either the old pins or the new. Any failure while fetching or
 * checking leaves the current pins in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Resources;

namespace App.Selection
{
    internal static class UpdateSourceGuard
    {
        private static readonly object _gate = new object();
        /// <summary>
        /// Starts with two built-in pins, so certificates can be checked before any fetch succeeds.
        /// </summary>
        private static HashSet<string> _pins = new HashSet<string>(new[] { StringTable.CachedString703(), StringTable.CachedString704() });

        internal static bool IsTrustedCertificate(X509Certificate certificate)
        {
            string hash;
            using (var sha = SHA256.Create())
            {
                // Hashing the public key rather than the whole certificate lets a reissued
                // certificate with the same key still match.
                hash = SignedApiClient.ToHexString(sha.ComputeHash(certificate.GetPublicKey()));
            }
            lock (_gate)
            {
                return _pins.Contains(hash);
            }
        }

        internal static async Task FetchManifestAsync(HttpClient httpClient)
        {
            try
            {
                // One 10-second token covers the request and every body read.
                using (var timeoutSource = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
                using (var response = await httpClient.GetAsync(StringTable.CachedString1065(), HttpCompletionOption.ResponseHeadersRead, timeoutSource.Token))
                {
                    // A declared Content-Length over 64 KiB is rejected at once; with no header
                    // the length counts as 0 and the read loop enforces the cap instead.
                    if (!response.IsSuccessStatusCode || (response.Content.Headers.ContentLength ?? 0) > 65536)
                    {
                        return;
                    }

                    using (var contentStream = await response.Content.ReadAsStreamAsync())
                    using (var buffer = new MemoryStream())
                    {
                        byte[] readBuffer = new byte[4096];
                        int bytesRead;
                        while ((bytesRead = await contentStream.ReadAsync(readBuffer, 0, readBuffer.Length, timeoutSource.Token)) > 0)
                        {
                            // Stops before the buffer would pass 64 KiB: 63 KiB already read plus
                            // a 4 KiB chunk is rejected.
                            if (buffer.Length + bytesRead > 65536)
                            {
                                return;
                            }
                            buffer.Write(readBuffer, 0, bytesRead);
                        }

                        var manifest = ManifestVerifier.ReadVerifiedPayload(SignedApiClient.Json.DeserializeObject(Encoding.UTF8.GetString(buffer.ToArray())), StringTable.CachedString1066());
                        double nowSeconds = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                        double issuedAt = Convert.ToDouble(manifest[StringTable.CachedString832()]);
                        double expiresAt = Convert.ToDouble(manifest[StringTable.CachedString1067()]);
                        // Allows issuedAt up to 300 seconds ahead of the local clock, rejects
                        // expired documents, and caps the validity window at 15897600 seconds,
                        // which is 184 days.
                        if (SignedApiClient.GetString(manifest, StringTable.CachedString1068()) != StringTable.CachedString608() || issuedAt > nowSeconds + 300 || expiresAt <= nowSeconds || expiresAt - issuedAt > 15897600)
                        {
                            return;
                        }
                        string[] pins = SignedApiClient.AsArray(manifest[StringTable.CachedString1069()]).Select(Convert.ToString).ToArray();
                        // Each pin must match the pattern also used for manifest hashes, and a
                        // single bad entry rejects the whole list.
                        if (pins.Length < 1 || pins.Length > 6 || pins.Any(pin => !Regex.IsMatch(pin, StringTable.CachedString699())))
                        {
                            return;
                        }
                        lock (_gate)
                        {
                            _pins = new HashSet<string>(pins);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
