/*
 * Writes a table to a semicolon-separated text file: a header row from the given column names,
 * then one line per row whose cells come from a callback that takes the row and column indexes.
 * Export opens the file and writes the header, then the rows, in that order. Each value passes
 * through FormatCsvValue, so a delimiter, space, comma or line break inside a value doesn't split
 * the cell.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Simple class that allows user to export data to csv file with predefined columns.
/// </summary>
namespace Lormevex.Management.Manager.Common
{
    public class CsvExporter
    {
        /// <summary>
        /// Copied at construction, so the column count stays fixed for every later export and sets
        /// how many cells each row gets.
        /// </summary>
        private readonly List<string> _columnsNames = new List<string>();
        private readonly int _rowCount;
        private readonly Func<int, int, string> _dataGetter;

        public const string ValueDelimiter = ";";
        public const string LineEnd = "\r\n";

        public CsvExporter(IEnumerable<string> columnNames, int rowCount, Func<int, int, string> dataGetter)
        {
            if (columnNames == null)
            {
                throw new ArgumentNullException("columnNames");
            }
            _columnsNames.AddRange(columnNames);
            _rowCount = rowCount;
            _dataGetter = dataGetter;
        }

        public void Export(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            ErrorHandler.TryExecuteFileAction(() =>
            {
                // FileMode.Create overwrites an existing file, and the writer disposes the stream
                // when the block ends.
                using (var fileStream = new StreamWriter(File.Open(fileName, FileMode.Create), Encoding.Default))
                {
                    WriteColumnNames(fileStream);
                    WriteRows(fileStream);
                }
            });
        }

        private void WriteColumnNames(StreamWriter fileStream)
        {
            for (var i = 0; i < _columnsNames.Count; i++)
            {
                fileStream.Write(FormatCsvValue(_columnsNames[i]));
                if (i != _columnsNames.Count - 1)
                {
                    fileStream.Write(ValueDelimiter);
                }
            }
            fileStream.Write(LineEnd);
        }

        private void WriteRows(StreamWriter fileStream)
        {
            // Cells are requested row by row, left to right, as _dataGetter(row, column); a
            // rowCount of zero or less writes the header only.
            for (var i = 0; i < _rowCount; i++)
            {
                for (var j = 0; j < _columnsNames.Count; j++)
                {
                    fileStream.Write(FormatCsvValue(_dataGetter(i, j)));
                    if (j != _columnsNames.Count - 1)
                    {
                        fileStream.Write(ValueDelimiter);
                    }
                }

                fileStream.Write(LineEnd);
            }
        }

        /// <summary>
        /// Wraps in '"' all values that can potentially break the structure, doubling the quotes inside.
        /// </summary>
        private string FormatCsvValue(string value)
        {
            if (value == null)
            {
                // A null cell becomes an empty field between delimiters.
                return string.Empty;
            }
            if (value.Contains(ValueDelimiter) || value.Contains(" ") || value.Contains(",") || value.Contains(LineEnd) || value.Contains("\n"))
            {
                // Example: the value say "hi" now contains spaces, so it is written as "say ""hi""
                // now", with the inner quotes doubled and outer quotes added.
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            }
            return value;
        }

    }
}
