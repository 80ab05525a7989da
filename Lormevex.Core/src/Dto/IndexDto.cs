/*
 * Describes an index as a uniqueness flag plus an ordered list of column names, and reads and
 * writes it as an index element with a nested columns list. CreateFrom builds the DTO from an
 * Index by taking each column's name, and ReadXml replaces the flag and the names with what the
 * XML holds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;

namespace Lormevex.Core.Dto
{
  public class IndexDto : DataTransferObject
  {

    public const string XmlTag = "index";
    public const string CurrentXmlSchemaVersion = "1";

    public const string IsUniqueAttribute = "unique";
    public const string ColumnListTag = "columns";
    public const string ColumnTag = "column";
    public const string ColumnNameAttribute = "name";

    private readonly List<string> _columnNameList = new List<string>();

    public bool? IsUnique
    {
      get;
      set;
    }

    /// <summary>
    /// Returns the live list; AddColumn and DeleteColumn keep names unique, but direct additions
    /// through this collection bypass that check.
    /// </summary>
    public ICollection<string> ColumnNames
    {
      get
      {
        return _columnNameList;
      }
    }

    /// <summary>
    /// String comparison here is case-sensitive, so Name and name are kept as two columns; a
    /// repeated name is dropped and its first position is kept.
    /// </summary>
    public void AddColumn(string columnName)
    {
      if (!_columnNameList.Contains(columnName))
      {
        _columnNameList.Add(columnName);
      }
    }

    public void DeleteColumn(string columnName)
    {
      if (_columnNameList.Contains(columnName))
      {
        _columnNameList.Remove(columnName);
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
        // Read the properties from the input.
        IsUnique = ReadBoolAttribute(reader, IsUniqueAttribute);

        // Start with a fresh list of the column names contained within this index.
        _columnNameList.Clear();

        bool isEmptyElement = reader.IsEmptyElement;
        reader.ReadStartElement(); // <index>
        if (!isEmptyElement)
        {
          // Only one columns element is read; anything else at this point must be the </index> end
          // tag, or ReadEndElement throws XmlException.
          if (reader.LocalName == ColumnListTag)
          {
            isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement(); // <columns>
            if (!isEmptyElement) // cannot add a column unless there are child elements to start with
            {
              while (reader.LocalName == ColumnTag)
              {
                // The name attribute is read before ReadStartElement, which moves past the column
                // start tag. Each column must be empty or contain no elements, since its end tag
                // is expected right after it.
                AddColumn(ReadStringAttribute(reader, ColumnNameAttribute, true));
                isEmptyElement = reader.IsEmptyElement;
                reader.ReadStartElement(); // <column>
                if (!isEmptyElement)
                {
                  reader.ReadEndElement(); // </column>
                }
              }
              reader.ReadEndElement(); // </columns>
            }
          }
          reader.ReadEndElement(); // </index>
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

      // Write the schema version.
      writer.WriteAttributeString("v", CurrentXmlSchemaVersion);

      // Write the attributes.
      if (IsUnique != null)
      {
        writer.WriteAttributeString(IsUniqueAttribute, IsUnique.Value.ToString(CultureInfo.InvariantCulture));
      }

      // Write the elements.
      if (_columnNameList.Count > 0)
      {
        // Reached only when there is at least one name; an index with no names writes no columns
        // element, which reads back as an empty list.
        writer.WriteStartElement(ColumnListTag);
        foreach (string columnName in _columnNameList)
        {
          writer.WriteStartElement(ColumnTag);
          writer.WriteAttributeString(ColumnNameAttribute, columnName);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }

      writer.WriteEndElement();
    }

    public static IndexDto CreateFrom(Index index)
    {
      if (index == null)
      {
        throw new ArgumentNullException(XmlTag);
      }

      IndexDto dto = new IndexDto();
      dto.IsUnique = index.IsUnique;
      // Names are added in the index's column order; two columns with the same name leave one
      // entry.
      foreach (Column column in index.Columns)
      {
        dto.AddColumn(column.Name);
      }

      return dto;
    }
  }
}
