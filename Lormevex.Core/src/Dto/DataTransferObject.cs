namespace Lormevex.Core.Dto
{
    using System;
    using System.Globalization;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// The base of every data transfer object: each reads and writes itself as XML, and these
    /// helpers read back the attributes that the objects write (invariant culture, Guid "D",
    /// TimeSpan "c", enums as numbers).
    /// </summary>
    public abstract class DataTransferObject : IXmlSerializable
    {
        /// <summary>
        /// The xml schema version attribute.
        /// </summary>
        public const string XmlSchemaVersionAttribute = "v";

        public abstract XmlSchema GetSchema();

        public abstract void ReadXml(XmlReader reader);

        public abstract void WriteXml(XmlWriter writer);

        /// <summary>
        /// Reads an attribute of the current element; null when it is absent, unless it is
        /// required, in which case its absence throws.
        /// </summary>
        public static string ReadStringAttribute(XmlReader reader, string attributeName, bool isRequired = false)
        {
            if (reader == null) throw new ArgumentNullException("reader");
            if (attributeName == null) throw new ArgumentNullException("attributeName");

            var value = reader.GetAttribute(attributeName);
            if (value == null && isRequired)
            {
                throw new XmlException(string.Format("The required attribute is missing (node = {0}, attribute = {1}).", reader.Name, attributeName));
            }

            return value;
        }

        public static int? ReadIntAttribute(XmlReader reader, string attributeName, bool isRequired = false)
        {
            var value = ReadStringAttribute(reader, attributeName, isRequired);
            return value == null ? (int?)null : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static short? ReadSmallIntAttribute(XmlReader reader, string attributeName, bool isRequired = false)
        {
            var value = ReadStringAttribute(reader, attributeName, isRequired);
            return value == null ? (short?)null : short.Parse(value, CultureInfo.InvariantCulture);
        }

        public static long? ReadBigIntAttribute(XmlReader reader, string attributeName, bool isRequired = false)
        {
            var value = ReadStringAttribute(reader, attributeName, isRequired);
            return value == null ? (long?)null : long.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool? ReadBoolAttribute(XmlReader reader, string attributeName, bool isRequired = false)
        {
            var value = ReadStringAttribute(reader, attributeName, isRequired);
            return value == null ? (bool?)null : bool.Parse(value);
        }

        public static decimal? ReadDecimalAttribute(XmlReader reader, string attributeName, bool isRequired = false)
        {
            var value = ReadStringAttribute(reader, attributeName, isRequired);
            return value == null ? (decimal?)null : decimal.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        public static DateTime? ReadDateTimeAttribute(XmlReader reader, string attributeName, bool isRequired = false)
        {
            var value = ReadStringAttribute(reader, attributeName, isRequired);
            // RoundtripKind keeps the kind that a round-trip ("o") value was written with.
            return value == null ? (DateTime?)null : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public static Guid? ReadGuidAttribute(XmlReader reader, string attributeName, bool isRequired = false)
        {
            var value = ReadStringAttribute(reader, attributeName, isRequired);
            return value == null ? (Guid?)null : Guid.ParseExact(value, "D");
        }

        public static TimeSpan? ReadTimeSpanAttribute(XmlReader reader, string attributeName, bool isRequired = false)
        {
            var value = ReadStringAttribute(reader, attributeName, isRequired);
            return value == null ? (TimeSpan?)null : TimeSpan.ParseExact(value, "c", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads an enum written as its number; a value that the enum does not define throws.
        /// </summary>
        public static int? ReadEnumAttribute(XmlReader reader, string attributeName, Type enumType, bool isRequired = false)
        {
            if (enumType == null) throw new ArgumentNullException("enumType");

            var value = ReadIntAttribute(reader, attributeName, isRequired);
            if (value != null && !Enum.IsDefined(enumType, value.Value))
            {
                throw new XmlException(string.Format("The value is not defined by {0} (node = {1}, attribute = {2}).", enumType.Name, reader.Name, attributeName));
            }

            return value;
        }
    }
}
