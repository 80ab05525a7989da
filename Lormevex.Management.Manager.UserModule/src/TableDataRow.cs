/*
 * Converts the reader's current record into one display string per column at construction, so it
 * must be built while the reader sits on that row. Nulls become "NULL", and dates and byte arrays
 * go through StringConverters. Decimals and doubles use the invariant culture, and anything else
 * uses ToString. Byte arrays and strings longer than MaxBlobLength are shown truncated with "...",
 * while their full text is kept in a side map. GetColumnValue returns that full text, whereas
 * ColumnDisplayValues holds the truncated form.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.UserModule
{
  internal class TableDataRow
  {
    public const string NullValue = "NULL";
    public const int MaxBlobLength = 40;
    
    private readonly int _rowIndex;
    private readonly List<string> _columnDisplayValues = new List<string>();
    /// <summary>
    /// Keyed by column index; holds entries only for values that were truncated.
    /// </summary>
    private readonly Dictionary<int, string> _blobValues = new Dictionary<int, string>();

    public TableDataRow(DbDataReader reader, int rowIndex)
    {
      if (reader == null)
      {
        throw new ArgumentNullException("reader");
      }

      _rowIndex = rowIndex;

      for (int i = 0; i < reader.FieldCount; i++)
      {
        _columnDisplayValues.Add(Serialize(i, reader[i]));
      }
    }

    public string RowIndex
    {
      // The number comes from the caller; SqlScript passes 1-based counts.
      get { return _rowIndex.ToString(CultureInfo.InvariantCulture); }
    }

    private void SaveBlobValue(int columnIndex, string blobValue)
    {
      // The constructor serializes each column once, so the first stored value is the one kept.
      if (!_blobValues.ContainsKey(columnIndex))
      {
        _blobValues.Add(columnIndex, blobValue);
      }
    }

    public string GetColumnValue(int columnIndex)
    {
      // Out-of-range indices return null instead of throwing.
      if (columnIndex < 0 || columnIndex >= _columnDisplayValues.Count)
      {
        return null;
      }

      if (_blobValues.ContainsKey(columnIndex))
      {
        return _blobValues[columnIndex];
      }

      return _columnDisplayValues[columnIndex];
    }

    private string Serialize(int columnIndex, object value)
    {
      if (value == null || value is DBNull)
      {
        return NullValue;
      }

      var byteArray = value as byte[];
      if (byteArray != null)
      {
        // For example, a 50-byte array is shown as its first 40 bytes plus "...", with all 50
        // stored. An array of exactly 40 bytes is shown whole.
        if (byteArray.Length > MaxBlobLength)
        {
          SaveBlobValue(columnIndex, StringConverters.ByteArrayToString(byteArray));
          return StringConverters.ByteArrayToString(byteArray.Take(MaxBlobLength).ToList()) + "...";
        }
        return StringConverters.ByteArrayToString(byteArray);
      }

      if (value is DateTime)
      {
        return StringConverters.DateTimeToString((DateTime) value);
      }

      var strValue = value as string;
      // Strings of 40 characters or fewer fall through the numeric checks and return themselves
      // via ToString.
      if (strValue != null && strValue.Length > MaxBlobLength)
      {
        SaveBlobValue(columnIndex, strValue);
        return strValue.Substring(0, MaxBlobLength) + "...";
      }

      var decimalValue = value as decimal?;
      if (decimalValue.HasValue)
      {
        // Invariant culture keeps the decimal point, so 1.5 shows as "1.5" whatever the UI
        // culture.
        return decimalValue.Value.ToString(CultureInfo.InvariantCulture);
      }

      var doubleValue = value as double?;
      if (doubleValue.HasValue)
      {
        return doubleValue.Value.ToString(CultureInfo.InvariantCulture);
      }

      // Remaining types such as int, bool or Guid use their own ToString, which may depend on the
      // current culture.
      return value.ToString();
    }

    public IList<string> ColumnDisplayValues
    {
      get { return _columnDisplayValues; }
    }

    public override string ToString()
    {
      var builder = new StringBuilder();

      foreach (var value in ColumnDisplayValues)
      {
        builder.Append(value);
        // Each value is followed by a separator, so "1" and "NULL" give "1;NULL;" with a trailing
        // semicolon.
        builder.Append(";");
      }

      return builder.ToString();
    }
  }
}
