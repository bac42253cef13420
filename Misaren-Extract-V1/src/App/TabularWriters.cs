/*
 * Defines the exception that carries import statistics, plus the two row writers. CsvWriter
 * creates a new file and hands each row to CsvReader.WriteFields. XlsxWriter streams rows into
 * worksheet entries of a new zip archive and rolls over to a fresh sheet, with the header
 * repeated, when a sheet fills. The workbook, content-types and relationship parts are written
 * only in Dispose, so the archive is incomplete until Dispose runs.
 */
using Resources;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;

// Tabular writing: CSV and XLSX.

namespace App
{
    /// <summary>
    /// Carries an import's statistics together with a fixed message from StringTable.
    /// </summary>
    internal sealed class ImportException : Exception
    {
        internal readonly ImportStats stats;
        internal ImportException(ImportStats importStats) : base(StringTable.Es())
        {
            stats = importStats;
        }
    }
}

namespace App.Selection
{
    internal sealed class CsvWriter : IRowWriter, IDisposable
    {
        private readonly StreamWriter writer;
        internal CsvWriter(string path)
        {
            // CreateNew makes the constructor throw if the file already exists, and
            // UTF8Encoding(true) writes a byte-order mark.
            writer = new StreamWriter(new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None, 65536),
                                   new UTF8Encoding(true), 65536);
        }

        public void WriteRow(string[] fields)
        {
            CsvReader.WriteFields(writer, fields);
        }

        public void Dispose()
        {
            writer.Dispose();
        }
    }

    internal sealed class XlsxWriter : IRowWriter, IDisposable
    {
        private const string SpreadsheetNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private readonly ZipArchive archive;
        private XmlWriter sheetWriter;
        private int sheetCount;
        private int rowCount;
        /// <summary>
        /// Becomes the first row of every sheet after the first; the constructor does not write it
        /// to sheet 1.
        /// </summary>
        private readonly string[] headerRow;
        internal XlsxWriter(string path, string[] header)
        {
            headerRow = header;
            archive = new ZipArchive(new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None, 65536),
                                ZipArchiveMode.Create, false);
            // A first sheet is opened at once, so a writer that receives no rows still produces
            // one sheet.
            StartSheet();
        }

        private void StartSheet()
        {
            // Closes the two elements opened at the end of this method before disposing.
            // CloseOutput then closes the entry stream, which ZipArchive in create mode requires
            // before it opens another entry.
            if (sheetWriter != null)
            {
                sheetWriter.WriteEndElement();
                sheetWriter.WriteEndElement();
                sheetWriter.Dispose();
            }

            sheetCount++;
            rowCount = 0;
            sheetWriter = XmlWriter.Create(
                archive.CreateEntry(StringTable.iz() + sheetCount + StringTable.JA(), CompressionLevel.Fastest).Open(),
                new XmlWriterSettings
                {
                    Encoding = new UTF8Encoding(false),
                    CloseOutput = true,
                    CheckCharacters = true
                });
            sheetWriter.WriteStartElement(StringTable.Ja(), StringTable.JB());
            sheetWriter.WriteStartElement(StringTable.Jb(), StringTable.JB());
        }

        public void WriteRow(string[] fields)
        {
            // After 1,048,576 rows the sheet is full, and the next row starts a new sheet whose
            // row 1 is the header and row 2 is this row. The nested call finds rowCount at 0, so
            // it does not roll over again.
            if (rowCount == 1048576)
            {
                StartSheet();
                WriteRow(headerRow);
            }

            sheetWriter.WriteStartElement(StringTable.iT(), StringTable.JB());
            sheetWriter.WriteAttributeString(StringTable.iU(),
                                     (++rowCount).ToString(CultureInfo.InvariantCulture));
            for (int index = 0; index < fields.Length; index++)
            {
                sheetWriter.WriteStartElement(StringTable.it(), StringTable.JB());
                // Every cell gets the same StringTable type with its text nested inside, so
                // numbers are stored as text too.
                sheetWriter.WriteAttributeString(StringTable.iu(), StringTable.iX());
                sheetWriter.WriteStartElement(StringTable.JC(), StringTable.JB());
                sheetWriter.WriteStartElement(StringTable.iu(), StringTable.JB());
                sheetWriter.WriteAttributeString(StringTable.Jc(), StringTable.JD(), StringTable.Jd(), StringTable.JE());
                string text = fields[index] ?? StringTable.GetString12();
                // 32,767 characters is the per-cell text limit of Excel.
                if (text.Length > 32767)
                {
                    throw new InvalidDataException(StringTable.Je());
                }

                // With CheckCharacters on, characters not allowed in XML make WriteString throw.
                sheetWriter.WriteString(text);
                sheetWriter.WriteEndElement();
                sheetWriter.WriteEndElement();
                sheetWriter.WriteEndElement();
            }

            sheetWriter.WriteEndElement();
        }

        private void WriteEntry(string name, string content)
        {
            using (StreamWriter entryWriter =
                       new StreamWriter(archive.CreateEntry(name, CompressionLevel.Fastest).Open(), new UTF8Encoding(false)))
            {
                entryWriter.Write(content);
            }
        }

        public void Dispose()
        {
            try
            {
                if (sheetWriter != null)
                {
                    sheetWriter.WriteEndElement();
                    sheetWriter.WriteEndElement();
                    sheetWriter.Dispose();
                    sheetWriter = null;
                }

                StringBuilder contentTypes = new StringBuilder(StringTable.JF()),
                              workbook = new StringBuilder(StringTable.Jf()),
                              relationships = new StringBuilder(StringTable.JG());
                // Adds one entry per sheet to each of the three index parts, numbered 1 to
                // sheetCount to match the entry names StartSheet created.
                for (int sheet = 1; sheet <= sheetCount; sheet++)
                {
                    contentTypes.Append(StringTable.Jg() + sheet + StringTable.JH());
                    workbook.Append(StringTable.Jh() + sheet + StringTable.JI() + sheet + StringTable.Ji() + sheet + StringTable.JJ());
                    relationships.Append(StringTable.Jj() + sheet + StringTable.JK() + sheet + StringTable.Jk());
                }

                WriteEntry(StringTable.JL(), contentTypes + StringTable.Jl());
                WriteEntry(StringTable.iq(), workbook + StringTable.JM());
                WriteEntry(StringTable.@in(), relationships + StringTable.Jm());
                WriteEntry(StringTable.JN(), StringTable.Jn());
            }
            finally
            {
                // Disposing the archive writes its central directory and, since leaveOpen is
                // false, closes the file. It runs even if writing the parts failed.
                archive.Dispose();
            }
        }
    }
}
