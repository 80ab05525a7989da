using System;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;

namespace Lormevex.Core.Dto
{
	/// <summary>
	/// Defines a reference target description.
	/// </summary>
	/// <remarks>
	/// <para>The following example shows xml schema for <see cref="RefTargetDto"/>.</para>
	/// <para><img src="..\Documentation\RefTargets.png" alt="ref targets"/></para>
	/// </remarks>
	[DebuggerDisplay("RefTarget: RefTableName = {RefTableName}, HasCascadeDelete = {HasCascadeDelete}")]
	public class RefTargetDto : DataTransferObject
	{
		/// <summary>
		/// Represents the xml tag to serialize ref target data transfer object.
		/// </summary>
		public new const string XmlTag = "refTarget";

		/// <summary>
		/// Represents the xml schema version.
		/// </summary>
		public new const string CurrentXmlSchemaVersion = "1";

		/// <summary>
		/// Represents the xml attribute name about if has cascade delete to its target.
		/// </summary>
		public const string HasCascadeDeleteAttribute = "hasCascadeDelete";

		/// <summary>
		/// Represents the xml attribute name for a reference target.
		/// </summary>
		public const string RefTableNameAttribute = "refTableName";

		/// <summary>
		/// Gets or sets whether deleting a row of the target table deletes the referencing rows.
		/// </summary>
		public bool? HasCascadeDelete { get; set; }

		/// <summary>
		/// Represents the name of a reference target.
		/// </summary> 
		public string RefTableName { get; set; }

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
			// An absent or empty schema version attribute is taken as the current version. Any
			// other value is rejected.
			if (string.IsNullOrEmpty(xmlSchemaVersion) || xmlSchemaVersion == CurrentXmlSchemaVersion)
			{
				// The target table name is required on read. The cascade flag is optional and
				// stays null when missing.
				RefTableName = ReadStringAttribute(reader, RefTableNameAttribute, true);
				HasCascadeDelete = ReadBoolAttribute(reader, HasCascadeDeleteAttribute, false);

				// IsEmptyElement is captured before ReadStartElement. A self-closing element has
				// no end tag to read.
				var isEmptyElement = reader.IsEmptyElement;
				reader.ReadStartElement();
				if (!isEmptyElement) reader.ReadEndElement();
			}
			else
			{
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
			writer.WriteAttributeString(XmlSchemaVersionAttribute, CurrentXmlSchemaVersion);
			// RefTableName is always written because the reader requires it, unlike the optional
			// cascade flag.
			writer.WriteAttributeString(RefTableNameAttribute, RefTableName);
			// Invariant culture writes the flag as "True" or "False".
			if (HasCascadeDelete != null) writer.WriteAttributeString(HasCascadeDeleteAttribute, HasCascadeDelete.Value.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}

		#endregion

		/// <summary>
		/// Copies all dto properties to the specified ref target.
		/// </summary>
		/// <param name="refTarget">The ref target to copy changes to.</param>
		/// <exception cref="ArgumentNullException"></exception>
		public void CopyTo(RefTarget refTarget)
		{
			// Only the cascade flag is applied to the target. A null flag leaves the target's
			// setting unchanged, and the setter runs only on a change.
			if (refTarget == null) throw new ArgumentNullException(XmlTag);
			// the RefTableName cannot change
			if (HasCascadeDelete != null && HasCascadeDelete != refTarget.HasCascadeDelete) refTarget.HasCascadeDelete = HasCascadeDelete.Value;
		}

		/// <summary>
		/// Creates a <see cref="RefTargetDto"/> instance using the specified <see cref="RefTarget"/> instance.
		/// </summary>
		/// <param name="refTarget">A ref target to copy properties from.</param>
		/// <returns></returns>
		public static RefTargetDto CreateFrom(RefTarget refTarget)
		{
			if (refTarget == null)
			{
				throw new ArgumentNullException(XmlTag);
			}
			var dto = new RefTargetDto
			{
				RefTableName = refTarget.Domain.GetTable(refTarget.RefTable.Id).Name,
				HasCascadeDelete = refTarget.HasCascadeDelete
			};
			return dto;
		}
	}
}
