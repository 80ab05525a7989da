/*
 * Describes one table permission, a principal name with a data action and an access level, and
 * converts it to and from a childless permission element. CreateFrom copies the three values from
 * a TablePermission, taking the principal's name rather than the principal itself.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Security.Principal;

namespace Lormevex.Core.Dto
{
  public class TablePermissionDto : DataTransferObject
  {

    public const string XmlTag = "permission";
    public const string CurrentXmlSchemaVersion = "1";

    public const string PrincipalNameAttribute = "principal";
    public const string DataActionAttribute = "action";
    public const string AccessLevelAttribute = "level";

    public string PrincipalName
    {
      get;
      set;
    }

    public DataAction DataAction
    {
      get;
      set;
    }

    public AccessLevel AccessLevel
    {
      get;
      set;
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
        PrincipalName = ReadStringAttribute(reader, PrincipalNameAttribute, true);
        // The enum helper yields a nullable value. If it has none, GetValueOrDefault gives the
        // enum's zero value, and the cast accepts any number, including one that matches no named
        // member.
        DataAction = (DataAction)ReadEnumAttribute(reader, DataActionAttribute, typeof(DataAction), true).GetValueOrDefault();
        AccessLevel = (AccessLevel)ReadEnumAttribute(reader, AccessLevelAttribute, typeof(AccessLevel), true).GetValueOrDefault();

        // The element carries no children, so a non-empty permission element must close at once or
        // ReadEndElement throws XmlException.
        bool isEmptyElement = reader.IsEmptyElement;
        reader.ReadStartElement(); // <permission>
        if (!isEmptyElement)
        {
          reader.ReadEndElement(); // </permission>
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
      if (!string.IsNullOrEmpty(PrincipalName))
      {
        writer.WriteAttributeString(PrincipalNameAttribute, PrincipalName);
      }
      // Both enums are written as their numeric value in invariant digits, so the XML depends on
      // member numbers rather than names. Renumbering a member changes what existing files mean,
      // while renaming one does not.
      writer.WriteAttributeString(DataActionAttribute, ((int)DataAction).ToString(CultureInfo.InvariantCulture));
      writer.WriteAttributeString(AccessLevelAttribute, ((int)AccessLevel).ToString(CultureInfo.InvariantCulture));

      writer.WriteEndElement();
    }

    public static TablePermissionDto CreateFrom(TablePermission tablePermission)
    {
      if (tablePermission == null)
      {
        throw new ArgumentNullException("tablePermission");
      }

      // Principal must be non-null here, since its Name is read directly.
      TablePermissionDto dto = new TablePermissionDto
                         {
                           PrincipalName = tablePermission.Principal.Name,
                           DataAction = tablePermission.DataAction,
                           AccessLevel = tablePermission.AccessLevel,
                         };
      return dto;
    }
  }
}
