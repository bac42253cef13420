/*
 * Holds the places of one catalog, read from a gzip-compressed tab-separated file cached under the
 * client's state directory. LoadAsync downloads the file through the signed client only when it is
 * not cached, checks its size and SHA-256 hash, writes it whole, then parses it with Load on the
 * thread pool. A cached file that fails to parse is deleted, so the next call fetches it again.
 * Search and NamesNear then query the in-memory list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Resources;

namespace App
{
    sealed class PlaceCatalog
    {
        internal string Key, Version;
        internal List<Place> Places = new List<Place>();

        /// <summary>
        /// FormD splits accented letters into a base letter plus combining marks; the marks are
        /// dropped and the rest is lowercased, so "Été" becomes "ete". A null text is replaced by a
        /// fallback string first.
        /// </summary>
        internal static string RemoveDiacritics(string text)
        {
            var builder = new StringBuilder();
            var normalized = (text ?? StringTable.GetString12()).Normalize(NormalizationForm.FormD);
            for (var i = 0; i < normalized.Length; i++)
            {
                var character = normalized[i];
                if (CharUnicodeInfo.GetUnicodeCategory(character) != UnicodeCategory.NonSpacingMark) builder.Append(char.ToLowerInvariant(character));
            }
            return builder.ToString();
        }

        internal IEnumerable<Place> Search(string query)
        {
            var normalizedQuery = RemoveDiacritics(query);
            // Names match on a normalized substring, and aliases on a case-insensitive ordinal
            // prefix of the trimmed, unnormalized query. Results keep catalog order and stop at
            // 60.
            return this.Places.Where(x => RemoveDiacritics(x.Name).Contains(normalizedQuery) || x.Aliases.Any(y => y.StartsWith(query.Trim(), StringComparison.OrdinalIgnoreCase))).Take(60);
        }
        internal HashSet<string> NamesNear(double latitude, double longitude, double radiusKm)
        {
            var names = new HashSet<string>(StringComparer.Ordinal);
            foreach (var place in this.Places)
            {
                // The tiny tolerance keeps a place lying exactly on the radius inside despite
                // rounding. Only aliases are collected, each normalized, and the set collapses
                // duplicates.
                if (ColumnMatcher.HaversineKm(latitude, longitude, place.Latitude, place.Longitude) <= radiusKm + 1e-08)
                    foreach (var alias in place.Aliases) names.Add(ColumnMatcher.NormalizeName(alias));
            }
            return names;
        }
        internal static PlaceCatalog Load(string path)
        {
            var catalog = new PlaceCatalog();
            using (var fs = File.OpenRead(path)) using (var gz = new GZipStream(fs, CompressionMode.Decompress)) using (var sr = new StreamReader(gz, Encoding.UTF8))
            {
                string line;
                int records = 0;
                long decompressedBytes = 0;
                while ((line = sr.ReadLine()) != null)
                {
                    // A line over 65536 characters, more than 32 Mi characters in total (newlines
                    // not counted) or more than 100000 records rejects the whole file.
                    if (line.Length > 65536 || (decompressedBytes += line.Length) > 33554432L || ++records > 100000) throw new InvalidDataException(StringTable.EO());
                    var columns = line.Split('\t');
                    if (columns.Length != 6) throw new InvalidDataException(StringTable.Eo());
                    // Columns are id, name, kind, latitude, longitude and comma-separated aliases.
                    // Both coordinates must parse and lie within ±90 and ±180.
                    if (!ColumnMatcher.TryParseCoordinate(columns[3], out var lat) || !ColumnMatcher.TryParseCoordinate(columns[4], out var lon) || Math.Abs(lat) > 90 || Math.Abs(lon) > 180) throw new InvalidDataException(StringTable.EP());
                    // An empty alias column still yields one empty alias.
                    catalog.Places.Add(new Place { Id = columns[0], Name = columns[1], Kind = columns[2], Latitude = lat, Longitude = lon, Aliases = columns[5].Split(',') });
                }
            }
            return catalog;
        }
        internal static async Task<PlaceCatalog> LoadAsync(SignedApiClient client, string name, CancellationToken cancellationToken)
        {
            var directory = Path.Combine(client.GetStateDirectory(), StringTable.eL());
            Directory.CreateDirectory(directory);
            var filePath = Path.Combine(directory, name + StringTable.iC());
            var source = StringTable.ic();
            if (!File.Exists(filePath))
            {
                var response = await client.RequestAsync(StringTable.eL(), new Dictionary<string, object> { { StringTable.HH(), StringTable.iD() }, { StringTable.GetString136(), name } }, cancellationToken).ConfigureAwait(false);
                var result = SignedApiClient.AsDictionary(response);
                var contentBase64 = SignedApiClient.GetString(result, StringTable.id());
                // The cap is on base64 characters and is checked before decoding, so oversized
                // content is never decoded.
                if (contentBase64.Length > 8388608) throw new InvalidDataException(StringTable.iE());
                var destinationBytes = Convert.FromBase64String(contentBase64);
                var expectedHash = SignedApiClient.GetString(result, StringTable.gL());
                // The hash is compared as text with the output of ToHexString, so the returned
                // value must match that format exactly.
                using (var sha256 = System.Security.Cryptography.SHA256.Create()) { if (SignedApiClient.ToHexString(sha256.ComputeHash(destinationBytes)) != expectedHash) throw new InvalidDataException(StringTable.ie()); }
                // The Guid gives each call its own temporary name, so two loads of the same
                // catalog write separate files.
                var destinationTemporaryPath = filePath + StringTable.GetString181() + Guid.NewGuid().ToString(StringTable.GetString149()) + StringTable.GetString182();
                try
                {
                    File.WriteAllBytes(destinationTemporaryPath, destinationBytes);
                    cancellationToken.ThrowIfCancellationRequested();
                    // The file is written in full and then moved, so filePath never holds a
                    // partial file. If another load placed the file first, even between the check
                    // and the move, that copy is kept and this one is deleted in finally.
                    if (!File.Exists(filePath))
                        try { File.Move(destinationTemporaryPath, filePath); }
                        catch (IOException) when (File.Exists(filePath)) { }
                }
                finally { if (File.Exists(destinationTemporaryPath)) File.Delete(destinationTemporaryPath); }
            }
            cancellationToken.ThrowIfCancellationRequested();
            PlaceCatalog catalog;
            try
            {
                catalog = await Task.Run(() => PlaceCatalog.Load(filePath), cancellationToken).ConfigureAwait(false);
            }
            catch (InvalidDataException) { if (File.Exists(filePath)) File.Delete(filePath); throw; }
            // Version is set to a fixed source string, not to a value read from the file.
            catalog.Key = name; catalog.Version = source;
            return catalog;
        }
    }
}
