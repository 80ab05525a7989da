using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace Lormevex.Core.Dto
{
	/// <summary>
	/// Defines a big int column description.
	/// </summary>
	/// <remarks>
	/// <para>The following example shows xml schema for <see cref="BigIntColumnDto"/>.</para>
	/// <para><img src="..\..\Documentation\ColumnTypes.png" alt="column types"/></para>
	/// </remarks>
	[DebuggerDisplay("BigIntegerColumn: Name = {Name}, DefaultValue = {DefaultValue}, Maximum = {Maximum}, Minimum = {Minimum}")]
	public class BigIntColumnDto : ColumnDto
	{
		/// <summary>
		/// Represents the xml tag to serialize data transfer object.
		/// </summary>
		public new const string XmlTag = "bigIntColumn";

		/// <summary>
		/// Represents the xml schema version.
		/// </summary>
		public new const string CurrentXmlSchemaVersion = "1";

		/// <summary>
		/// Represents the xml attribute name for the default value of a big int column.
		/// </summary>
		public const string DefaultValueAttribute = "defaultValue";

		/// <summary>
		/// Represents the xml attribute name for the maximum allowed value for a big int column.
		/// </summary>
		public const string MaximumAttribute = "maxValue";

		/// <summary>
		/// Represents the xml attribute name for the minimum allowed value for a big int column.
		/// </summary>
		public const string MinimumAttribute = "minValue";

		#region Implementation of ColumnDto

		/// <summary>
		/// Gets the column type of the current column.
		/// </summary>
		public override ColumnType ColumnType
		{
			get
			{
				return ColumnType.BigInteger;
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets the default value of the column.
		/// </summary>
		public long? DefaultValue { get; set; }

		/// <summary>
		/// Gets or sets the maximum allowed value of the column.
		/// </summary>
		public long? Maximum { get; set; }

		/// <summary>
		/// Gets or sets the minimum allowed value of the column.
		/// </summary>
		public long? Minimum { get; set; }

		#region Implementation of DataTransferObject

		/// <summary>This method is reserved and should not be used.</summary>
		/// <returns>An <see cref="T:System.Xml.Schema.XmlSchema" /> that describes the XML representation of the object that is produced by the <see cref="M:System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)" /> method and consumed by the <see cref="M:System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)" /> method.</returns>
		public override XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>Generates an object from its XML representation.</summary>
		/// <param name="reader">The <see cref="T:System.Xml.XmlReader" /> stream from which the object is deserialized. </param>
		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="ArgumentException"></exception>
		public override void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			reader.MoveToContent();
			var xmlSchemaVersion = ReadStringAttribute(reader, XmlSchemaVersionAttribute, false);
			// An absent or empty schema version attribute is read as the current version, and
			// other versions are rejected.
			if (string.IsNullOrEmpty(xmlSchemaVersion) || xmlSchemaVersion == CurrentXmlSchemaVersion)
			{
				// Name is required. Default and bounds are optional 64-bit values that stay null
				// when absent.
				Name = ReadStringAttribute(reader, NameAttribute, true);
				DisplayName = ReadStringAttribute(reader, DisplayNameAttribute, false);
				Description = ReadStringAttribute(reader, DescriptionAttribute, false);
				OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute, false);
				IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute, false);
				DefaultValue = ReadBigIntAttribute(reader, DefaultValueAttribute, false);
				Maximum = ReadBigIntAttribute(reader, MaximumAttribute, false);
				Minimum = ReadBigIntAttribute(reader, MinimumAttribute, false);

				// IsEmptyElement must be read before ReadStartElement. A self-closing element has
				// no end tag, so ReadEndElement runs only when there is content.
				var isEmptyElement = reader.IsEmptyElement;
				reader.ReadStartElement();
				if (!isEmptyElement) reader.ReadEndElement();
			}
			else
			{
				// Only an empty version or "1" is supported.
				throw new ArgumentException(string.Format("The specified xml schema version is not supported (node = {0}, version = {1}).", reader.Name, xmlSchemaVersion));
			}
		}

		/// <summary>Converts an object into its XML representation.</summary>
		/// <param name="writer">The <see cref="T:System.Xml.XmlWriter" /> stream to which the object is serialized. </param>
		/// <exception cref="ArgumentNullException"></exception>
		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}
			writer.WriteStartElement(XmlTag);
			// The version is always written. Each other attribute appears only when set, matching
			// the reader's null-on-absent rule.
			writer.WriteAttributeString(XmlSchemaVersionAttribute, CurrentXmlSchemaVersion);
			if (!string.IsNullOrEmpty(Name)) writer.WriteAttributeString(NameAttribute, Name);
			if (!string.IsNullOrEmpty(DisplayName)) writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
			if (!string.IsNullOrEmpty(Description)) writer.WriteAttributeString(DescriptionAttribute, Description);
			if (OrderIndex != null) writer.WriteAttributeString(OrderIndexAttribute, OrderIndex.Value.ToString(CultureInfo.InvariantCulture));
			if (IsNotNull != null) writer.WriteAttributeString(IsNotNullAttribute, IsNotNull.Value.ToString(CultureInfo.InvariantCulture));
			// Invariant culture writes a value like -9000000000 without group separators, so it
			// parses back unchanged.
			if (DefaultValue != null) writer.WriteAttributeString(DefaultValueAttribute, DefaultValue.Value.ToString(CultureInfo.InvariantCulture));
			if (Maximum != null) writer.WriteAttributeString(MaximumAttribute, Maximum.Value.ToString(CultureInfo.InvariantCulture));
			if (Minimum != null) writer.WriteAttributeString(MinimumAttribute, Minimum.Value.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// Copies all dto properties to the specified column.
		/// </summary>
		/// <param name="column">The column to copy changes to.</param>
		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="ArgumentException"></exception>
		public override void CopyTo(Column column)
		{
			if (column == null)
			{
				throw new ArgumentNullException("column");
			}
			// The type is checked before the cast, so a mismatched column raises
			// ArgumentException, not InvalidCastException.
			if (column.ColumnType != ColumnType.BigInteger)
			{
				throw new ArgumentException("The column type should be big integer.");
			}
			var bigIntColumn = (BigIntColumn)column;
			// An empty Name and a null OrderIndex or IsNotNull leave the column's value. Null
			// display name or description clears it.
			if (!string.IsNullOrEmpty(Name) && Name != column.Name) column.Name = Name;
			if (DisplayName != column.DisplayName) column.DisplayName = DisplayName;
			if (Description != column.Description) column.Description = Description;
			if (OrderIndex != null && OrderIndex != column.OrderIndex) column.OrderIndex = OrderIndex.Value;
			if (IsNotNull != null && IsNotNull != column.IsNotNull) column.IsNotNull = IsNotNull.Value;
			// A null default or bound on the dto clears the column's value. Setters run only when
			// the value differs.
			if (DefaultValue != bigIntColumn.DefaultValue) bigIntColumn.DefaultValue = DefaultValue;
			if (Maximum != bigIntColumn.Maximum) bigIntColumn.Maximum = Maximum;
			if (Minimum != bigIntColumn.Minimum) bigIntColumn.Minimum = Minimum;
		}

		/// <summary>
		/// Creates a <see cref="BigIntColumnDto"/> instnace using the specified <see cref="BigIntColumn"/> instance.
		/// </summary>
		/// <param name="bigIntColumn">A big integer column to copy properties from.</param>
		/// <returns></returns>
		public static BigIntColumnDto CreateFrom(BigIntColumn bigIntColumn)
		{
			if (bigIntColumn == null)
			{
				throw new ArgumentNullException(XmlTag);
			}
			// All properties are copied, including nulls.
			var dto = new BigIntColumnDto
			{
				Name = bigIntColumn.Name,
				DisplayName = bigIntColumn.DisplayName,
				Description = bigIntColumn.Description,
				OrderIndex = bigIntColumn.OrderIndex,
				IsNotNull = bigIntColumn.IsNotNull,
				DefaultValue = bigIntColumn.DefaultValue,
				Maximum = bigIntColumn.Maximum,
				Minimum = bigIntColumn.Minimum
			};
			return dto;
		}
	}
}
