using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;

namespace Lormevex.Core.Dto
{
	/// <summary>
	/// 	A data transfer object for a time interval column.
	/// </summary>
	public class TimeSpanColumnDto : ColumnDto
	{
		/// <summary>
		/// 	The xml tag of the column.
		/// </summary>
		public const string XmlTag = "timeColumn";

		/// <summary>
		/// 	The current xml schema version.
		/// </summary>
		public const string CurrentXmlSchemaVersion = "1";

		/// <summary>
		/// 	The name of the default value attribute.
		/// </summary>
		public const string DefaultValueAttribute = "defaultValue";

		/// <summary>
		/// 	Gets the column type.
		/// </summary>
		public override ColumnType ColumnType
		{
			get { return ColumnType.TimeSpan; }
		}

		/// <summary>
		/// 	Gets or sets the default value of the column.
		/// </summary>
		public TimeSpan? DefaultValue
		{
			get;
			set;
		}

		/// <summary>
		/// 	When overridden in a derived class, this method is reserved and should not be used.
		/// </summary>
		/// <returns>
		/// 	An <see cref="XmlSchema"/> that describes the XML representation of the object 
		/// 	that is produced by the <see cref="DataTransferObject.WriteXml"/> 
		/// 	method and consumed by the <see cref="DataTransferObject.ReadXml"/> method.
		/// </returns>
		public override XmlSchema GetSchema()
		{
			return null;
		}

		/// <summary>
		/// 	Generates an object from its XML representation.
		/// </summary>
		/// <param name="reader">The <see cref="XmlReader"/> this method uses to read XML data.</param>
		/// <remarks>
		/// 	<para>ReadXml is the method that is called when the <see cref="XmlSerializer"/> deserializes an object.</para>
		/// 	<para>This method should read all public properties which were saved 
		/// 	by the <see cref="DataTransferObject.WriteXml"/> method.</para>
		/// </remarks>
		public override void ReadXml(XmlReader reader)
		{
			if (reader == null)
			{
				throw new ArgumentNullException("reader");
			}
			reader.MoveToContent();
			var version = DataTransferObject.ReadStringAttribute(reader, "v");
			// A missing or empty version is read as version 1; any value other than "1" is
			// rejected, so a newer document fails here rather than loading partly.
			if (string.IsNullOrEmpty(version) == false && version != CurrentXmlSchemaVersion)
			{
				throw new ArgumentException(string.Format("The specified xml schema version is not supported (node = {0}, version = {1}).", reader.Name, version));
			}

			// Only the name is read with true as the last argument; the other attributes are read
			// without it, and any that are absent leave the properties null.
			Name = DataTransferObject.ReadStringAttribute(reader, NameAttribute, true);
			DisplayName = DataTransferObject.ReadStringAttribute(reader, DisplayNameAttribute);
			Description = DataTransferObject.ReadStringAttribute(reader, DescriptionAttribute);
			OrderIndex = DataTransferObject.ReadIntAttribute(reader, OrderIndexAttribute);
			IsNotNull = DataTransferObject.ReadBoolAttribute(reader, IsNotNullAttribute);
			DefaultValue = DataTransferObject.ReadTimeSpanAttribute(reader, DefaultValueAttribute);
			// The empty-element flag must be read before ReadStartElement moves the reader; a
			// non-empty element is expected to have no child content before its end tag.
			var isEmpty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (isEmpty == false)
			{
				reader.ReadEndElement();
			}
		}

		/// <summary>
		/// 	Converts an object into its XML representation.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> this method uses to write XML data.</param>
		/// <remarks>
		/// 	<para>WriteXml is the method that is called when the <see cref="XmlSerializer"/> serializes an object.</para>
		/// 	<para>This method should write all public properties which could help to restore the object 
		/// 	later when <see cref="DataTransferObject.ReadXml"/> method is called.</para>
		/// </remarks>
		public override void WriteXml(XmlWriter writer)
		{
			if (writer == null)
			{
				throw new ArgumentNullException("writer");
			}

			writer.WriteStartElement(XmlTag);
			// The version attribute is always written, so ReadXml never needs its missing-version
			// fallback for output from this method.
			writer.WriteAttributeString("v", CurrentXmlSchemaVersion);

			// Empty strings and null values are both left out, so after a round trip an empty
			// display name or description comes back as null.
			if (string.IsNullOrEmpty(Name) == false)
			{
				writer.WriteAttributeString(NameAttribute, Name);
			}

			if (string.IsNullOrEmpty(DisplayName) == false)
			{
				writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
			}

			if (string.IsNullOrEmpty(Description) == false)
			{
				writer.WriteAttributeString(DescriptionAttribute, Description);
			}

			if (OrderIndex != null)
			{
				writer.WriteAttributeString(OrderIndexAttribute, OrderIndex.Value.ToString(CultureInfo.InvariantCulture));
			}

			if (IsNotNull != null)
			{
				writer.WriteAttributeString(IsNotNullAttribute, IsNotNull.Value.ToString(CultureInfo.InvariantCulture));
			}

			if (DefaultValue != null)
			{
				// The default is written with TimeSpan's standard text form, for example
				// "01:30:00" for ninety minutes, and not as ticks as in the database.
				writer.WriteAttributeString(DefaultValueAttribute, DefaultValue.ToString());
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// 	Copies the current <see cref="DataTransferObject">data transfer object</see> to the
		/// 	specifed <see cref="Column">column</see>.
		/// </summary>
		/// <param name="column">The <see cref="Column">column</see> to copy to.</param>
		/// <exception cref="ArgumentNullException">
		/// 	<see cref="Column">column</see> is null.
		/// </exception>
		/// <exception cref="ArgumentException">
		///     column type is not a <see cref="ColumnType.TimeSpan">time interval column</see>.
		/// </exception>
		public override void CopyTo(Column column)
		{
			if(column == null)
			{
				throw new ArgumentNullException("column");
			}

			// The type is checked before the cast below, so a column of the wrong kind raises
			// ArgumentException instead of InvalidCastException.
			if(column.ColumnType != ColumnType.TimeSpan)
			{
				throw new ArgumentException("The column type should be timespan.");
			}

			var timeSpanColumn = (TimeSpanColumn)column;

			// An empty name never overwrites the column's name, but display name and description
			// are always copied, so a null in the object clears them.
			if (string.IsNullOrEmpty(Name) == false && Name != column.Name)
			{
				column.Name = Name;
			}

			if (DisplayName != column.DisplayName)
			{
				column.DisplayName = DisplayName;
			}

			if (Description != column.Description)
			{
				column.Description = Description;
			}

			// A null order index or not-null flag means the value was not given, and the column
			// keeps its current setting.
			if (OrderIndex != null && OrderIndex != column.OrderIndex)
			{
				column.OrderIndex = OrderIndex.Value;
			}

			if (IsNotNull != null && IsNotNull != column.IsNotNull)
			{
				column.IsNotNull = IsNotNull.Value;
			}

			// Reading the column's default may query the database; a null default in the object
			// clears the column's default.
			if (DefaultValue != timeSpanColumn.DefaultValue)
			{
				timeSpanColumn.DefaultValue = DefaultValue;
			}
		}

		/// <summary>
		/// 	Creates an instance of <see cref="TimeSpanColumnDto"/> copies the specified 
		/// 	<see cref="TimeSpanColumn">time interval column</see> to the new object.
		/// </summary>
		/// <param name="timeSpanColumn">The <see cref="TimeSpanColumn">time interval column</see> to create the instance from.</param>
		/// <returns>
		/// 	New <see cref="TimeSpanColumnDto"/> object copied from the specified 
		/// 	<see cref="TimeSpanColumn">time interval column</see>.
		/// </returns>
		/// <exception cref="ArgumentNullException">
		/// 	<c>timeSpanColumn</c> is null.
		/// </exception>
		public static TimeSpanColumnDto CreateFrom(TimeSpanColumn timeSpanColumn)
		{
			if(timeSpanColumn == null)
			{
				throw new ArgumentNullException("timeSpanColumn");
			}

			// Reading DefaultValue here may query the database to fill the column's cache.
			return new TimeSpanColumnDto
			{
				Name = timeSpanColumn.Name,
				DisplayName = timeSpanColumn.DisplayName,
				Description = timeSpanColumn.Description,
				OrderIndex = timeSpanColumn.OrderIndex,
				IsNotNull = timeSpanColumn.IsNotNull,
				DefaultValue = timeSpanColumn.DefaultValue
			};
		}
	}
}
