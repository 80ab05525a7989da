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
    ///   Represents the text column data transfer object.
    /// </summary>
    public class TextColumnDto : ColumnDto
    {
        /// <summary>
        /// The xml tag.
        /// </summary>
        public const string XmlTag = "textColumn";

        /// <summary>
        /// The current xml schema version.
        /// </summary>
        public const string CurrentXmlSchemaVersion = "1";

        /// <summary>
        /// Initializes a new instance of the <see cref="TextColumnDto"/> class.
        /// </summary>
        public TextColumnDto()
        {
        }

        /// <summary>
        ///   Gets the column type.
        /// </summary>
        public override ColumnType ColumnType
        {
            // Fixed for this dto. CopyTo refuses any column whose type differs.
            get { return ColumnType.Text; }
        }

        /// <summary>
        /// Gets an System.Xml.Schema.XmlSchema that describes the XML representation
        ///     of the object that is produced by the System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)
        ///     method and consumed by the System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)
        ///     method.
        /// </summary>
        /// <returns>
        /// Always null.
        /// </returns>
        public override XmlSchema GetSchema()
        {
            // No schema; the layout is defined by ReadXml and WriteXml.
            return null;
        }

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">
        /// The <see cref="T:System.Xml.XmlReader"/> stream from which the object is deserialized. 
        /// </param>
        /// <exception cref="System.ArgumentNullException">reader</exception>
        /// <exception cref="System.ArgumentException"></exception>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            reader.MoveToContent();

            // version check
            string versionAttributeValue = ReadStringAttribute(reader, "v", false);
            // Only version 1 or an absent version is accepted. The check runs before any property
            // is assigned.
            if (!string.IsNullOrEmpty(versionAttributeValue) && versionAttributeValue != CurrentXmlSchemaVersion)
            {
                throw new ArgumentException(
                    string.Format(
                        "The specified xml schema version is not supported (node = {0}, version = {1}).",
                        reader.Name,
                        versionAttributeValue));
            }

            // Name is required. The order index and not-null flag are nullable and stay null when
            // absent, which CopyTo treats as "no change".
            this.Name = ReadStringAttribute(reader, NameAttribute, true);
            this.DisplayName = ReadStringAttribute(reader, DisplayNameAttribute, false);
            this.Description = ReadStringAttribute(reader, DescriptionAttribute, false);
            this.OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute, false);
            this.IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute, false);

            // Read before the start tag is consumed, because only a non-empty element has an end
            // tag to read.
            bool isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();

            if (!isEmptyElement)
            {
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

            if (!string.IsNullOrEmpty(this.Name))
            {
                writer.WriteAttributeString(NameAttribute, this.Name);
            }

            if (!string.IsNullOrEmpty(this.DisplayName))
            {
                writer.WriteAttributeString(DisplayNameAttribute, this.DisplayName);
            }

            if (!string.IsNullOrEmpty(this.Description))
            {
                writer.WriteAttributeString(DescriptionAttribute, this.Description);
            }

            if (this.OrderIndex != null)
            {
                // The invariant culture keeps the number free of culture-specific formatting, so
                // it parses the same way on any machine.
                writer.WriteAttributeString(OrderIndexAttribute, this.OrderIndex.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (this.IsNotNull != null)
            {
                writer.WriteAttributeString(IsNotNullAttribute, this.IsNotNull.Value.ToString(CultureInfo.InvariantCulture));
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Copies the dto to the column.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <exception cref="System.ArgumentNullException">column</exception>
        /// <exception cref="System.ArgumentException">The column is not a text column.</exception>
        public override void CopyTo([NotNull] Column column)
        {
            if (column == null) throw new ArgumentNullException("column");

            // Guards against applying a text definition to a column of another type. The check
            // runs before any property changes, so a mismatch leaves the column untouched.
            if (column.ColumnType != ColumnType.Text)
            {
                throw new ArgumentException("The column type should be text.");
            }

            // An empty or null name leaves the column's name as it is, so a dto without a name
            // cannot clear it.
            if (!string.IsNullOrEmpty(this.Name) && this.Name != column.Name)
            {
                column.Name = this.Name;
            }

            // The display name and description are always copied, so null values clear them on the
            // column.
            if (this.DisplayName != column.DisplayName)
            {
                column.DisplayName = this.DisplayName;
            }

            if (this.Description != column.Description)
            {
                column.Description = this.Description;
            }

            // A null order index or not-null flag means "keep the column's current value".
            if (this.OrderIndex != null && this.OrderIndex != column.OrderIndex)
            {
                column.OrderIndex = this.OrderIndex.Value;
            }

            if (this.IsNotNull != null && this.IsNotNull != column.IsNotNull)
            {
                column.IsNotNull = this.IsNotNull.Value;
            }
        }

        /// <summary>
        /// Creates the dto from the text column.
        /// </summary>
        /// <param name="textColumn">The text column.</param>
        /// <returns>A newly created dto object.</returns>
        /// <exception cref="System.ArgumentNullException">textColumn</exception>
        public static TextColumnDto CreateFrom([NotNull] TextColumn textColumn)
        {
            if (textColumn == null) throw new ArgumentNullException("textColumn");

            return new TextColumnDto
                       {
                           Name = textColumn.Name,
                           DisplayName = textColumn.DisplayName,
                           Description = textColumn.Description,
                           OrderIndex = textColumn.OrderIndex,
                           IsNotNull = textColumn.IsNotNull
                       };
        }
    }
}
