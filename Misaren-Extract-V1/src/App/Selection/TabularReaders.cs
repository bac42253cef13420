/*
 * Turns delimited text files and spreadsheet zip archives into a stream of string-array rows, and
 * each reader's ReadRow returns null once input runs out. CsvReader reads the start of the file
 * twice before any row is returned: once to choose a strict UTF-8 or Windows-1252 decoding, then
 * again to vote on the delimiter. It then reopens the file so ReadRow starts at the first
 * character. XlsxReader parses the shared strings, number styles, relationships and workbook sheet
 * list up front, then streams worksheet XML one sheet at a time. Both readers enforce size caps
 * and throw InvalidDataException on malformed or oversized input. NullWriter swallows rows.
 */
using Resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;
using System.IO.Compression;
using System.Linq;

// CSV handles ;,\t delimiters, UTF-8 with 1252 fallback, quoted multiline fields.
// XLSX uses ZipArchive + XmlReader with a shared-strings cache.

namespace App.Selection
{
    /// <summary>Streaming CSV reader: yields string[] rows, handles ;,\t delimiters,
    /// UTF-8 with Windows-1252 fallback, and quoted multiline fields.</summary>
    internal sealed class CsvReader : IRowReader, IDisposable
    {
        private readonly StreamReader reader;
        private readonly char delimiter;
        /// <summary>
        /// Once set, every later ReadRow returns null without touching the reader.
        /// </summary>
        private bool endOfData;

        internal CsvReader(string path)
        {
            // The second argument makes invalid bytes throw DecoderFallbackException instead of
            // turning into replacement characters, and that exception triggers the Windows-1252
            // fallback below.
            Encoding encoding = new UTF8Encoding(false, true);
            using (FileStream probe = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Only the first 64 KiB are validated. Invalid UTF-8 further into the file is not
                // seen here and surfaces as an exception during ReadRow.
                byte[] head = new byte[Math.Min(65536, (int)Math.Min(probe.Length, 65536L))];
                int read = probe.Read(head, 0, head.Length);
                // Because flush is false, a multibyte sequence cut off by the end of the buffer is
                // not treated as invalid.
                try { encoding.GetDecoder().GetCharCount(head, 0, read, false); }
                catch (DecoderFallbackException) { encoding = Encoding.GetEncoding(1252); }
            }
            // Byte-order-mark detection is on, so a BOM at the start of the file overrides the
            // encoding chosen by the probe.
            reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read),
                encoding, true, 65536);
            // Read the head of the file up to the first unquoted newline and let it vote on the delimiter.
            StringBuilder headText = new StringBuilder();
            {
                bool inQuotes = false;
                // The header scan stops at 65,536 characters even if no unquoted newline has
                // appeared.
                while (headText.Length < 65536)
                {
                    int next = reader.Read();
                    if (next < 0) break;
                    headText.Append((char)next);
                    // A doubled quote toggles twice and leaves the state unchanged, so escaped
                    // quotes inside a quoted header cell do not upset the scan.
                    if (next == '"') inQuotes = !inQuotes;
                    if (next == '\n' && !inQuotes) break;
                }
                Dictionary<char, int> counts = new Dictionary<char, int>();
                counts.Add(';', 0);
                counts.Add(',', 0);
                counts.Add('\t', 0);
                inQuotes = false;
                foreach (char ch in headText.ToString())
                {
                    if (ch == '"') inQuotes = !inQuotes;
                    else if (!inQuotes && counts.ContainsKey(ch)) { counts[ch] = counts[ch] + 1; }
                }
                // OrderByDescending is stable, so ties keep the insertion order ';', ',', tab. A
                // header with no delimiter at all, or one with equal counts such as "a,b;c",
                // therefore picks ';'.
                delimiter = counts.OrderByDescending(pair => pair.Value).First().Key;
                // The scan has consumed characters and StreamReader buffers ahead, so the file is
                // reopened rather than rewound, and ReadRow sees the header as its first row.
                reader.Dispose();
                reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read),
                    encoding, true, 65536);
            }
        }

        /// <summary>Reads one row; handles quoted multiline fields. Returns null at end of data.</summary>
        public string[] ReadRow()
        {
            if (endOfData) return null;
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            // afterQuote marks that a quoted field has closed, and until the next delimiter or
            // line break only spaces and tabs may follow. anyChar separates a call that finds
            // nothing left from a last line that has no terminator.
            bool inQuotes = false, afterQuote = false, anyChar = false;
            // Caps a single row at 8,388,608 characters, and quote, delimiter and line-break
            // characters count toward it.
            int charCount = 0;

            while (true)
            {
                int next = reader.Read();
                if (next < 0)
                {
                    endOfData = true;
                    // A quoted field still open at end of file is an error, not a truncated value.
                    if (inQuotes) throw new InvalidDataException(StringTable.iF());
                    // When the previous row ended with a line break and nothing follows, no extra
                    // empty row is produced.
                    if (!anyChar && fields.Count == 0 && field.Length == 0) return null;
                    // A last line without a trailing line break is still returned as a row.
                    fields.Add(field.ToString());
                    return fields.ToArray();
                }
                anyChar = true;
                char ch = (char)next;
                if (++charCount > 8388608) throw new InvalidDataException(StringTable.@if());

                if (inQuotes)
                {
                    if (ch == '"')
                    {
                        // Inside quotes, "" yields one literal quote, and a single quote closes
                        // the field.
                        if (reader.Peek() == '"') { reader.Read(); field.Append('"'); }
                        else { inQuotes = false; afterQuote = true; }
                    }
                    else field.Append(ch);
                }
                else if (ch == delimiter)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    afterQuote = false;
                    // The check runs after each delimiter, so the 4,096th delimiter in a row
                    // throws and a row holds at most 4,096 fields.
                    if (fields.Count > 4095) throw new InvalidDataException(StringTable.iG());
                }
                else if (ch == '\r' || ch == '\n')
                {
                    // CRLF is consumed as one break, and a lone CR also ends the row. A blank line
                    // returns a one-element array holding an empty string.
                    if (ch == '\r' && reader.Peek() == '\n') reader.Read();
                    fields.Add(field.ToString());
                    return fields.ToArray();
                }
                else if (ch == '"' && field.Length == 0 && !afterQuote) inQuotes = true;
                else
                {
                    if (afterQuote)
                    {
                        // Spaces and tabs between a closing quote and the next delimiter are
                        // dropped; any other character there throws.
                        if (ch == ' ' || ch == '\t') continue;
                        throw new InvalidDataException(StringTable.ig());
                    }
                    field.Append(ch);
                }

                // A field longer than 1,048,576 characters leaves the loop and reaches the throw
                // below.
                if (field.Length > 1048576) break;
            }
            throw new InvalidDataException(StringTable.iH());
        }

        public void Dispose() => reader.Dispose();

        /// <summary>
        /// Always separates with ';' and wraps every field in quotes, whatever delimiter the reader
        /// detected. Null fields become the fallback string, and the StringTable substitution is
        /// applied to each value before it is written.
        /// </summary>
        internal static void WriteFields(TextWriter writer, string[] fields)
        {
            for (int index = 0; index < fields.Length; index++)
            {
                if (index > 0) writer.Write(';');
                writer.Write('"');
                writer.Write((fields[index] ?? StringTable.GetString12()).Replace(StringTable.fK(), StringTable.ih()));
                writer.Write('"');
            }
            writer.WriteLine();
        }
    }

    /// <summary>Streaming XLSX reader: yields string[] rows from every worksheet inside the
    /// OOXML zip archive. Reads the shared-strings cache for text values and re-pads
    /// digit-only cells whose number format consists of zeros to that format's length.
    /// A header row repeated at the top of a later sheet is skipped.</summary>
    internal sealed class XlsxReader : IRowReader, IDisposable
    {
        private readonly FileStream fileStream;
        private readonly ZipArchive archive;
        /// <summary>
        /// Holds worksheet entries in workbook order, and ReadRow dequeues them one at a time.
        /// </summary>
        private readonly Queue<ZipArchiveEntry> sheets;
        /// <summary>
        /// The stream and reader of the sheet being read; both are null between sheets.
        /// </summary>
        private Stream sheetStream;
        private XmlReader sheetReader;
        /// <summary>
        /// Counts sheets opened since the header was last seen or checked. A value above 1 means
        /// the next non-empty row is the first of a new sheet and must repeat the header.
        /// </summary>
        private int sheetIndex;
        private string[] headerRow;
        /// <summary>
        /// DTDs are prohibited and no resolver is set, so entity declarations and external
        /// references in the parts are refused. CloseInput is false, so each stream must be
        /// disposed separately from its reader.
        /// </summary>
        private static XmlReader CreateReader(Stream stream) => XmlReader.Create(stream, new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Prohibit,
            XmlResolver = null,
            MaxCharactersInDocument = 2147483648L,
            IgnoreWhitespace = false,
            CloseInput = false
        });
        /// <summary>
        /// Indexed by position, which matches the numeric index that shared-string cells store.
        /// </summary>
        private readonly List<string> sharedStrings = new List<string>();
        /// <summary>
        /// Has one entry per cell-format element in styles order, giving the zero-pad width for
        /// that style index, or 0 when the style has none.
        /// </summary>
        private readonly List<int> zeroPadWidths = new List<int>();

        internal XlsxReader(string path)
        {
            // Everything between opening the file stream and the finished constructor is inside this
            // try, so a partially built reader releases the file handle and the ZipArchive instead of
            // leaking them when archive validation or a part parse fails.
            fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                // Because leaveOpen is false, disposing the archive also closes fileStream.
                archive = new ZipArchive(fileStream, ZipArchiveMode.Read, false);
                long total = 0;
                // Entry lengths are the uncompressed sizes declared in the archive. A single entry
                // above 2 GiB, or a running total above 8 GiB, is rejected before any part is
                // decompressed.
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    total += entry.Length;
                    if (entry.Length > 2147483648L || total > 8589934592L)
                        throw new InvalidDataException(StringTable.iI());
                }
                ZipArchiveEntry sharedPart = archive.GetEntry(StringTable.ii());
                if (sharedPart != null)
                {
                    long sharedLength = 0;
                    using (Stream sharedStream = sharedPart.Open())
                    using (XmlReader sharedXml = CreateReader(sharedStream))
                        while (sharedXml.Read())
                            if (sharedXml.NodeType == XmlNodeType.Element && sharedXml.LocalName == StringTable.iJ())
                            {
                                // Every text, CDATA and significant-whitespace node inside the
                                // item is joined, so text split across several runs becomes one
                                // string.
                                StringBuilder text = new StringBuilder();
                                using (XmlReader item = sharedXml.ReadSubtree()) while (item.Read())
                                        if (item.NodeType == XmlNodeType.Text || item.NodeType == XmlNodeType.CDATA || item.NodeType == XmlNodeType.SignificantWhitespace)
                                            { text.Append(item.Value); if (text.Length > 1048576) throw new InvalidDataException(StringTable.ij()); }
                                sharedLength += text.Length;
                                // Limits are 1 MiB per string, 32 MiB of text overall and 250,000
                                // strings. The count is checked before the add, so exactly 250,000
                                // strings are allowed.
                                if (sharedLength > 33554432L || sharedStrings.Count >= 250000)
                                    throw new InvalidDataException(StringTable.iK());
                                sharedStrings.Add(text.ToString());
                            }
                }
                ZipArchiveEntry stylesPart = archive.GetEntry(StringTable.ik());
                if (stylesPart != null)
                {
                    // Maps a format id to the code's length for codes made only of '0' and 1 to 32
                    // characters long, so "00000" maps to 5.
                    Dictionary<string, int> zeroFormats = new Dictionary<string, int>();
                    using (Stream stylesStream = stylesPart.Open())
                    using (XmlReader stylesXml = CreateReader(stylesStream))
                        while (stylesXml.Read())
                            if (stylesXml.NodeType == XmlNodeType.Element)
                                if (stylesXml.LocalName == StringTable.iL())
                                {
                                    // Formats are recorded as they are read, and cell formats look
                                    // them up in document order. A cell format whose id was not
                                    // seen earlier, or whose code is not all zeros, gets width 0.
                                    string format = stylesXml.GetAttribute(StringTable.il()) ?? StringTable.GetString12(),
                                           formatId = stylesXml.GetAttribute(StringTable.iM()) ?? StringTable.GetString12();
                                    if ((format.Length > 0) && format.Length <= 32 && format.All(ch => ch == '0'))
                                        zeroFormats[formatId] = format.Length;
                                }
                                else if (stylesXml.LocalName == StringTable.im())
                                    using (XmlReader cellFormats = stylesXml.ReadSubtree()) while (cellFormats.Read())
                                            if (cellFormats.NodeType == XmlNodeType.Element && cellFormats.LocalName == StringTable.iN())
                                            { int width; zeroPadWidths.Add(zeroFormats.TryGetValue(cellFormats.GetAttribute(StringTable.iM()) ?? StringTable.GetString12(), out width) ? width : 0); }
                }
                // Maps each relationship id to an entry path inside the archive.
                Dictionary<string, string> targets = new Dictionary<string, string>();
                ZipArchiveEntry relsPart = archive.GetEntry(StringTable.@in());
                if (relsPart != null)
                {
                    using (Stream relsStream = relsPart.Open())
                    using (XmlReader relsXml = CreateReader(relsStream))
                        while (relsXml.Read())
                            if (relsXml.NodeType == XmlNodeType.Element
                                && relsXml.LocalName == StringTable.iO())
                            {
                                string target = relsXml.GetAttribute(StringTable.io()) ?? StringTable.GetString12();
                                // Targets starting with the StringTable prefix lose their leading
                                // slashes, and every other target gets a StringTable path
                                // prepended. A repeated id keeps the last target.
                                if (target.StartsWith(StringTable.iP()))
                                    target = target.TrimStart('/');
                                else target = StringTable.ip() + target;
                                targets[relsXml.GetAttribute(StringTable.iQ()) ?? StringTable.GetString12()] = target;
                            }
                }
                List<ZipArchiveEntry> sheetEntries = new List<ZipArchiveEntry>();
                ZipArchiveEntry workbookPart = archive.GetEntry(StringTable.iq());
                // The workbook part is required; without it construction fails.
                if (workbookPart == null) throw new InvalidDataException(StringTable.iR());
                using (Stream workbookStream = workbookPart.Open())
                using (XmlReader workbookXml = CreateReader(workbookStream))
                    while (workbookXml.Read())
                        if (workbookXml.NodeType == XmlNodeType.Element && workbookXml.LocalName == StringTable.ir())
                        {
                            // Sheets whose relationship id is missing or unknown, or whose entry
                            // is absent, are skipped without error; the rest keep workbook order.
                            string relationId = workbookXml.GetAttribute(StringTable.GetString0(), StringTable.iS());
                            if (relationId != null && targets.TryGetValue(relationId, out string target) &&
                                archive.GetEntry(target) is ZipArchiveEntry sheetEntry) sheetEntries.Add(sheetEntry);
                        }
                // At least one and at most 1,024 resolvable sheets are required.
                if (sheetEntries.Count == 0 || sheetEntries.Count > 1024) throw new InvalidDataException(StringTable.@is());
                sheets = new Queue<ZipArchiveEntry>(sheetEntries);
            }
            catch
            {
                // Release whatever was already acquired before propagating the failure.
                if (archive != null) archive.Dispose();
                // The stream is disposed here as well, which covers a failure inside ZipArchive's
                // constructor; disposing a FileStream twice has no further effect.
                fileStream.Dispose();
                throw;
            }
        }

        public string[] ReadRow()
        {
            while (true)
            {
                // Sheets are opened lazily, and once the queue is empty every further call returns
                // null.
                if (sheetReader == null)
                {
                    if (sheets.Count == 0) return null;
                    sheetStream = sheets.Dequeue().Open();
                    sheetReader = CreateReader(sheetStream);
                    // Empty sheets also advance this count, so any sheet opened after the header
                    // was seen pushes it above 1.
                    sheetIndex++;
                }
                while (sheetReader.Read())
                {
                    if (sheetReader.NodeType == XmlNodeType.Element && sheetReader.LocalName == StringTable.iT())
                    {
                        // Cells are keyed by zero-based column, so they come out in column order
                        // whatever order the XML lists them in.
                        SortedDictionary<int, string> cells = new SortedDictionary<int, string>();
                        int rowLength = 0;
                        using (XmlReader row = sheetReader.ReadSubtree())
                            while (row.Read())
                            {
                                if (row.NodeType == XmlNodeType.Element && row.LocalName == StringTable.it())
                                {
                                    string reference = row.GetAttribute(StringTable.iU()) ?? StringTable.GetString12(),
                                           type = row.GetAttribute(StringTable.iu()) ?? StringTable.GetString12(),
                                           style = row.GetAttribute(StringTable.iV()) ?? StringTable.GetString12();
                                    // Only the leading uppercase letters of the reference count,
                                    // read in base 26: "AB12" gives 1*26+2 = 28, stored at index
                                    // 27. The checked arithmetic turns an overlong letter run into
                                    // an OverflowException.
                                    int column = 0;
                                    foreach (char letter in reference)
                                        if (letter >= 'A' && letter <= 'Z') column = checked((column * 26) + (letter - 'A' + 1));
                                        else break;
                                    // A cell without a usable reference takes the position after
                                    // the number of cells stored so far; with two stored, it
                                    // becomes column 3.
                                    if (column < 1) column = cells.Count + 1;
                                    // Columns beyond 4,096 are rejected.
                                    if (column > 4096) throw new InvalidDataException(StringTable.iv());

                                    string value = StringTable.GetString12();
                                    using (XmlReader cell = row.ReadSubtree())
                                    {
                                        StringBuilder inlineText = new StringBuilder();
                                        bool hasFormula = false, hasValue = false;
                                        while (cell.Read())
                                        {
                                            if (cell.NodeType != XmlNodeType.Element) continue;
                                            if (cell.LocalName == StringTable.iW()) hasFormula = true;
                                            else if (cell.LocalName == StringTable.iw())
                                            {
                                                value = cell.ReadElementContentAsString();
                                                hasValue = true;
                                            }
                                            else if (cell.LocalName == StringTable.iu())
                                            {
                                                // Inline text from every matching element in the
                                                // cell is joined and capped at 1 MiB.
                                                inlineText.Append(cell.ReadElementContentAsString());
                                                if (inlineText.Length > 1048576) throw new InvalidDataException(StringTable.ij());
                                            }
                                        }
                                        // For cells whose type matches this StringTable value, the
                                        // collected inline text replaces any value element.
                                        if (type == StringTable.iX()) value = inlineText.ToString();
                                        // Formulas are not evaluated, so a formula cell without a
                                        // stored value throws rather than yielding a blank.
                                        if (hasFormula && !hasValue) throw new InvalidDataException(StringTable.ix());
                                    }

                                    if (type == StringTable.iV())
                                    {
                                        // The value of a shared-string cell must parse as an index
                                        // inside the shared-strings list; anything else throws.
                                        if (!int.TryParse(value, out int sharedIndex) || sharedIndex < 0 || sharedIndex >= sharedStrings.Count)
                                            throw new InvalidDataException(StringTable.iY());
                                        value = sharedStrings[sharedIndex];
                                    }
                                    // Pads only when the type equals the fallback used for a
                                    // missing type attribute, the style maps to a positive width,
                                    // and the value is all ASCII digits. Width 5 turns "42" into
                                    // "00042", while "4.5", or a value already as long as the
                                    // width, stays unchanged.
                                    if (type == StringTable.GetString12()
                                        && int.TryParse(style, out int styleIndex) && styleIndex >= 0 && styleIndex < zeroPadWidths.Count
                                        && zeroPadWidths[styleIndex] > 0 && value.Length > 0 && value.All(ch => ch >= '0' && ch <= '9'))
                                        value = value.PadLeft(zeroPadWidths[styleIndex], '0');
                                    // Sums the decoded cell text across the row, capped at
                                    // 8,388,608 characters.
                                    rowLength += value.Length;
                                    if (rowLength > 8388608) throw new InvalidDataException(StringTable.iy());
                                    // A repeated column overwrites the earlier value.
                                    cells[column - 1] = value;
                                }
                            }

                        // Rows without cells are skipped, and reading continues in the same sheet.
                        if (cells.Count == 0) continue;
                        // Fields run from column 0 to the highest column seen, and gaps are filled
                        // with the fallback string. Cells at 0 and 3 give four fields.
                        string[] fields = new string[cells.Keys.Max() + 1];
                        for (int index = 0; index < fields.Length; index++) fields[index] = cells.ContainsKey(index) ? cells[index] : StringTable.GetString12();
                        if (headerRow == null)
                        {
                            // The header may come from a later sheet when the first ones are
                            // empty; its own rows are then data, not a repeated header.
                            headerRow = fields;
                            sheetIndex = 1;
                            return fields;
                        }
                        // The first non-empty row of each later sheet is compared with the header
                        // element by element, lengths included, using ordinal string equality. A
                        // match is dropped and a mismatch throws. Resetting sheetIndex returns the
                        // rest of that sheet as data.
                        if (sheetIndex > 1)
                        {
                            sheetIndex = 1;
                            if (!fields.SequenceEqual(headerRow)) throw new InvalidDataException(StringTable.iZ());
                        }
                        else return fields;
                    }
                }
                // The sheet is exhausted, so its reader and stream are released and cleared, and
                // the next pass of the outer loop opens the following sheet.
                sheetReader.Dispose();
                sheetStream.Dispose();
                sheetReader = null;
                sheetStream = null;
            }
        }

        /// <summary>
        /// Releases the current sheet, if one is open, then the archive and the file stream.
        /// </summary>
        public void Dispose()
        {
            if (sheetReader != null) sheetReader.Dispose();
            if (sheetStream != null) sheetStream.Dispose();
            archive.Dispose();
            fileStream.Dispose();
        }
    }

    /// <summary>
    /// Accepts rows and discards them.
    /// </summary>
    internal sealed class NullWriter : IRowWriter, IDisposable
    {
        public void WriteRow(string[] fields) { }
        public void Dispose() { }
    }
}
