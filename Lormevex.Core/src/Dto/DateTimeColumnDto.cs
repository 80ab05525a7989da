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
	/// Defines a date-time column description.
	/// </summary>
	/// <remarks>
	/// <para>The following example shows xml schema for <see cref="DateTimeColumnDto"/>.</para>
	/// <para><img src="..\..\Documentation\ColumnTypes.png" alt="column types"/></para>
	/// </remarks>
	[DebuggerDisplay("DateTimeColumn: Name = {Name}, DefaultValue = {DefaultValue}, Maximum = {Maximum}, Minimum = {Minimum}")]
	public class DateTimeColumnDto : ColumnDto
	{
		/// <summary>
		/// Represents the xml tag to serialize a <see cref="DateTimeColumnDto"/> instance.
		/// </summary>
		public new const string XmlTag = "dateTimeColumn";

		/// <summary>
		/// Represents the xml schema version.
		/// </summary>
		public new const string CurrentXmlSchemaVersion = "1";

		/// <summary>
		/// Represents the xml attribute name for the default value of a date-time column.
		/// </summary>
		public const string DefaultValueAttribute = "defaultValue";

		/// <summary>
		/// Represents the xml attribute name for the minimum allowed value for a date-time column.
		/// </summary>
		public const string MinimumAttribute = "minValue";

		/// <summary>
		/// Represents the xml attribute name for the maximum allowed value for a date-time column.
		/// </summary>
		public const string MaximumAttribute = "maxValue";

		#region Implementation of ColumnDto

		/// <summary>
		/// Gets the column type of the current column.
		/// </summary>
		public override ColumnType ColumnType
		{
			get
			{
				return ColumnType.DateTime;
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets the default value of the column.
		/// </summary>
		public DateTime? DefaultValue { get; set; }

		/// <summary>
		/// Gets or sets the minimum allowed value of the column.
		/// </summary>
		public DateTime? Minimum { get; set; }

		/// <summary>
		/// Gets or sets the maximum allowed value of the column.
		/// </summary>
		public DateTime? Maximum { get; set; }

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
			// An absent or empty schema version attribute is treated as the current version, so
			// elements written without it still load.
			if (string.IsNullOrEmpty(xmlSchemaVersion) ||
				xmlSchemaVersion == CurrentXmlSchemaVersion)
			{
				// Name is required. Date-time bounds and the default are optional and stay null
				// when absent.
				Name = ReadStringAttribute(reader, NameAttribute, true);
				DisplayName = ReadStringAttribute(reader, DisplayNameAttribute, false);
				Description = ReadStringAttribute(reader, DescriptionAttribute, false);
				OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute, false);
				IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute, false);
				DefaultValue = ReadDateTimeAttribute(reader, DefaultValueAttribute, false);
				Minimum = ReadDateTimeAttribute(reader, MinimumAttribute, false);
				Maximum = ReadDateTimeAttribute(reader, MaximumAttribute, false);

				// IsEmptyElement must be read before ReadStartElement moves past the start tag. A
				// self-closing element has no end tag, so ReadEndElement is called only for the
				// non-empty form.
				var isEmptyElement = reader.IsEmptyElement;
				reader.ReadStartElement();
				if (!isEmptyElement) reader.ReadEndElement();
			}
			else
			{
				// Only an empty version or "1" is accepted. Any other value aborts the read.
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
			// The version is always written. Optional attributes appear only when set, which
			// matches the reader treating missing attributes as null.
			writer.WriteAttributeString(XmlSchemaVersionAttribute, CurrentXmlSchemaVersion);
			if (!string.IsNullOrEmpty(Name)) writer.WriteAttributeString(NameAttribute, Name);
			if (!string.IsNullOrEmpty(DisplayName)) writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
			if (!string.IsNullOrEmpty(Description)) writer.WriteAttributeString(DescriptionAttribute, Description);
			if (OrderIndex != null) writer.WriteAttributeString(OrderIndexAttribute, OrderIndex.Value.ToString(CultureInfo.InvariantCulture));
			if (IsNotNull != null) writer.WriteAttributeString(IsNotNullAttribute, IsNotNull.Value.ToString(CultureInfo.InvariantCulture));
			// Invariant culture gives the same date text on every machine, so the value can be
			// parsed back regardless of the local culture.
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
			if (column == null) throw new ArgumentNullException("column");
			// The type is checked before the cast, so a mismatched column gives ArgumentException
			// instead of InvalidCastException.
			if (column.ColumnType != ColumnType.DateTime)
			{
				throw new ArgumentException("The column type should be datetime.");
			}
			var dateTimeColumn = (DateTimeColumn)column;
			// An empty Name and a null OrderIndex or IsNotNull leave the column untouched. Display
			// name and description are copied even when null.
			if (!string.IsNullOrEmpty(Name) && Name != column.Name) column.Name = Name;
			if (DisplayName != column.DisplayName) column.DisplayName = DisplayName;
			if (Description != column.Description) column.Description = Description;
			if (OrderIndex != null && OrderIndex != column.OrderIndex) column.OrderIndex = OrderIndex.Value;
			if (IsNotNull != null && IsNotNull != column.IsNotNull) column.IsNotNull = IsNotNull.Value;
			// Null bounds or a null default on the dto clear the column's values. Assignment
			// happens only on a change.
			if (DefaultValue != dateTimeColumn.DefaultValue) dateTimeColumn.DefaultValue = DefaultValue;
			if (Maximum != dateTimeColumn.Maximum) dateTimeColumn.Maximum = Maximum;
			if (Minimum != dateTimeColumn.Minimum) dateTimeColumn.Minimum = Minimum;
		}

		/// <summary>
		/// Create a <see cref="DateTimeColumnDto"/> instnace using the specified <see cref="DateTimeColumn"/> instance.
		/// </summary>
		/// <param name="dateTimeColumn">A <see cref="DateTimeColumn"/> to copy properties from.</param>
		/// <returns></returns>
		public static DateTimeColumnDto CreateFrom(DateTimeColumn dateTimeColumn)
		{
			if (dateTimeColumn == null)
			{
				throw new ArgumentNullException(XmlTag);
			}
			// All properties are copied, nulls included, so the dto mirrors the column exactly.
			var dto = new DateTimeColumnDto
			{
				Name = dateTimeColumn.Name,
				DisplayName = dateTimeColumn.DisplayName,
				Description = dateTimeColumn.Description,
				OrderIndex = dateTimeColumn.OrderIndex,
				IsNotNull = dateTimeColumn.IsNotNull,
				DefaultValue = dateTimeColumn.DefaultValue,
				Maximum = dateTimeColumn.Maximum,
				Minimum = dateTimeColumn.Minimum
			};
			return dto;
		}
	}
}
