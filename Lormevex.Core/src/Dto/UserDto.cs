namespace Lormevex.Core.Dto
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Xml;
    using System.Xml.Schema;

    using JetBrains.Annotations;
    using Lormevex.Core;

    /// <summary>
    ///   Represents the user data transfer object.
    /// </summary>
    public class UserDto : DataTransferObject
    {
        /// <summary>
        /// The xml tag.
        /// </summary>
        public const string XmlTag = "user";

        /// <summary>
        /// The current xml schema version.
        /// </summary>
        public const string CurrentXmlSchemaVersion = "1";

        /// <summary>
        /// The name attribute.
        /// </summary>
        public const string NameAttribute = "name";
        
        /// <summary>
        /// The display name attribute.
        /// </summary>
        public const string DisplayNameAttribute = "displayName";

        /// <summary>
        /// The can change schema attribute.
        /// </summary>
        public const string CanChangeSchemaAttribute = "changeSchema";

        /// <summary>
        /// The can change security attribute.
        /// </summary>
        public const string CanChangeSecurityAttribute = "changeSecurity";

        /// <summary>
        /// The can logon attribute.
        /// </summary>
        public const string CanLogonAttribute = "logon";

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDto"/> class. 
        /// </summary>
        public UserDto()
        {
        }

        /// <summary>
        ///   Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        ///   Gets or sets the display name.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether the user can be logged on.
        /// </summary>
        public bool? CanLogon { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether the user can change schema.
        /// </summary>
        public bool? CanChangeSchema { get; set; }

        /// <summary>
        ///   Gets or sets a value indicating whether the user can change permissions.
        /// </summary>
        public bool? CanChangeSecurity { get; set; }

        /// <summary>
        /// Gets an System.Xml.Schema.XmlSchema that describes the XML representation
        ///     of the object that is produced by the System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)
        ///     method and consumed by the System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)
        ///     method.
        /// </summary>
        /// <returns>
        /// An System.Xml.Schema.XmlSchema that describes the XML representation
        ///     of the object that is produced by the System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)
        ///     method and consumed by the System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)
        ///     method.
        /// </returns>
        public override XmlSchema GetSchema()
        {
            // No schema is supplied; the XML layout is defined only by ReadXml and WriteXml below.
            return null;
        }

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">
        /// The <see cref="T:System.Xml.XmlReader"/> stream from which the object is deserialized. 
        /// </param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            // Skips whitespace and declarations so that the attribute reads below see the user
            // element itself.
            reader.MoveToContent();

            // version check
            string versionAttributeValue = ReadStringAttribute(reader, "v", false);
            // A missing or empty version is read as version 1. Any other value stops the read
            // before a single property is assigned.
            if (!string.IsNullOrEmpty(versionAttributeValue) && versionAttributeValue != CurrentXmlSchemaVersion)
            {
                throw new ArgumentException(
                    string.Format(
                        "The specified xml schema version is not supported (node = {0}, version = {1}).",
                        reader.Name,
                        versionAttributeValue));
            }

            // The name is the only required attribute. The optional ones come back as null when
            // absent, which CopyTo reads as "leave unchanged".
            this.Name = ReadStringAttribute(reader, NameAttribute, true);
            this.DisplayName = ReadStringAttribute(reader, DisplayNameAttribute, false);
            this.CanLogon = ReadBoolAttribute(reader, CanLogonAttribute, false);
            this.CanChangeSchema = ReadBoolAttribute(reader, CanChangeSchemaAttribute, false);
            this.CanChangeSecurity = ReadBoolAttribute(reader, CanChangeSecurityAttribute, false);

            // Must be read before ReadStartElement. Once the reader has advanced it no longer
            // describes this element.
            bool isEmptyElement = reader.IsEmptyElement;
            // Consumes the start tag. An empty element needs nothing more, since it has no end
            // tag.
            reader.ReadStartElement();

            if (!isEmptyElement)
            {
                // Only an element written as a start and end pair has an end tag to consume. Any
                // child content between them is not expected.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Converts a System.Xml.Serialization.IXmlSerializable object to its
        ///     XML representation.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");

            writer.WriteStartElement(XmlTag);

            // version attribute
            writer.WriteAttributeString("v", CurrentXmlSchemaVersion);

            // Null and empty strings are both left out, so they read back as null. An empty name
            // written this way then fails the required-name check on read.
            if (!string.IsNullOrEmpty(this.Name))
            {
                writer.WriteAttributeString(NameAttribute, this.Name);
            }

            if (!string.IsNullOrEmpty(this.DisplayName))
            {
                writer.WriteAttributeString(DisplayNameAttribute, this.DisplayName);
            }

            if (this.CanLogon != null)
            {
                // Booleans are written as "True" or "False". Null flags are left out so that a
                // partial dto keeps the target's values when copied.
                writer.WriteAttributeString(CanLogonAttribute, this.CanLogon.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (this.CanChangeSchema != null)
            {
                writer.WriteAttributeString(CanChangeSchemaAttribute, this.CanChangeSchema.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (this.CanChangeSecurity != null)
            {
                writer.WriteAttributeString(CanChangeSecurityAttribute, this.CanChangeSecurity.Value.ToString(CultureInfo.InvariantCulture));
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Copies the dto to the user.
        /// </summary>
        /// <param name="user">The user.</param>
        public void CopyTo([NotNull] User user)
        {
            if (user == null) throw new ArgumentNullException(XmlTag);

            // The display name is always copied, so a null here clears the user's display name.
            // The flags below are copied only when set.
            if (this.DisplayName != user.DisplayName)
            {
                user.DisplayName = this.DisplayName;
            }

            // A null flag means "no change". The equality check avoids a setter call when the
            // value already matches.
            if (this.CanLogon != null && this.CanLogon != user.CanLogon)
            {
                user.CanLogon = this.CanLogon.Value;
            }

            if (this.CanChangeSchema != null && this.CanChangeSchema != user.CanChangeSchema)
            {
                user.CanChangeSchema = this.CanChangeSchema.Value;
            }

            if (this.CanChangeSecurity != null && this.CanChangeSecurity != user.CanChangeSecurity)
            {
                user.CanChangeSecurity = this.CanChangeSecurity.Value;
            }
        }

        /// <summary>
        /// Creates the dto from sustem user object.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <returns>A newly created dto object.</returns>
        /// <exception cref="System.ArgumentNullException">user</exception>
        public static UserDto CreateFrom([NotNull] User user)
        {
            if (user == null) throw new ArgumentNullException(XmlTag);

            // The name is copied here but CopyTo never writes it back, so the name identifies the
            // user rather than being an editable value.
            var result = new UserDto
                            {
                                Name = user.Name,
                                DisplayName = user.DisplayName,
                                CanLogon = user.CanLogon,
                                CanChangeSchema = user.CanChangeSchema,
                                CanChangeSecurity = user.CanChangeSecurity
                            };

            return result;
        }
    }
}
