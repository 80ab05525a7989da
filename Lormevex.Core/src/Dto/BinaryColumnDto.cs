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
	/// Defines a binary column description.
	/// </summary>
	/// <remarks>
	/// <para>The following example shows xml schema for <see cref="BinaryColumnDto"/>.</para>
	/// <para><img src="..\..\Documentation\ColumnTypes.png" alt="column types"/></para>
	/// </remarks>
	[DebuggerDisplay("BinaryColumn: Name = {Name}")]
	public class BinaryColumnDto : ColumnDto
	{
		/// <summary>
		/// Represents the xml tag to serialize binary data transfer object.
		/// </summary>
		public new const string XmlTag = "binaryColumn";

		/// <summary>
		/// Represents the xml schema version.
		/// </summary>
		public new const string CurrentXmlSchemaVersion = "1";

		#region Implementation of ColumnDto

		/// <summary>
		/// Gets the column type of the current column.
		/// </summary>
		public override ColumnType ColumnType
		{
			get
			{
				return ColumnType.Binary;
			}
		}

		#endregion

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
			// An absent or empty schema version attribute is accepted as the current version.
			if (string.IsNullOrEmpty(xmlSchemaVersion) || xmlSchemaVersion == CurrentXmlSchemaVersion)
			{
				// Only the common column attributes exist for a binary column. Name is required;
				// the rest may be missing and then stay null.
				Name = ReadStringAttribute(reader, NameAttribute, true);
				DisplayName = ReadStringAttribute(reader, DisplayNameAttribute, false);
				Description = ReadStringAttribute(reader, DescriptionAttribute, false);
				OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute, false);
				IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute, false);

				// IsEmptyElement is captured before ReadStartElement advances the reader. A
				// self-closing element has no end tag, so ReadEndElement runs only for the
				// non-empty form.
				var isEmptyElement = reader.IsEmptyElement;
				reader.ReadStartElement();
				if (!isEmptyElement)reader.ReadEndElement();
			}
			else
			{
				// Any version other than empty or "1" is rejected.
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
			// Optional attributes are written only when they have a value, so the reader gets null
			// for them.
			writer.WriteAttributeString(XmlSchemaVersionAttribute, CurrentXmlSchemaVersion);
			if (!string.IsNullOrEmpty(Name)) writer.WriteAttributeString(NameAttribute, Name);
			if (!string.IsNullOrEmpty(DisplayName)) writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
			if (!string.IsNullOrEmpty(Description)) writer.WriteAttributeString(DescriptionAttribute, Description);
			// Invariant culture keeps numbers and booleans independent of the machine culture, for
			// example "3" and "True".
			if (OrderIndex != null) writer.WriteAttributeString(OrderIndexAttribute, OrderIndex.Value.ToString(CultureInfo.InvariantCulture));
			if (IsNotNull != null) writer.WriteAttributeString(IsNotNullAttribute, IsNotNull.Value.ToString(CultureInfo.InvariantCulture));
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
			// The type check keeps a binary dto from being applied to a column of another type.
			if (column.ColumnType != ColumnType.Binary)
			{
				throw new ArgumentException("The column type should be binary.");
			}
			// An empty Name and a null OrderIndex or IsNotNull leave the column as it is. A null
			// DisplayName or Description clears the column's value.
			if (!string.IsNullOrEmpty(Name) && Name != column.Name) column.Name = Name;
			if (DisplayName != column.DisplayName) column.DisplayName = DisplayName;
			if (Description != column.Description) column.Description = Description;
			if (OrderIndex != null && OrderIndex != column.OrderIndex) column.OrderIndex = OrderIndex.Value;
			if (IsNotNull != null && IsNotNull != column.IsNotNull) column.IsNotNull = IsNotNull.Value;
		}

		/// <summary>
		/// Create a <see cref="BinaryColumnDto"/> instnace using the specified <see cref="BinaryColumn"/> instance.
		/// </summary>
		/// <param name="binaryColumn">A binary column to copy properties from.</param>
		/// <returns></returns> 
		public static BinaryColumnDto CreateFrom(BinaryColumn binaryColumn)
		{
			if (binaryColumn == null)
			{
				throw new ArgumentNullException(XmlTag);
			}
			var dto = new BinaryColumnDto
			{
				Name = binaryColumn.Name,
				DisplayName = binaryColumn.DisplayName,
				Description = binaryColumn.Description,
				OrderIndex = binaryColumn.OrderIndex,
				IsNotNull = binaryColumn.IsNotNull
			};
			return dto;
		}
	}
}
