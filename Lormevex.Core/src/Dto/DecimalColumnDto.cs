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
	/// Defines a decimal column description.
	/// </summary>
	/// <remarks>
	/// <para>The following example shows xml schema for <see cref="DecimalColumnDto"/>.</para>
	/// <para><img src="..\..\Documentation\ColumnTypes.png" alt="column types"/></para>
	/// </remarks>
	[DebuggerDisplay("DecimalColumn: Name = {Name}, DefaultValue = {DefaultValue}, Maximum = {Maximum}, Minimum = {Minimum}, Precision = {Precision}, Scale = {Scale}")]
	public class DecimalColumnDto : ColumnDto
	{
		/// <summary>
		/// Represents the xml tag to serialize decimal data transfer object.
		/// </summary>
		public new const string XmlTag = "decimalColumn";

		/// <summary>
		/// Represents the xml schema version.
		/// </summary>
		public new const string CurrentXmlSchemaVersion = "1";

		/// <summary>
		/// Represents the xml attribute name for the default value of a decimal column.
		/// </summary>
		public const string DefaultValueAttribute = "defaultValue";

		/// <summary>
		/// Represents the xml attribute name for the maximum allowed value for a decimal column.
		/// </summary>
		public const string MaximumAttribute = "maxValue";

		/// <summary>
		/// Represents the xml attribute name for the minimum allowed value for a decimal column.
		/// </summary>
		public const string MinimumAttribute = "minValue";

		/// <summary>
		/// Represents the xml attribute name for the decimal column precision.
		/// </summary>
		public const string PrecisionAttribute = "precision";

		/// <summary>
		/// Represents the xml attribute name for the decimal column scale.
		/// </summary>
		public const string ScaleAttribute = "scale";

		#region Implementation of ColumnDto

		/// <summary>
		/// Gets the column type of the current column.
		/// </summary>
		public override ColumnType ColumnType
		{
			get
			{
				return ColumnType.Decimal;
			}
		}

		#endregion

		/// <summary>
		/// Gets or sets the default value of the column.
		/// </summary>
		public decimal? DefaultValue { get; set; }

		/// <summary>
		/// Gets or sets the maximum allowed value of the column.
		/// </summary>
		public decimal? Maximum { get; set; }

		/// <summary>
		/// Gets or sets the minimum allowed value of the column.
		/// </summary>
		public decimal? Minimum { get; set; }

		/// <summary>
		/// Gets or sets the column precision.
		/// </summary>
		public int? Precision { get; set; }

		/// <summary>
		/// Gets or sets the column scale.
		/// </summary>
		public int? Scale { get; set; }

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
			// elements written without it still load. Any other value is rejected in the else
			// branch.
			if (string.IsNullOrEmpty(xmlSchemaVersion) || xmlSchemaVersion == CurrentXmlSchemaVersion)
			{
				// Name is read as required. Every other attribute is optional and leaves its
				// property null when it is absent.
				Name = ReadStringAttribute(reader, NameAttribute, true);
				DisplayName = ReadStringAttribute(reader, DisplayNameAttribute, false);
				Description = ReadStringAttribute(reader, DescriptionAttribute, false);
				OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute, false);
				IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute, false);
				DefaultValue = ReadDecimalAttribute(reader, DefaultValueAttribute, false);
				Maximum = ReadDecimalAttribute(reader, MaximumAttribute, false);
				Minimum = ReadDecimalAttribute(reader, MinimumAttribute, false);
				Precision = ReadIntAttribute(reader, PrecisionAttribute, false);
				Scale = ReadIntAttribute(reader, ScaleAttribute, false);

				// IsEmptyElement must be captured before ReadStartElement moves the reader past
				// the start tag. A self-closing element such as <decimalColumn name="a" /> has no
				// end tag to consume, and calling ReadEndElement on it would fail.
				var isEmptyElement = reader.IsEmptyElement;
				reader.ReadStartElement();
				if (!isEmptyElement)reader.ReadEndElement();
			}
			else
			{
				// Only an empty version or "1" is accepted. Other values stop the read, and the
				// message names both the node and the version.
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
			// The schema version attribute is always written. Every other attribute is written
			// only when it holds a value, so null or empty properties are left out and read back
			// as null.
			writer.WriteStartElement(XmlTag);
			writer.WriteAttributeString(XmlSchemaVersionAttribute, CurrentXmlSchemaVersion);
			if (!string.IsNullOrEmpty(Name)) writer.WriteAttributeString(NameAttribute, Name);
			if (!string.IsNullOrEmpty(DisplayName)) writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
			if (!string.IsNullOrEmpty(Description)) writer.WriteAttributeString(DescriptionAttribute, Description);
			if (OrderIndex != null) writer.WriteAttributeString(OrderIndexAttribute, OrderIndex.Value.ToString(CultureInfo.InvariantCulture));
			if (IsNotNull != null) writer.WriteAttributeString(IsNotNullAttribute, IsNotNull.Value.ToString(CultureInfo.InvariantCulture));
			// Invariant culture keeps the decimal point a dot, so 12.5 is written as "12.5" under
			// any current culture and parses back the same way.
			if (DefaultValue != null) writer.WriteAttributeString(DefaultValueAttribute, DefaultValue.Value.ToString(CultureInfo.InvariantCulture));
			if (Maximum != null) writer.WriteAttributeString(MaximumAttribute, Maximum.Value.ToString(CultureInfo.InvariantCulture));
			if (Minimum != null) writer.WriteAttributeString(MinimumAttribute, Minimum.Value.ToString(CultureInfo.InvariantCulture));
			if (Precision != null) writer.WriteAttributeString(PrecisionAttribute, Precision.Value.ToString(CultureInfo.InstalledUICulture));
			if (Scale != null) writer.WriteAttributeString(ScaleAttribute, Scale.Value.ToString(CultureInfo.InstalledUICulture));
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
			// The type is checked before the cast, so a column of another type raises
			// ArgumentException instead of InvalidCastException.
			if (column.ColumnType != ColumnType.Decimal)
			{
				throw new ArgumentException("The column type should be decimal.");
			}
			var decimalColumn = (DecimalColumn)column;
			// An empty Name never clears the column name, and a null OrderIndex or IsNotNull
			// leaves the column's value unchanged. These are the values the dto is allowed to
			// omit.
			if (!string.IsNullOrEmpty(Name) && Name != column.Name) column.Name = Name;
			// DisplayName and Description are copied even when null, so a dto without them clears
			// them on the column.
			if (DisplayName != column.DisplayName) column.DisplayName = DisplayName;
			if (Description != column.Description) column.Description = Description;
			if (OrderIndex != null && OrderIndex != column.OrderIndex) column.OrderIndex = OrderIndex.Value;
			if (IsNotNull != null && IsNotNull != column.IsNotNull) column.IsNotNull = IsNotNull.Value;
			// These use lifted nullable equality, so null on the dto clears the column's value.
			// Each setter runs only when the value differs, which keeps unchanged properties from
			// being reassigned.
			if (DefaultValue != decimalColumn.DefaultValue) decimalColumn.DefaultValue = DefaultValue;
			if (Maximum != decimalColumn.Maximum) decimalColumn.Maximum = Maximum;
			if (Minimum != decimalColumn.Minimum) decimalColumn.Minimum = Minimum;
			if (Precision != decimalColumn.Precision) decimalColumn.Precision = Precision;
			if (Scale != decimalColumn.Scale) decimalColumn.Scale = Scale;
		}

		/// <summary>
		/// Creates a <see cref="DecimalColumnDto"/> instnace using the specified <see cref="DecimalColumn"/> instance.
		/// </summary>
		/// <param name="decimalColumn">A decimal column to copy properties from.</param>
		/// <returns></returns>
		public static DecimalColumnDto CreateFrom(DecimalColumn decimalColumn)
		{
			if (decimalColumn == null)
			{
				throw new ArgumentNullException(XmlTag);
			}
			// Every property is copied as-is, including nulls, so WriteXml later omits whatever
			// the column leaves unset.
			var dto = new DecimalColumnDto
			{
				Name = decimalColumn.Name,
				DisplayName = decimalColumn.DisplayName,
				Description = decimalColumn.Description,
				OrderIndex = decimalColumn.OrderIndex,
				IsNotNull = decimalColumn.IsNotNull,
				DefaultValue = decimalColumn.DefaultValue,
				Maximum = decimalColumn.Maximum,
				Minimum = decimalColumn.Minimum,
				Precision = decimalColumn.Precision,
				Scale = decimalColumn.Scale
			};
			return dto;
		}
	}
}
