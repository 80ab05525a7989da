/*
 * Holds one table row, with its id, version, owner, active flag, audit stamps and column values
 * keyed by column name, and converts it to and from a row element. Column values travel as text,
 * and the XML keeps a null value apart from an empty string. ReadXml reassigns every field and
 * rebuilds the value map from the attributes and children it finds, so a single instance can be
 * read into again for each successive row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;

namespace Lormevex.Core.Dto
{
  public class TableRowDataDto : DataTransferObject
  {
    public const string XmlTag = "row";
    public const string CurrentXmlSchemaVersion = "1";

    public const string IdAttribute = "id";
    public const string CreatedOnAttribute = "createdOn";
    public const string CreatedByAttribute = "createdBy";
    public const string UpdatedOnAttribute = "updatedOn";
    public const string UpdatedByAttribute = "updatedBy";
    public const string DeletedOnAttribute = "deletedOn";
    public const string DeletedByAttribute = "deletedBy";
    public const string VersionAttribute = "version";
    public const string IsActiveAttribute = "isActive";
    public const string OwnerAttribute = "owner";
    public const string ColumnValueTag = "column";
    public const string ColumnNameAttribute = "name";



    public Guid Id
    {
      get;
      set;
    }

    public Guid? Version
    {
      get;
      set;
    }

    // False for a row deleted into the recycle bin.
    public bool? IsActive
    {
      get;
      set;
    }

    public string Owner
    {
      get;
      set;
    }

    public string CreatedBy
    {
      get;
      set;
    }

    public DateTime? CreatedOn
    {
      get;
      set;
    }

    public string UpdatedBy
    {
      get;
      set;
    }

    public DateTime? UpdatedOn
    {
      get;
      set;
    }

    public string DeletedBy
    {
      get;
      set;
    }

    public DateTime? DeletedOn
    {
      get;
      set;
    }

    /// <summary>
    /// Values are kept as strings keyed by column name with the default ordinal, case-sensitive
    /// comparison; a null value stands for a column whose value is null.
    /// </summary>
    private readonly Dictionary<string, string> _columnValues = new Dictionary<string, string>();

    public IDictionary<string, string> ColumnValues
    {
      get
      {
        return _columnValues;
      }
    }

    /// <summary>
    /// Acts as an upsert: a new name is added and an existing one has its value replaced, so a row
    /// element listing the same column twice keeps the last value.
    /// </summary>
    public void AddColumnValue(string columnName, string columnValue)
    {
      if (columnName == null)
      {
        throw new ArgumentNullException("columnName");
      }

      if (!_columnValues.ContainsKey(columnName))
      {
        _columnValues.Add(columnName, columnValue);
      }
      else
      {
        _columnValues[columnName] = columnValue;
      }
    }

    /// <summary>
    /// Removing a missing name does nothing; a null name throws before the lookup.
    /// </summary>
    public void DeleteColumnValue(string columnName)
    {
      if (columnName == null)
      {
        throw new ArgumentNullException("columnName");
      }

      if (_columnValues.ContainsKey(columnName))
      {
        _columnValues.Remove(columnName);
      }
    }


    public override XmlSchema GetSchema()
    {
      return null;
    }

    public override void ReadXml(XmlReader reader)
    {
      if (reader == null)
      {
        throw new ArgumentNullException("reader");
      }

      reader.MoveToContent();

      // Check the schema version.
      string versionString = ReadStringAttribute(reader, "v");
      if (string.IsNullOrEmpty(versionString) || versionString == CurrentXmlSchemaVersion)
      {
        // Read the attributes from the input.
        Id = ReadGuidAttribute(reader, IdAttribute, true).GetValueOrDefault();
        Owner = ReadStringAttribute(reader, OwnerAttribute);
        Version = ReadGuidAttribute(reader, VersionAttribute);
        IsActive = ReadBoolAttribute(reader, IsActiveAttribute);
        CreatedBy = ReadStringAttribute(reader, CreatedByAttribute);
        CreatedOn = ReadDateTimeAttribute(reader, CreatedOnAttribute);
        UpdatedBy = ReadStringAttribute(reader, UpdatedByAttribute);
        UpdatedOn = ReadDateTimeAttribute(reader, UpdatedOnAttribute);
        DeletedBy = ReadStringAttribute(reader, DeletedByAttribute);
        DeletedOn = ReadDateTimeAttribute(reader, DeletedOnAttribute);

        // Start with a fresh list of the column values contained within this row.
        _columnValues.Clear();

        // Read the element values from the input.
        bool isEmptyElement = reader.IsEmptyElement;
        reader.ReadStartElement();
        if (!isEmptyElement)
        {
          // Only column elements are read; the first other node ends the loop, and ReadEndElement
          // then requires </row>.
          while (reader.LocalName == ColumnValueTag)
          {
            string columnName = ReadStringAttribute(reader, ColumnNameAttribute, true);
            // IsEmptyElement tells the two empty forms apart: <column name="a"/> takes the null
            // branch, while <column name="a"></column> reaches ReadContentAsString, which returns
            // an empty string when it sits on the end tag.
            isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement(); // <column>
            if (!isEmptyElement) // cannot set the value unless there are elements to start with
            {
              // read content. reads <column></column> as the empty string
              string columnValue = reader.ReadContentAsString();
              AddColumnValue(columnName, columnValue);
              reader.ReadEndElement(); // </column>
            }
            else
            {
              // A self-closing column has no content and no end tag, so it maps to null rather
              // than to an empty string.
              AddColumnValue(columnName, null);
            }
          }
          reader.ReadEndElement();
        }
      }
      else
      {
        throw new ArgumentException(string.Format(
          "The specified xml schema version is not supported (node = {0}, version = {1}).",
                reader.Name,
                versionString));
      }
    }

    public override void WriteXml(XmlWriter writer)
    {
      if (writer == null)
      {
        throw new ArgumentNullException("writer");
      }

      writer.WriteStartElement(XmlTag);

      // Write the current version of the schema used to save this row.
      writer.WriteAttributeString("v", CurrentXmlSchemaVersion);

      // Write the attributes.
      writer.WriteAttributeString(IdAttribute, Id.ToString());
      if (!string.IsNullOrEmpty(Owner))
      {
        writer.WriteAttributeString(OwnerAttribute, Owner);
      }
      if (Version != null)
      {
        writer.WriteAttributeString(VersionAttribute, Version.ToString());
      }
      if (IsActive != null)
      {
        writer.WriteAttributeString(IsActiveAttribute, IsActive.Value.ToString(CultureInfo.InvariantCulture));
      }
      if (CreatedOn != null)
      {
        // The round-trip format o keeps fractional seconds and the DateTime's kind (a UTC value
        // ends in Z), so the value can be parsed back without loss.
        writer.WriteAttributeString(CreatedOnAttribute, CreatedOn.Value.ToString("o", CultureInfo.InvariantCulture));
      }
      if (!string.IsNullOrEmpty(CreatedBy))
      {
        writer.WriteAttributeString(CreatedByAttribute, CreatedBy);
      }
      if (UpdatedOn != null)
      {
        writer.WriteAttributeString(UpdatedOnAttribute, UpdatedOn.Value.ToString("o", CultureInfo.InvariantCulture));
      }
      if (!string.IsNullOrEmpty(UpdatedBy))
      {
        writer.WriteAttributeString(UpdatedByAttribute, UpdatedBy);
      }
      if (DeletedOn != null)
      {
        writer.WriteAttributeString(DeletedOnAttribute, DeletedOn.Value.ToString("o", CultureInfo.InvariantCulture));
      }
      if (!string.IsNullOrEmpty(DeletedBy))
      {
        writer.WriteAttributeString(DeletedByAttribute, DeletedBy);
      }

      // Write the elements.
      if (_columnValues.Count > 0)
      {
        foreach (KeyValuePair<string, string> columnPair in _columnValues)
        {
          writer.WriteStartElement(ColumnValueTag);
          writer.WriteAttributeString(ColumnNameAttribute, columnPair.Key);
          // Null values are written as a self-closing column, and strings, including empty ones,
          // are written with a full end tag, so ReadXml can restore the difference.
          // WriteFullEndElement forces the separate end tag even when the string is empty.
          if (columnPair.Value != null)
          {
            writer.WriteString(columnPair.Value);
            writer.WriteFullEndElement();
          }
          else
          {
            writer.WriteEndElement();
          }
        }  
      }

      writer.WriteEndElement();
    }
  }
}
