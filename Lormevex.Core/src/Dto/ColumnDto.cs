/*
 * Defines the transfer objects for table column definitions: an abstract base with the settings
 * every column kind shares, and four concrete kinds (string, small integer, integer, guid) that
 * add their own default and limit settings. Each concrete class reads and writes itself as one
 * attribute-only XML element carrying a schema version "v", builds itself from a live column
 * through CreateFrom, and pushes its settings back onto a live column through CopyTo. The static
 * IsColumnTag and CreateNew map an element name to a concrete DTO, so a reader can pick the right
 * type and then call its ReadXml. Nullable properties let a DTO say "not given" apart from any
 * actual value, and WriteXml and CopyTo both act on that difference.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;

namespace Lormevex.Core.Dto
{
    /// <summary>
    /// Base for every column DTO; CopyTo and the element tags handled by the two static helpers tie
    /// it to the concrete column classes.
    /// </summary>
    public abstract class ColumnDto : DataTransferObject
    {
        /// <summary>
        /// These attribute names are shared by WriteXml and ReadXml in every subclass, so changing
        /// one breaks reading XML written earlier with the old name.
        /// </summary>
        public const string NameAttribute = "name";
        public const string DisplayNameAttribute = "displayName";
        public const string DescriptionAttribute = "description";
        public const string OrderIndexAttribute = "order";
        public const string IsNotNullAttribute = "notNull";

        /// <summary>
        /// Each subclass returns a fixed value, the same one its CopyTo demands of the target
        /// column.
        /// </summary>
        public abstract ColumnType ColumnType { get; }

        /// <summary>
        /// Name, DisplayName and Description are omitted from the XML when null or empty, so an
        /// empty string does not survive a write and read.
        /// </summary>
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable so that a DTO can leave these two unset; CopyTo then keeps the column's
        /// existing order and not-null setting instead of overwriting them.
        /// </summary>
        public int? OrderIndex { get; set; }
        public bool? IsNotNull { get; set; }

        /// <summary>
        /// Applies this DTO's settings to an existing column of the matching kind; each override
        /// throws if the column kind differs.
        /// </summary>
        public abstract void CopyTo(Column column);

        /// <summary>
        /// Must list exactly the same tags as CreateNew, since a caller can use this check to avoid
        /// the ArgumentException CreateNew throws for an unknown tag; for example "stringColumn"
        /// returns true and "column" returns false.
        /// </summary>
        public static Boolean IsColumnTag(String xmlTag)
        {
            // A null tag is rejected with an exception rather than reported as false.
            if (xmlTag == null) { throw new ArgumentNullException("xmlTag"); }
            switch (xmlTag)
            {
                case "enumColumn":
                case "refColumn":
                case "bigIntColumn":
                case "binaryColumn":
                case "boolColumn":
                case "dateTimeColumn":
                case "decimalColumn":
                // Four cases use the XmlTag constants of the classes below, so renaming one of
                // those constants changes the tag accepted here and in CreateNew together.
                case GuidColumnDto.XmlTag:
                case IntColumnDto.XmlTag:
                case SmallIntColumnDto.XmlTag:
                case StringColumnDto.XmlTag:
                case "textColumn":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns an empty DTO of the kind named by the tag; its properties are only filled once
        /// ReadXml is called on it with the reader positioned at that element.
        /// </summary>
        public static ColumnDto CreateNew(String xmlTag)
        {
            if (xmlTag == null) { throw new ArgumentNullException("xmlTag"); }
            switch (xmlTag)
            {
                case "enumColumn":
                    return new EnumColumnDto();
                case "refColumn":
                    return new RefColumnDto();
                case "bigIntColumn":
                    return new BigIntColumnDto();
                case "binaryColumn":
                    return new BinaryColumnDto();
                case "boolColumn":
                    return new BoolColumnDto();
                case "dateTimeColumn":
                    return new DateTimeColumnDto();
                case "decimalColumn":
                    return new DecimalColumnDto();
                case GuidColumnDto.XmlTag:
                    return new GuidColumnDto();
                case IntColumnDto.XmlTag:
                    return new IntColumnDto();
                case SmallIntColumnDto.XmlTag:
                    return new SmallIntColumnDto();
                case StringColumnDto.XmlTag:
                    return new StringColumnDto();
                case "textColumn":
                    return new TextColumnDto();
                default:
                    // Unknown tags fail here, so callers that may meet other elements should test
                    // with IsColumnTag first.
                    throw new ArgumentException("The specified xml tag does not correspond to any column type.");
            }
        }
    }

    /// <summary>
    /// String column settings: an optional default text and an optional maximum length on top of
    /// the shared ones.
    /// </summary>
    public class StringColumnDto : ColumnDto
    {
        public const string XmlTag = "stringColumn";
        /// <summary>
        /// Written as attribute "v" by WriteXml; ReadXml accepts this value or a missing or empty
        /// one and rejects anything else.
        /// </summary>
        public const string CurrentXmlSchemaVersion = "1";
        public const string DefaultValueAttribute = "defaultValue";
        public const string MaxLengthAttribute = "maxLength";

        public override ColumnType ColumnType
        {
            get { return ColumnType.String; }
        }

        /// <summary>
        /// Written whenever it is not null, even when empty, so an empty default is kept apart from
        /// no default.
        /// </summary>
        public string DefaultValue { get; set; }
        /// <summary>
        /// Null means no limit is given; CopyTo copies that null onto the column as well.
        /// </summary>
        public int? MaxLength { get; set; }

        /// <summary>
        /// This method is reserved and should not be used. When implementing the IXmlSerializable interface, you should return null 
        /// from this method, and instead, if specifying a custom schema is required, apply the <see cref="XmlSchemaProviderAttribute"/> 
        /// to the class, and specify the name of a method to serve as the schema provider.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Xml.Schema.XmlSchema"/> that describes the XML representation of the object that is produced by the 
        /// <see cref="WriteXml"/> method and consumed by the <see cref="ReadXml"/> method.
        /// </returns>
        public override XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the XML representation of the object.
        /// </summary>
        /// <param name="reader">
        /// An <see cref="T:System.Xml.XmlReader"/> stream from which the object is deserialized.
        /// </param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            // Skips whitespace, comments and similar nodes so the attribute reads below see the
            // column element itself.
            reader.MoveToContent();
            var version = ReadStringAttribute(reader, "v", false);
            // A missing or empty version is taken as the current one, so XML without a "v"
            // attribute still loads under today's layout.
            if (string.IsNullOrEmpty(version) || (version == CurrentXmlSchemaVersion))
            {
                // All attributes must be read while the reader still sits on the start tag;
                // ReadStartElement moves past it and they are no longer reachable.
                this.Name = ReadStringAttribute(reader, NameAttribute, true);
                this.DisplayName = ReadStringAttribute(reader, DisplayNameAttribute);
                this.Description = ReadStringAttribute(reader, DescriptionAttribute);
                this.OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute);
                this.IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute);
                this.DefaultValue = ReadStringAttribute(reader, DefaultValueAttribute);
                this.MaxLength = ReadIntAttribute(reader, MaxLengthAttribute);
                // Must be captured before ReadStartElement, because afterwards IsEmptyElement
                // describes the next node instead of this one.
                var isEmptyElement = reader.IsEmptyElement;
                // Called without a name, so it accepts whatever element the reader is on; the tag
                // itself is not checked here.
                reader.ReadStartElement();
                // A self-closing element like <stringColumn ... /> is fully consumed by
                // ReadStartElement, while <stringColumn ...></stringColumn> still has an end tag
                // to consume; any child element in between makes ReadEndElement throw.
                if (!isEmptyElement)
                {
                    reader.ReadEndElement();
                }
            }
            else
            {
                // The message carries the element name and the rejected version, for example
                // version "2" on a stringColumn element.
                throw new ArgumentException(string.Format("The specified xml schema version is not supported (node = {0}, version = {1}).", reader.Name, version));
            }
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">
        /// The <see cref="T:System.Xml.XmlWriter"/> stream to which the object is serialized.
        /// </param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null) { throw new ArgumentNullException("writer"); }
            // Writes its own element with the class tag, so the output is a complete element that
            // ReadXml and CreateNew can recognise.
            writer.WriteStartElement(XmlTag);
            // Always written, so output of this class never relies on the missing-version fallback
            // in ReadXml.
            writer.WriteAttributeString("v", CurrentXmlSchemaVersion);
            if (!string.IsNullOrEmpty(Name))
            {
                writer.WriteAttributeString(NameAttribute, Name);
            }
            if (!string.IsNullOrEmpty(DisplayName))
            {
                writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
            }
            if (!string.IsNullOrEmpty(Description))
            {
                writer.WriteAttributeString(DescriptionAttribute, Description);
            }
            if (OrderIndex.HasValue)
            {
                // Invariant culture keeps numbers such as -5 free of culture-specific signs or
                // separators, so they parse the same on any machine.
                writer.WriteAttributeString(OrderIndexAttribute, OrderIndex.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (IsNotNull.HasValue)
            {
                // Boolean formatting gives "True" or "False" whatever culture is passed.
                writer.WriteAttributeString(IsNotNullAttribute, IsNotNull.Value.ToString(CultureInfo.InvariantCulture));
            }
            // Unlike Name and the other shared strings, this check is for null only, which is what
            // keeps an empty default in the output.
            if (DefaultValue != null)
            {
                writer.WriteAttributeString(DefaultValueAttribute, DefaultValue);
            }
            if (MaxLength.HasValue)
            {
                writer.WriteAttributeString(MaxLengthAttribute, MaxLength.Value.ToString(CultureInfo.InvariantCulture));
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Only settings that differ are assigned, so a setter is never called with the value the
        /// column already holds.
        /// </summary>
        public override void CopyTo(Column column)
        {
            if (column == null) { throw new ArgumentNullException("column"); }
            // Checked before the cast so a wrong column kind gives an ArgumentException with a
            // message; the cast relies on a column reporting ColumnType.String being a
            // StringColumn.
            if (column.ColumnType != Core.ColumnType.String) { throw new ArgumentException("The column type should be string."); }
            var stringColumn = (StringColumn) column;
            // A DTO without a name leaves the column's name alone, so an empty Name can never wipe
            // a column's name.
            if (!string.IsNullOrEmpty(this.Name) && (this.Name != column.Name))
            {
                column.Name = this.Name;
            }
            // Unlike Name, display name and description are copied even when null, so a DTO
            // without them clears them on the column.
            if (this.DisplayName != column.DisplayName)
            {
                column.DisplayName = this.DisplayName;
            }
            if (this.Description != column.Description)
            {
                column.Description = this.Description;
            }
            // Lifted comparison: with OrderIndex null the HasValue test stops first and the column
            // keeps its order; with DTO value 3 and column value 5 the column becomes 3.
            if (this.OrderIndex.HasValue && (this.OrderIndex != column.OrderIndex))
            {
                column.OrderIndex = this.OrderIndex.Value;
            }
            if (this.IsNotNull.HasValue && (this.IsNotNull != column.IsNotNull))
            {
                column.IsNotNull = this.IsNotNull.Value;
            }
            // Null is copied too: a DTO with no default and a column whose default is "abc" leaves
            // the column with a null default.
            if (this.DefaultValue != stringColumn.DefaultValue)
            {
                stringColumn.DefaultValue = this.DefaultValue;
            }
            // Same rule as the default: DTO null against column 50 sets the column's MaxLength to
            // null.
            if (this.MaxLength != stringColumn.MaxLength)
            {
                stringColumn.MaxLength = this.MaxLength;
            }
        }

        /// <summary>
        /// Copies every setting one to one, so calling CopyTo with the result on the same column
        /// finds nothing different and assigns nothing.
        /// </summary>
        public static StringColumnDto CreateFrom(StringColumn stringColumn)
        {
            if (stringColumn == null) { throw new ArgumentNullException(XmlTag); }
            return new StringColumnDto
                {
                    Name = stringColumn.Name,
                    DisplayName = stringColumn.DisplayName,
                    Description = stringColumn.Description,
                    OrderIndex = stringColumn.OrderIndex,
                    IsNotNull = stringColumn.IsNotNull,
                    DefaultValue = stringColumn.DefaultValue,
                    MaxLength = stringColumn.MaxLength
                };
        }
    }

    /// <summary>
    /// Small integer column settings: optional default, maximum and minimum, each held as a
    /// nullable Int16.
    /// </summary>
    public class SmallIntColumnDto : ColumnDto
    {
        public const string XmlTag = "smallIntColumn";
        public const string CurrentXmlSchemaVersion = "1";
        public const string DefaultValueAttribute = "defaultValue";
        /// <summary>
        /// The attribute names "maxValue" and "minValue" differ from the property names Maximum and
        /// Minimum; the XML uses the attribute names.
        /// </summary>
        public const string MaximumAttribute = "maxValue";
        public const string MinimumAttribute = "minValue";

        public override ColumnType ColumnType
        {
            get { return ColumnType.SmallInteger; }
        }

        /// <summary>
        /// Int16 holds -32768 to 32767; values written by WriteXml always fit that range because
        /// they come from these properties.
        /// </summary>
        public Int16? DefaultValue { get; set; }
        public Int16? Maximum { get; set; }
        public Int16? Minimum { get; set; }

        /// <summary>
        /// This method is reserved and should not be used. When implementing the IXmlSerializable interface, you should return null 
        /// from this method, and instead, if specifying a custom schema is required, apply the <see cref="XmlSchemaProviderAttribute"/> 
        /// to the class, and specify the name of a method to serve as the schema provider.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Xml.Schema.XmlSchema"/> that describes the XML representation of the object that is produced by the 
        /// <see cref="WriteXml"/> method and consumed by the <see cref="ReadXml"/> method.
        /// </returns>
        public override XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the XML representation of the object.
        /// </summary>
        /// <param name="reader">
        /// An <see cref="T:System.Xml.XmlReader"/> stream from which the object is deserialized.
        /// </param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            reader.MoveToContent();
            var version = ReadStringAttribute(reader, "v", false);
            if (string.IsNullOrEmpty(version) || (version == CurrentXmlSchemaVersion))
            {
                this.Name = ReadStringAttribute(reader, NameAttribute, true);
                this.DisplayName = ReadStringAttribute(reader, DisplayNameAttribute);
                this.Description = ReadStringAttribute(reader, DescriptionAttribute);
                this.OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute);
                this.IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute);
                // The three limits are read with the small integer helper, matching the Int16
                // properties they fill.
                this.DefaultValue = ReadSmallIntAttribute(reader, DefaultValueAttribute);
                this.Maximum = ReadSmallIntAttribute(reader, MaximumAttribute);
                this.Minimum = ReadSmallIntAttribute(reader, MinimumAttribute);
                // Same empty-element handling as the string column: captured before
                // ReadStartElement, then an end tag is consumed only for a non-empty element.
                var isEmptyElement = reader.IsEmptyElement;
                reader.ReadStartElement();
                if (!isEmptyElement)
                {
                    reader.ReadEndElement();
                }
            }
            else
            {
                throw new ArgumentException(string.Format("The specified xml schema version is not supported (node = {0}, version = {1}).", reader.Name, version));
            }
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">
        /// The <see cref="T:System.Xml.XmlWriter"/> stream to which the object is serialized.
        /// </param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null) { throw new ArgumentNullException("writer"); }
            writer.WriteStartElement(XmlTag);
            writer.WriteAttributeString("v", CurrentXmlSchemaVersion);
            if (!string.IsNullOrEmpty(Name))
            {
                writer.WriteAttributeString(NameAttribute, Name);
            }
            if (!string.IsNullOrEmpty(DisplayName))
            {
                writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
            }
            if (!string.IsNullOrEmpty(Description))
            {
                writer.WriteAttributeString(DescriptionAttribute, Description);
            }
            if (OrderIndex.HasValue)
            {
                writer.WriteAttributeString(OrderIndexAttribute, OrderIndex.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (IsNotNull.HasValue)
            {
                writer.WriteAttributeString(IsNotNullAttribute, IsNotNull.Value.ToString(CultureInfo.InvariantCulture));
            }
            // Each limit is written only when set, so an absent attribute and a null property
            // stand for the same thing.
            if (DefaultValue.HasValue)
            {
                writer.WriteAttributeString(DefaultValueAttribute, DefaultValue.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (Maximum.HasValue)
            {
                writer.WriteAttributeString(MaximumAttribute, Maximum.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (Minimum.HasValue)
            {
                writer.WriteAttributeString(MinimumAttribute, Minimum.Value.ToString(CultureInfo.InvariantCulture));
            }
            writer.WriteEndElement();
        }

        public override void CopyTo(Column column)
        {
            if (column == null) { throw new ArgumentNullException("column"); }
            // The cast below relies on this check; any other column kind is rejected before any
            // setting is touched.
            if (column.ColumnType != Core.ColumnType.SmallInteger) { throw new ArgumentException("The column type should be small integer."); }
            var smallIntColumn = (SmallIntColumn) column;
            if (!string.IsNullOrEmpty(this.Name) && (this.Name != column.Name))
            {
                column.Name = this.Name;
            }
            if (this.DisplayName != column.DisplayName)
            {
                column.DisplayName = this.DisplayName;
            }
            if (this.Description != column.Description)
            {
                column.Description = this.Description;
            }
            if (this.OrderIndex.HasValue && (this.OrderIndex != column.OrderIndex))
            {
                column.OrderIndex = this.OrderIndex.Value;
            }
            if (this.IsNotNull.HasValue && (this.IsNotNull != column.IsNotNull))
            {
                column.IsNotNull = this.IsNotNull.Value;
            }
            // Default, maximum and minimum are each copied on their own, including null, so a DTO
            // with only Maximum 100 clears the column's default and minimum.
            if (this.DefaultValue != smallIntColumn.DefaultValue)
            {
                smallIntColumn.DefaultValue = this.DefaultValue;
            }
            if (this.Maximum != smallIntColumn.Maximum)
            {
                smallIntColumn.Maximum = this.Maximum;
            }
            if (this.Minimum != smallIntColumn.Minimum)
            {
                smallIntColumn.Minimum = this.Minimum;
            }
        }

        /// <summary>
        /// Builds a DTO holding all of the column's settings, which WriteXml can then turn into
        /// XML.
        /// </summary>
        public static SmallIntColumnDto CreateFrom(SmallIntColumn smallIntColumn)
        {
            if (smallIntColumn == null) { throw new ArgumentNullException(XmlTag); }
            return new SmallIntColumnDto
                {
                    Name = smallIntColumn.Name,
                    DisplayName = smallIntColumn.DisplayName,
                    Description = smallIntColumn.Description,
                    OrderIndex = smallIntColumn.OrderIndex,
                    IsNotNull = smallIntColumn.IsNotNull,
                    DefaultValue = smallIntColumn.DefaultValue,
                    Maximum = smallIntColumn.Maximum,
                    Minimum = smallIntColumn.Minimum
                };
        }
    }

    /// <summary>
    /// Integer column settings, laid out like the small integer DTO but with nullable Int32 values
    /// and its own tag.
    /// </summary>
    public class IntColumnDto : ColumnDto
    {
        public const string XmlTag = "intColumn";
        public const string CurrentXmlSchemaVersion = "1";
        public const string DefaultValueAttribute = "defaultValue";
        public const string MaximumAttribute = "maxValue";
        public const string MinimumAttribute = "minValue";

        public override ColumnType ColumnType
        {
            get { return ColumnType.Integer; }
        }

        /// <summary>
        /// Int32 values here take the full -2147483648 to 2147483647 range, and are read with the
        /// same helper as OrderIndex.
        /// </summary>
        public int? DefaultValue { get; set; }
        public int? Maximum { get; set; }
        public int? Minimum { get; set; }

        /// <summary>
        /// This method is reserved and should not be used. When implementing the IXmlSerializable interface, you should return null 
        /// from this method, and instead, if specifying a custom schema is required, apply the <see cref="XmlSchemaProviderAttribute"/> 
        /// to the class, and specify the name of a method to serve as the schema provider.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Xml.Schema.XmlSchema"/> that describes the XML representation of the object that is produced by the 
        /// <see cref="WriteXml"/> method and consumed by the <see cref="ReadXml"/> method.
        /// </returns>
        public override XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the XML representation of the object.
        /// </summary>
        /// <param name="reader">
        /// An <see cref="T:System.Xml.XmlReader"/> stream from which the object is deserialized.
        /// </param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            reader.MoveToContent();
            var version = ReadStringAttribute(reader, "v", false);
            if (string.IsNullOrEmpty(version) || (version == CurrentXmlSchemaVersion))
            {
                this.Name = ReadStringAttribute(reader, NameAttribute, true);
                this.DisplayName = ReadStringAttribute(reader, DisplayNameAttribute);
                this.Description = ReadStringAttribute(reader, DescriptionAttribute);
                this.OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute);
                this.IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute);
                // The integer helper serves both the shared OrderIndex and these three
                // column-specific values.
                this.DefaultValue = ReadIntAttribute(reader, DefaultValueAttribute);
                this.Maximum = ReadIntAttribute(reader, MaximumAttribute);
                this.Minimum = ReadIntAttribute(reader, MinimumAttribute);
                var isEmptyElement = reader.IsEmptyElement;
                reader.ReadStartElement();
                if (!isEmptyElement)
                {
                    reader.ReadEndElement();
                }
            }
            else
            {
                throw new ArgumentException(string.Format("The specified xml schema version is not supported (node = {0}, version = {1}).", reader.Name, version));
            }
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">
        /// The <see cref="T:System.Xml.XmlWriter"/> stream to which the object is serialized.
        /// </param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null) { throw new ArgumentNullException("writer"); }
            writer.WriteStartElement(XmlTag);
            writer.WriteAttributeString("v", CurrentXmlSchemaVersion);
            if (!string.IsNullOrEmpty(Name))
            {
                writer.WriteAttributeString(NameAttribute, Name);
            }
            if (!string.IsNullOrEmpty(DisplayName))
            {
                writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
            }
            if (!string.IsNullOrEmpty(Description))
            {
                writer.WriteAttributeString(DescriptionAttribute, Description);
            }
            if (OrderIndex.HasValue)
            {
                writer.WriteAttributeString(OrderIndexAttribute, OrderIndex.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (IsNotNull.HasValue)
            {
                writer.WriteAttributeString(IsNotNullAttribute, IsNotNull.Value.ToString(CultureInfo.InvariantCulture));
            }
            // Written with invariant culture, so a default of -1000 appears as "-1000" and reads
            // back unchanged.
            if (DefaultValue.HasValue)
            {
                writer.WriteAttributeString(DefaultValueAttribute, DefaultValue.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (Maximum.HasValue)
            {
                writer.WriteAttributeString(MaximumAttribute, Maximum.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (Minimum.HasValue)
            {
                writer.WriteAttributeString(MinimumAttribute, Minimum.Value.ToString(CultureInfo.InvariantCulture));
            }
            writer.WriteEndElement();
        }

        public override void CopyTo(Column column)
        {
            if (column == null) { throw new ArgumentNullException("column"); }
            // The target must report ColumnType.Integer; a small integer column is rejected here
            // even though its values would fit.
            if (column.ColumnType != Core.ColumnType.Integer) { throw new ArgumentException("The column type should be integer."); }
            var intColumn = (IntColumn)column;
            if (!string.IsNullOrEmpty(this.Name) && (this.Name != column.Name))
            {
                column.Name = this.Name;
            }
            if (this.DisplayName != column.DisplayName)
            {
                column.DisplayName = this.DisplayName;
            }
            if (this.Description != column.Description)
            {
                column.Description = this.Description;
            }
            if (this.OrderIndex.HasValue && (this.OrderIndex != column.OrderIndex))
            {
                column.OrderIndex = this.OrderIndex.Value;
            }
            if (this.IsNotNull.HasValue && (this.IsNotNull != column.IsNotNull))
            {
                column.IsNotNull = this.IsNotNull.Value;
            }
            // As with the other kinds, null in the DTO is copied and clears the column's value.
            if (this.DefaultValue != intColumn.DefaultValue)
            {
                intColumn.DefaultValue = this.DefaultValue;
            }
            if (this.Maximum != intColumn.Maximum)
            {
                intColumn.Maximum = this.Maximum;
            }
            if (this.Minimum != intColumn.Minimum)
            {
                intColumn.Minimum = this.Minimum;
            }
        }

        /// <summary>
        /// Fills every property from the column, so a later WriteXml writes each setting that has a
        /// value.
        /// </summary>
        public static IntColumnDto CreateFrom(IntColumn intColumn)
        {
            if (intColumn == null) { throw new ArgumentNullException(XmlTag); }
            return new IntColumnDto
                {
                    Name = intColumn.Name,
                    DisplayName = intColumn.DisplayName,
                    Description = intColumn.Description,
                    OrderIndex = intColumn.OrderIndex,
                    IsNotNull = intColumn.IsNotNull,
                    DefaultValue = intColumn.DefaultValue,
                    Maximum = intColumn.Maximum,
                    Minimum = intColumn.Minimum
                };
        }
    }

    /// <summary>
    /// Guid column settings: the shared ones plus an optional default guid.
    /// </summary>
    public class GuidColumnDto : ColumnDto
    {
        public const string XmlTag = "guidColumn";
        public const string CurrentXmlSchemaVersion = "1";
        public const string DefaultValueAttribute = "defaultValue";

        public override ColumnType ColumnType
        {
            get { return ColumnType.Guid; }
        }

        /// <summary>
        /// Nullable so that no default can be kept apart from any actual guid value.
        /// </summary>
        public Guid? DefaultValue { get; set; }

        /// <summary>
        /// This method is reserved and should not be used. When implementing the IXmlSerializable interface, you should return null 
        /// from this method, and instead, if specifying a custom schema is required, apply the <see cref="XmlSchemaProviderAttribute"/> 
        /// to the class, and specify the name of a method to serve as the schema provider.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Xml.Schema.XmlSchema"/> that describes the XML representation of the object that is produced by the 
        /// <see cref="WriteXml"/> method and consumed by the <see cref="ReadXml"/> method.
        /// </returns>
        public override XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the XML representation of the object.
        /// </summary>
        /// <param name="reader">
        /// An <see cref="T:System.Xml.XmlReader"/> stream from which the object is deserialized.
        /// </param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null) { throw new ArgumentNullException("reader"); }
            reader.MoveToContent();
            var version = ReadStringAttribute(reader, "v", false);
            // The version rule is the same as for the other kinds: missing, empty or "1" is
            // accepted.
            if (string.IsNullOrEmpty(version) || (version == CurrentXmlSchemaVersion))
            {
                this.Name = ReadStringAttribute(reader, NameAttribute, true);
                this.DisplayName = ReadStringAttribute(reader, DisplayNameAttribute);
                this.Description = ReadStringAttribute(reader, DescriptionAttribute);
                this.OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute);
                this.IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute);
                // Read with the guid helper, the counterpart of the default format written by
                // WriteXml.
                this.DefaultValue = ReadGuidAttribute(reader, DefaultValueAttribute);
                var isEmptyElement = reader.IsEmptyElement;
                reader.ReadStartElement();
                if (!isEmptyElement)
                {
                    reader.ReadEndElement();
                }
            }
            else
            {
                throw new ArgumentException(string.Format("The specified xml schema version is not supported (node = {0}, version = {1}).", reader.Name, version));
            }
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">
        /// The <see cref="T:System.Xml.XmlWriter"/> stream to which the object is serialized.
        /// </param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null) { throw new ArgumentNullException("writer"); }
            writer.WriteStartElement(XmlTag);
            writer.WriteAttributeString("v", CurrentXmlSchemaVersion);
            if (!string.IsNullOrEmpty(Name))
            {
                writer.WriteAttributeString(NameAttribute, Name);
            }
            if (!string.IsNullOrEmpty(DisplayName))
            {
                writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
            }
            if (!string.IsNullOrEmpty(Description))
            {
                writer.WriteAttributeString(DescriptionAttribute, Description);
            }
            if (OrderIndex.HasValue)
            {
                writer.WriteAttributeString(OrderIndexAttribute, OrderIndex.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (IsNotNull.HasValue)
            {
                writer.WriteAttributeString(IsNotNullAttribute, IsNotNull.Value.ToString(CultureInfo.InvariantCulture));
            }
            if (DefaultValue.HasValue)
            {
                // Calling ToString on the nullable here gives the guid's default format with
                // hyphens, the same text Value.ToString would give.
                writer.WriteAttributeString(DefaultValueAttribute, DefaultValue.ToString());
            }
            writer.WriteEndElement();
        }

        public override void CopyTo(Column column)
        {
            if (column == null) { throw new ArgumentNullException("column"); }
            if (column.ColumnType != Core.ColumnType.Guid) { throw new ArgumentException("The column type should be guid."); }
            var guidColumn = (GuidColumn) column;
            if (!string.IsNullOrEmpty(this.Name) && (this.Name != column.Name))
            {
                column.Name = this.Name;
            }
            if (this.DisplayName != column.DisplayName)
            {
                column.DisplayName = this.DisplayName;
            }
            if (this.Description != column.Description)
            {
                column.Description = this.Description;
            }
            if (this.OrderIndex.HasValue && (this.OrderIndex != column.OrderIndex))
            {
                column.OrderIndex = this.OrderIndex.Value;
            }
            if (this.IsNotNull.HasValue && (this.IsNotNull != column.IsNotNull))
            {
                column.IsNotNull = this.IsNotNull.Value;
            }
            // Nullable guid comparison: a null DTO default against a set column default counts as
            // different and clears it.
            if (this.DefaultValue != guidColumn.DefaultValue)
            {
                guidColumn.DefaultValue = this.DefaultValue;
            }
        }

        /// <summary>
        /// Copies the shared settings and the default guid, so CopyTo onto the same column
        /// afterwards changes nothing.
        /// </summary>
        public static GuidColumnDto CreateFrom(GuidColumn guidColumn)
        {
            if (guidColumn == null) { throw new ArgumentNullException(XmlTag); }
            return new GuidColumnDto
                {
                    Name = guidColumn.Name,
                    DisplayName = guidColumn.DisplayName,
                    Description = guidColumn.Description,
                    OrderIndex = guidColumn.OrderIndex,
                    IsNotNull = guidColumn.IsNotNull,
                    DefaultValue = guidColumn.DefaultValue
                };
        }
    }
}
