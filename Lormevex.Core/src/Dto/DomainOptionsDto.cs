/*
 * Carries the domain's options, which hold only the recycle-bin flag, between a Domain and a
 * single childless domainOptions XML element.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;

namespace Lormevex.Core.Dto
{
  public class DomainOptionsDto : DataTransferObject
  {

    public const string XmlTag = "domainOptions";
    public const string CurrentXmlSchemaVersion = "1";

    public const string HasRecycleBinAttribute = "hasRecycleBin";

    /// <summary>
    /// Null means the attribute was absent or the value was never set; such a value is not written
    /// and is ignored by CopyTo.
    /// </summary>
    public bool? HasRecycleBin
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
        // Read the properties from the input.
        HasRecycleBin = ReadBoolAttribute(reader, HasRecycleBinAttribute);

        // The element has no children: after capturing IsEmptyElement, a non-empty element must
        // close right away, and any child element makes ReadEndElement throw XmlException.
        bool isEmptyElement = reader.IsEmptyElement;
        reader.ReadStartElement(); // <domainOptions>
        if (!isEmptyElement)
        {
          reader.ReadEndElement(); // </domainOptions>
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
      if (HasRecycleBin != null)
      {
        // Boolean formatted with the invariant culture writes True or False.
        writer.WriteAttributeString(HasRecycleBinAttribute, HasRecycleBin.Value.ToString(CultureInfo.InvariantCulture));
      }

      writer.WriteEndElement();
    }

    public void CopyTo(Domain domain)
    {
      if (domain == null)
      {
        throw new ArgumentNullException("domain");
      }

      // Assigns only when the DTO carries a value and it differs from the domain's, so an absent
      // attribute leaves the domain's setting unchanged and an equal value causes no setter call.
      if (HasRecycleBin != null && HasRecycleBin.Value != domain.HasRecycleBin)
      {
        domain.HasRecycleBin = HasRecycleBin.Value;
      }
    }

    public static DomainOptionsDto CreateFrom(Domain domain)
    {
      if (domain == null)
      {
        throw new ArgumentNullException("domain");
      }

      DomainOptionsDto dto = new DomainOptionsDto
      {
        HasRecycleBin = domain.HasRecycleBin,
      };
      return dto;
    }
  }
}
