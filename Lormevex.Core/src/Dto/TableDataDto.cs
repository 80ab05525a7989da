using System;
using System.Xml;
using System.Xml.Schema;

namespace Lormevex.Core.Dto
{
  /// <summary>
  /// contains the data within a table
  ///  
  /// this class
  /// supports the xml serialization interface
  /// </summary>
  public class TableDataDto : DataTransferObject
  {

    public const string XmlTag = "tableData";
    public const string CurrentXmlSchemaVersion = "1";

    public const string TableNameAttribute = "tableName";
    public const string RowListTag = "rows";

    // Current state
    private readonly TableRowDataDto _currentRowDto = new TableRowDataDto(); // defined here so we do not create a new one for every row!

    public string TableName
    {
      get;
      set;
    }

    // during write operations a client provided callback writes the rows
    public Action<XmlWriter> WriteHandler
    {
      get;
      set;
    }

    // ReadHandler is called after each row has been read.
    //    As soon as ReadHandler returns, the row object is reused to process the next one !
    //    ReadHandler has to copy whatever data is required later.

    // during read operations a client provided callback handles the details
    public Action<string, TableRowDataDto> ReadHandler // string is the table name
    {
      get;
      set;
    }

    public static TableDataDto CreateFrom(Table table)
    {
      if (table == null)
      {
        throw new ArgumentNullException("table");
      }

      TableDataDto dto = new TableDataDto
                   {
                     TableName = table.Name
                   };
      return dto;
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

        // The third argument marks tableName as required on read, even though WriteXml leaves it
        // out when TableName is empty.
        TableName = ReadStringAttribute(reader, TableNameAttribute, true);

        bool isEmptyElement = reader.IsEmptyElement;
        reader.ReadStartElement(); // <tableData>

        if (!isEmptyElement)
        {

          // The <rows> element is optional. Its absence means no rows, which is what WriteXml
          // produces when WriteHandler is null.
          if (reader.LocalName == RowListTag)
          {
            isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement(); // <rows>

            if (!isEmptyElement)
            {
              
              // The handler runs once per row, in document order. If ReadHandler is null, rows are
              // still parsed and then discarded, which keeps the reader aligned with the document.
              while (reader.LocalName == TableRowDataDto.XmlTag)
              {
                // read the row into _currentRowDto
                _currentRowDto.ReadXml(reader);

                // check handler!
                if (ReadHandler != null)
                {
                  ReadHandler(TableName, _currentRowDto);
                }
              }
              reader.ReadEndElement(); // </rows>
            }
          }

          reader.ReadEndElement(); // </tableData>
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
      writer.WriteAttributeString("v", CurrentXmlSchemaVersion);
      if (!string.IsNullOrEmpty(TableName))
      {
        writer.WriteAttributeString(TableNameAttribute, TableName);
      }

      // <rows>
      // writing one row at a time reduces the required memory during transport

      // check handler!
      if (WriteHandler != null)
      {
        // The handler must write only <row> elements, for example by calling
        // TableRowDataDto.WriteXml, and must leave them balanced. ReadXml stops at the first child
        // that is not a row.
        writer.WriteStartElement(RowListTag);
        WriteHandler(writer);
        writer.WriteEndElement();
      }
      writer.WriteEndElement();
    }
  }
}
