using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;

namespace Lormevex.Core.Dto
{
    /// <summary>
    /// Implements a data transaction object for reference column.
    /// Ref column definition includes column general definition along with
    /// additional attributes and target references list.
    /// </summary>
    public class RefColumnDto : ColumnDto
    {
        #region fields

        public const string XmlTag = "refColumn";

        //Current XML schema version
        public const string CurrentXmlSchemaVersion = "1";

        //Default value attribute
        public const string DefaultValueAttribute = "defaultValue";

        //Has reference checking attribute
        public const string HasReferenceCheckingAttribute = "hasRefChecking";

        //Target reference list tag
        public const string TargetListTag = "targets";

        //List of field targets fields
        private readonly List<RefTargetDto> _refTargets = new List<RefTargetDto>();

        //column type
        public override ColumnType ColumnType
        {
            get { return ColumnType.Reference; }
        }

        #endregion

        #region properties

        /// <summary>
        /// Default value (Guid instead of Reference)
        /// </summary>
        public Guid? DefaultValue { get; set; }

        /// <summary>
        /// Has reference checking flag
        /// </summary>
        public bool? HasReferenceChecking { get; set; }

        /// <summary>
        /// Returns the collection of ref targets associated with this object
        /// </summary>
        public ICollection<RefTargetDto> Targets
        {
            get { return _refTargets; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Adds a reference target object to the collection of targets
        /// </summary>
        /// <param name="refTargetDto">reference target to be added to the collection</param>
        public void AddTarget(RefTargetDto refTargetDto)
        {
            if (refTargetDto == null)
            {
                throw new ArgumentNullException("refTargetDto");
            }

            // A target already in the list is not added again. Contains uses the DTO's Equals,
            // which is reference equality unless RefTargetDto overrides it.
            if (!_refTargets.Contains(refTargetDto))
            {
                _refTargets.Add(refTargetDto);
            }
        }

        /// <summary>
        /// Deletes a target object from the collection, if it's there
        /// </summary>
        /// <param name="refTargetDto">reference target to be removed from the collection</param>
        public void DeleteTarget(RefTargetDto refTargetDto)
        {
            if (refTargetDto == null)
            {
                throw new ArgumentNullException("refTargetDto");
            }

            // Removing a target that is not in the list does nothing.
            if (_refTargets.Contains(refTargetDto))
            {
                _refTargets.Remove(refTargetDto);
            }
        }

        /// <summary>
        /// Gets schema for the specific DTO object
        /// </summary>
        /// <returns>XML schema</returns>
        public override XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads data from the xml reader.
        /// </summary>
        /// <param name="reader">xml reader</param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            //Move to content node
            reader.MoveToContent();

            // Read the version number.
            var version = ReadStringAttribute(reader, "v");
            // A missing or empty version is read as version 1, so files written without the
            // attribute still load. Any other value throws, and nothing after this point is read.
            if (string.IsNullOrEmpty(version) || version == CurrentXmlSchemaVersion)
            {
                // Name is read as required. The other attributes are optional and stay null when
                // absent, which lets CopyTo skip them.
                Name = ReadStringAttribute(reader, NameAttribute, true);

                DisplayName = ReadStringAttribute(reader, DisplayNameAttribute);

                Description = ReadStringAttribute(reader, DescriptionAttribute);

                OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute);

                IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute);

                DefaultValue = ReadGuidAttribute(reader, DefaultValueAttribute);

                HasReferenceChecking = ReadBoolAttribute(reader, HasReferenceCheckingAttribute);

                // The list is cleared before reading, so reusing the same object replaces the
                // targets and does not append to them.
                _refTargets.Clear();

                // Remember whether the element is self-closing before ReadStartElement; afterwards
                // the reader is past it and a self-closing element has no end tag to read.
                bool empty = reader.IsEmptyElement;
                reader.ReadStartElement();

                if (!empty)
                {
                    // Check the list of targets
                    if (reader.LocalName == TargetListTag)
                    {
                        empty = reader.IsEmptyElement;
                        // This consumes the targets start tag and leaves the reader on its first
                        // child, so the loop below starts with a refTarget.
                        reader.ReadStartElement();

                        if (!empty)
                        {
                            // Each RefTargetDto.ReadXml call must leave the reader past its own
                            // element; the loop stops at the first node that is not a refTarget,
                            // normally the end tag of the targets element.
                            while (reader.LocalName == "refTarget")
                            {
                                var refTarget = new RefTargetDto();
                                refTarget.ReadXml(reader);
                                _refTargets.Add(refTarget);
                            }
                            // Closes the targets element. It runs only when that element had
                            // content, because a self-closing targets element has no end tag.
                            reader.ReadEndElement();
                        }
                    }

                    // Closes the refColumn element. A child other than targets is not read here,
                    // so this call expects the column end tag to come right after the optional
                    // target list.
                    reader.ReadEndElement();
                }
            }
            else
            {
                throw new ArgumentException(string.Format("The specified xml schema version is not supported (node = {0}, version = {1}).", reader.Name, version));
            }
        }

        /// <summary>
        /// Writes current object data to the xml writer object.
        /// </summary>
        /// <param name="writer">xml writer</param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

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
                // DefaultValue is a Guid?, so ToString gives the Guid's own text. No culture
                // applies to it.
                writer.WriteAttributeString(DefaultValueAttribute, DefaultValue.ToString());
            }

            if (HasReferenceChecking.HasValue)
            {
                writer.WriteAttributeString(HasReferenceCheckingAttribute, HasReferenceChecking.Value.ToString(CultureInfo.InvariantCulture));
            }

            // An empty target list writes no targets element, and ReadXml then finds no list and
            // leaves Targets empty, so a round trip keeps the collection empty.
            if (_refTargets.Count > 0)
            {
                writer.WriteStartElement(TargetListTag);

                foreach (var target in _refTargets)
                {
                    target.WriteXml(writer);
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Copies all state from this object to the specified business object.
        /// </summary>
        /// <param name="column">column object that state is being copied to</param>
        public override void CopyTo(Column column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            // The type check comes before the cast below, so a column of another type raises
            // ArgumentException rather than InvalidCastException.
            if (column.ColumnType != ColumnType.Reference)
            {
                throw new ArgumentException("The column type should be reference.");
            }

            var refColumn = (RefColumn)column;

            // An empty or null Name never overwrites the live column's name. DisplayName and
            // Description are copied even when null, so a null in the DTO clears them.
            if (!string.IsNullOrEmpty(Name) && Name != column.Name)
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

            // OrderIndex and IsNotNull are copied only when the DTO holds a value; null means
            // "leave unchanged", unlike DisplayName and Description.
            if (OrderIndex.HasValue && OrderIndex != column.OrderIndex)
            {
                column.OrderIndex = OrderIndex.Value;
            }

            if (IsNotNull.HasValue && IsNotNull != column.IsNotNull)
            {
                column.IsNotNull = IsNotNull.Value;
            }

            // DefaultValue is copied even when null, so a DTO with no default clears the live
            // column's default.
            if (DefaultValue != refColumn.DefaultValue)
            {
                refColumn.DefaultValue = DefaultValue;
            }

            if (HasReferenceChecking.HasValue && HasReferenceChecking != refColumn.HasReferenceChecking)
            {
                refColumn.HasReferenceChecking = HasReferenceChecking.Value;
            }
        }

        /// <summary>
        /// Creates a data transaction object for the specific column
        /// </summary>
        /// <param name="refColumn">reference column</param>
        /// <returns>data transaction object</returns>
        public static RefColumnDto CreateFrom(RefColumn refColumn)
        {
            if (refColumn == null)
            {
                throw new ArgumentNullException(XmlTag);
            }

            // Targets are not copied into the new DTO; callers that need them must add them
            // through AddTarget.
            return new RefColumnDto
            {
                Name = refColumn.Name,
                DisplayName = refColumn.DisplayName,
                Description = refColumn.Description,
                OrderIndex = refColumn.OrderIndex,
                IsNotNull = refColumn.IsNotNull,
                DefaultValue = refColumn.DefaultValue,
                HasReferenceChecking = refColumn.HasReferenceChecking
            };
        }

        #endregion
    }

    /// <summary>
    /// Implements a data transaction object for an enum member.
    /// </summary>
    public class EnumMemberDto : DataTransferObject
    {
        #region fields

        //XML tag
        public const string XmlTag = "enumMember";

        //Current XML schema version
        public const string CurrentXmlSchemaVersion = "1";

        // The attribute which specifies the enum(member) value.
        public const string ValueAttribute = "value";

        public const string DisplayNameAttribute = "displayName";

        #endregion

        #region properties

        /// <summary>
        /// Integer value of this enum member.
        /// </summary>
        public Int32 Value { get; set; }

        /// <summary>
        /// An Optional alternative display name for this member
        /// </summary>
        public string DisplayName { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Gets schema for the specific DTO object
        /// </summary>
        /// <returns>XML schema</returns>
        public override XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads data from the xml reader.
        /// </summary>
        /// <param name="reader">xml reader</param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            //Move to content node
            reader.MoveToContent();

            // Read the version number.
            var version = ReadStringAttribute(reader, "v");
            if (string.IsNullOrEmpty(version) || version == CurrentXmlSchemaVersion)
            {
                // The value is the only required attribute of the enum member node.
                Value = ReadIntAttribute(reader, ValueAttribute, true).GetValueOrDefault();

                DisplayName = ReadStringAttribute(reader, DisplayNameAttribute);

                // Any content inside an enumMember element is not parsed. ReadEndElement expects
                // the end tag to come right after the start tag, or the element to be
                // self-closing.
                bool empty = reader.IsEmptyElement;
                reader.ReadStartElement();

                if (!empty)
                {
                    reader.ReadEndElement();
                }
            }
            else
            {
                throw new ArgumentException(string.Format(
                    "The specified xml schema version is not supported (node = {0}, version = {1}).", reader.Name, version));
            }
        }

        /// <summary>
        /// Writes current object data to the xml writer object.
        /// </summary>
        /// <param name="writer">xml writer</param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            writer.WriteStartElement(XmlTag);
            writer.WriteAttributeString("v", CurrentXmlSchemaVersion);

            // The Value is the only required attribute.
            writer.WriteAttributeString(ValueAttribute, Value.ToString(CultureInfo.InvariantCulture));

            if (!string.IsNullOrEmpty(DisplayName))
            {
                writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Copies all state from this object to the specified business object.
        /// </summary>
        /// <param name="enumMember">enum member object that state is being copied to</param>
        public void CopyTo(EnumMember enumMember)
        {
            if (enumMember == null)
            {
                throw new ArgumentNullException(XmlTag);
            }

            // Value and DisplayName are always copied when they differ, so a null DisplayName in
            // the DTO clears the member's display name.
            if (Value != enumMember.Value)
            {
                enumMember.Value = Value;
            }

            if (DisplayName != enumMember.DisplayName)
            {
                enumMember.DisplayName = DisplayName;
            }
        }

        /// <summary>
        /// Creates a data transaction object for the specific enum member
        /// </summary>
        /// <param name="enumMember">enum member</param>
        /// <returns>data transaction object</returns>
        public static EnumMemberDto CreateFrom(EnumMember enumMember)
        {
            if (enumMember == null)
            {
                throw new ArgumentNullException(XmlTag);
            }

            // Only the value and display name are carried over; the EnumMember has nothing else
            // copied.
            return new EnumMemberDto
            {
                Value = enumMember.Value,
                DisplayName = enumMember.DisplayName
            };
        }

        #endregion
    }

    /// <summary>
    /// Implements a data transaction object for a data column of enumeration type.
    /// </summary>
    public class EnumColumnDto : ColumnDto
    {
        #region fields

        public const string XmlTag = "enumColumn";

        // Current XML schema version
        public const string CurrentXmlSchemaVersion = "1";

        // The attribute which specifies the default value.
        public const string DefaultValueAttribute = "defaultValue";

        // The attribute which specifies whether the column has value checking enabled.
        public const string HasValueCheckingAttribute = "hasValueChecking";

        // The tag which identifies the list of enumeration members.
        public const string MemberListAttribute = "members";

        // List of data enumeration members
        private readonly List<EnumMemberDto> _enumMembers = new List<EnumMemberDto>();

        /// <summary>
        /// Column type.
        /// </summary>
        public override ColumnType ColumnType
        {
            get
            {
                return ColumnType.Enumeration;
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// The value of the default enumeration member.
        /// </summary>
        public int? DefaultValue { get; set; }

        /// <summary>
        /// A boolean value determining whether the column has value checking enabled.
        /// </summary>
        public bool? HasValueChecking { get; set; }

        /// <summary>
        /// Returns the collection of enum members associated with this object
        /// </summary>
        public ICollection<EnumMemberDto> Members
        {
            get { return _enumMembers; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Adds an enum member object to the collection of members
        /// </summary>
        /// <param name="memberDto">enum member to be added to the collection</param>
        public void AddMember(EnumMemberDto memberDto)
        {
            if (memberDto == null)
            {
                throw new ArgumentNullException("memberDto");
            }

            // Duplicates by Equals are ignored, so adding the same member DTO twice keeps one
            // entry.
            if (!_enumMembers.Contains(memberDto))
            {
                _enumMembers.Add(memberDto);
            }
        }

        /// <summary>
        /// Deletes a member object from the collection, if it's there
        /// </summary>
        /// <param name="memberDto">enum member to be removed from the collection</param>
        public void DeleteMember(EnumMemberDto memberDto)
        {
            if (memberDto == null)
            {
                throw new ArgumentNullException("memberDto");
            }

            if (_enumMembers.Contains(memberDto))
            {
                _enumMembers.Remove(memberDto);
            }
        }

        /// <summary>
        /// Gets schema for the specific DTO object
        /// </summary>
        /// <returns>XML schema</returns>
        public override XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads data from the xml reader.
        /// </summary>
        /// <param name="reader">xml reader</param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            //Move to content node
            reader.MoveToContent();

            // Read the version number.
            var version = ReadStringAttribute(reader, "v");
            if (string.IsNullOrEmpty(version) || version == CurrentXmlSchemaVersion)
            {
                Name = ReadStringAttribute(reader, NameAttribute, true);

                DisplayName = ReadStringAttribute(reader, DisplayNameAttribute);

                Description = ReadStringAttribute(reader, DescriptionAttribute);

                OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute);

                IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute);

                DefaultValue = ReadIntAttribute(reader, DefaultValueAttribute);

                HasValueChecking = ReadBoolAttribute(reader, HasValueCheckingAttribute);

                // The list is cleared before reading, so a repeated read replaces the members and
                // does not append to them.
                _enumMembers.Clear();

                bool empty = reader.IsEmptyElement;
                reader.ReadStartElement();

                if (!empty)
                {
                    // Check the list of enumeration members.
                    if (reader.LocalName == MemberListAttribute)
                    {
                        empty = reader.IsEmptyElement;
                        reader.ReadStartElement();

                        if (!empty)
                        {
                            // Each EnumMemberDto.ReadXml call must consume its whole element, or
                            // this loop would see the same node again.
                            while (reader.LocalName == EnumMemberDto.XmlTag)
                            {
                                var enumMember = new EnumMemberDto();
                                enumMember.ReadXml(reader);
                                _enumMembers.Add(enumMember);
                            }
                            reader.ReadEndElement();
                        }
                    }

                    reader.ReadEndElement();
                }
            }
            else
            {
                throw new ArgumentException(string.Format(
                    "The specified xml schema version is not supported (node = {0}, version = {1}).", reader.Name, version));
            }
        }

        /// <summary>
        /// Writes current object data to the xml writer object.
        /// </summary>
        /// <param name="writer">xml writer</param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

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
                // The default is the integer value of an enum member, written in invariant culture
                // so it reads back the same under any locale.
                writer.WriteAttributeString(DefaultValueAttribute, DefaultValue.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (HasValueChecking.HasValue)
            {
                writer.WriteAttributeString(HasValueCheckingAttribute, HasValueChecking.Value.ToString(CultureInfo.InvariantCulture));
            }

            if (_enumMembers.Count > 0)
            {
                writer.WriteStartElement(MemberListAttribute);

                foreach (var member in _enumMembers)
                {
                    member.WriteXml(writer);
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Copies all state from this object to the specified business object.
        /// </summary>
        /// <param name="column">column object that state is being copied to</param>
        public override void CopyTo(Column column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            if (column.ColumnType != ColumnType.Enumeration)
            {
                throw new ArgumentException("The column type should be enumeration.");
            }

            var enumColumn = (EnumColumn)column;

            if (!string.IsNullOrEmpty(Name) && Name != column.Name)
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

            if (OrderIndex.HasValue && OrderIndex != column.OrderIndex)
            {
                column.OrderIndex = OrderIndex.Value;
            }

            if (IsNotNull.HasValue && IsNotNull != column.IsNotNull)
            {
                column.IsNotNull = IsNotNull.Value;
            }

            // DefaultValue is copied even when null, which clears the live column's default.
            // HasValueChecking is copied only when it holds a value.
            if (DefaultValue != enumColumn.DefaultValue)
            {
                enumColumn.DefaultValue = DefaultValue;
            }

            if (HasValueChecking.HasValue && HasValueChecking != enumColumn.HasValueChecking)
            {
                enumColumn.HasValueChecking = HasValueChecking.Value;
            }
        }

        /// <summary>
        /// Creates a data transaction object for the specific column
        /// </summary>
        /// <param name="enumColumn">enumeration column</param>
        /// <returns>data transaction object</returns>
        public static EnumColumnDto CreateFrom(EnumColumn enumColumn)
        {
            if (enumColumn == null)
            {
                throw new ArgumentNullException(XmlTag);
            }

            // Members are not copied into the new DTO; callers that need them add them through
            // AddMember.
            return new EnumColumnDto
            {
                Name = enumColumn.Name,
                DisplayName = enumColumn.DisplayName,
                Description = enumColumn.Description,
                OrderIndex = enumColumn.OrderIndex,
                IsNotNull = enumColumn.IsNotNull,
                DefaultValue = enumColumn.DefaultValue,
                HasValueChecking = enumColumn.HasValueChecking
            };
        }

        #endregion
    }

    /// <summary>
    /// Implements a data transaction object for a data column of Boolean type.
    /// </summary>
    public class BoolColumnDto : ColumnDto
    {
        #region fields

        public const string XmlTag = "boolColumn";

        // Current XML schema version
        public const string CurrentXmlSchemaVersion = "1";

        // The attribute which specifies the default value.
        public const string DefaultValueAttribute = "defaultValue";

        #endregion

        #region properties

        /// <summary>
        /// Column type.
        /// </summary>
        public override ColumnType ColumnType
        {
            get
            {
                return ColumnType.Boolean;
            }
        }

        /// <summary>
        /// The default value.
        /// </summary>
        public bool? DefaultValue { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Gets schema for the specific DTO object
        /// </summary>
        /// <returns>XML schema</returns>
        public override XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads data from the xml reader.
        /// </summary>
        /// <param name="reader">xml reader</param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            //Move to content node
            reader.MoveToContent();

            // Read the version number.
            var version = ReadStringAttribute(reader, "v");
            if (string.IsNullOrEmpty(version) || version == CurrentXmlSchemaVersion)
            {
                Name = ReadStringAttribute(reader, NameAttribute, true);

                DisplayName = ReadStringAttribute(reader, DisplayNameAttribute);

                Description = ReadStringAttribute(reader, DescriptionAttribute);

                OrderIndex = ReadIntAttribute(reader, OrderIndexAttribute);

                IsNotNull = ReadBoolAttribute(reader, IsNotNullAttribute);

                DefaultValue = ReadBoolAttribute(reader, DefaultValueAttribute);

                // A boolColumn has no child elements. Non-empty content must be only the end tag,
                // or ReadEndElement throws.
                bool empty = reader.IsEmptyElement;
                reader.ReadStartElement();

                if (!empty)
                {
                    reader.ReadEndElement();
                }
            }
            else
            {
                throw new ArgumentException(string.Format(
                    "The specified xml schema version is not supported (node = {0}, version = {1}).", reader.Name, version));
            }
        }

        /// <summary>
        /// Writes current object data to the xml writer object.
        /// </summary>
        /// <param name="writer">xml writer</param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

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
                writer.WriteAttributeString(DefaultValueAttribute, DefaultValue.Value.ToString(CultureInfo.InvariantCulture));
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Copies all state from this object to the specified business object.
        /// </summary>
        /// <param name="column">column object that state is being copied to</param>
        public override void CopyTo(Column column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            if (column.ColumnType != ColumnType.Boolean)
            {
                throw new ArgumentException("The column type should be boolean.");
            }

            var boolColumn = (BoolColumn)column;

            if (!string.IsNullOrEmpty(Name) && Name != column.Name)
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

            if (OrderIndex.HasValue && OrderIndex != column.OrderIndex)
            {
                column.OrderIndex = OrderIndex.Value;
            }

            if (IsNotNull.HasValue && IsNotNull != column.IsNotNull)
            {
                column.IsNotNull = IsNotNull.Value;
            }

            // DefaultValue is a bool? and is copied even when null, so a DTO with no default
            // clears the column's default. IsNotNull is copied only when it holds a value.
            if (DefaultValue != boolColumn.DefaultValue)
            {
                boolColumn.DefaultValue = DefaultValue;
            }
        }

        /// <summary>
        /// Creates a data transaction object for the specific column
        /// </summary>
        /// <param name="boolColumn">boolean column</param>
        /// <returns>data transaction object</returns>
        public static BoolColumnDto CreateFrom(BoolColumn boolColumn)
        {
            if (boolColumn == null)
            {
                throw new ArgumentNullException(XmlTag);
            }

            return new BoolColumnDto
            {
                Name = boolColumn.Name,
                DisplayName = boolColumn.DisplayName,
                Description = boolColumn.Description,
                OrderIndex = boolColumn.OrderIndex,
                IsNotNull = boolColumn.IsNotNull,
                DefaultValue = boolColumn.DefaultValue
            };
        }

        #endregion
    }

    /// <summary>
    /// Implements a data transaction object for a table.
    /// </summary>
    public class TableDto : DataTransferObject
    {
        #region fields

        //XML tag
        public const string XmlTag = "table";

        public const string CurrentXmlSchemaVersion = "1";

        // The attribute which specifies the name of the table.
        public const string NameAttribute = "name";

        // The attribute which specifies the display name of the table.
        public const string DisplayNameAttribute = "displayName";

        // The attribute which specifies the description of the table.
        public const string DescriptionAttribute = "description";

        // The attribute which specifies whether the table has unit level security.
        public const string HasUnitLevelSecurityAttribute = "hasUnitSecurity";

        // The tag which identifies the list of columns and their data types.
        public const string ColumnListTag = "columns";

        // The tag which identifies the list of indexes.
        public const string IndexListTag = "indexes";

        // The tag of the table permissions list.
        public const string PermissionListTag = "permissions";

        // List of table columns' data DTO objects
        private readonly List<ColumnDto> _columns = new List<ColumnDto>();

        // List of table indexes' DTO objects
        private readonly List<IndexDto> _indexes = new List<IndexDto>();

        // List of table permissions' DTO objects
        private readonly List<TablePermissionDto> _permissions = new List<TablePermissionDto>();

        #endregion

        #region properties

        /// <summary>
        /// The name of this table.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Provides a means to display a friendlier name for this table.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Provides a means to display a description text for this table.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Has unit level security flag
        /// </summary>
        public bool? HasUnitLevelSecurity { get; set; }

        /// <summary>
        /// Returns the collection of column DTO's associated with this object
        /// </summary>
        public ICollection<ColumnDto> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Returns the collection of index DTO's associated with this object
        /// </summary>
        public ICollection<IndexDto> Indexes
        {
            get { return _indexes; }
        }

        /// <summary>
        /// Returns the collection of permission DTO's associated with this object
        /// </summary>
        public ICollection<TablePermissionDto> Permissions
        {
            get { return _permissions; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Adds a column DTO object to the collection of columns
        /// </summary>
        /// <param name="columnDto">column object to be added to the collection</param>
        public void AddColumn(ColumnDto columnDto)
        {
            if (columnDto == null)
            {
                throw new ArgumentNullException("columnDto");
            }

            // The column is added only if no equal DTO is already in the list.
            if (!_columns.Contains(columnDto))
            {
                _columns.Add(columnDto);
            }
        }

        /// <summary>
        /// Deletes a column DTO object from the collection, if it's there
        /// </summary>
        /// <param name="columnDto">column object to be removed from the collection</param>
        public void DeleteColumn(ColumnDto columnDto)
        {
            if (columnDto == null)
            {
                throw new ArgumentNullException("columnDto");
            }

            // Removing a column that is not in the list does nothing.
            if (_columns.Contains(columnDto))
            {
                _columns.Remove(columnDto);
            }
        }

        /// <summary>
        /// Adds an index DTO object to the collection of indexes
        /// </summary>
        /// <param name="indexDto">index object to be added to the collection</param>
        public void AddIndex(IndexDto indexDto)
        {
            if (indexDto == null)
            {
                throw new ArgumentNullException("indexDto");
            }

            if (!_indexes.Contains(indexDto))
            {
                _indexes.Add(indexDto);
            }
        }

        /// <summary>
        /// Deletes an index DTO object from the collection, if it's there
        /// </summary>
        /// <param name="indexDto">index object to be removed from the collection</param>
        public void DeleteIndex(IndexDto indexDto)
        {
            if (indexDto == null)
            {
                throw new ArgumentNullException("indexDto");
            }

            if (_indexes.Contains(indexDto))
            {
                _indexes.Remove(indexDto);
            }
        }

        /// <summary>
        /// Adds a permission DTO object to the collection of permissions
        /// </summary>
        /// <param name="permission">permission object to be added to the collection</param>
        public void AddPermission(TablePermissionDto permission)
        {
            if (permission == null)
            {
                throw new ArgumentNullException("permission");
            }

            if (!_permissions.Contains(permission))
            {
                _permissions.Add(permission);
            }
        }

        /// <summary>
        /// Deletes a permission DTO object from the collection, if it's there
        /// </summary>
        /// <param name="permission">permission object to be removed from the collection</param>
        public void DeletePermission(TablePermissionDto permission)
        {
            if (permission == null)
            {
                throw new ArgumentNullException("permission");
            }

            if (_permissions.Contains(permission))
            {
                _permissions.Remove(permission);
            }
        }

        /// <summary>
        /// Gets schema for the specific DTO object
        /// </summary>
        /// <returns>XML schema</returns>
        public override XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads data from the xml reader.
        /// </summary>
        /// <param name="reader">xml reader</param>
        public override void ReadXml(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            //Move to content node
            reader.MoveToContent();

            // Read the version number.
            var version = ReadStringAttribute(reader, "v");
            if (string.IsNullOrEmpty(version) || version == CurrentXmlSchemaVersion)
            {
                Name = ReadStringAttribute(reader, NameAttribute, true);

                DisplayName = ReadStringAttribute(reader, DisplayNameAttribute);

                Description = ReadStringAttribute(reader, DescriptionAttribute);

                HasUnitLevelSecurity = ReadBoolAttribute(reader, HasUnitLevelSecurityAttribute);

                // All three lists are cleared before the body is read, so a reused object does not
                // keep entries from an earlier read.
                _columns.Clear();
                _indexes.Clear();
                _permissions.Clear();

                bool empty = reader.IsEmptyElement;
                reader.ReadStartElement();

                if (!empty)
                {
                    // Read and store table column DTO object properties
                    while (reader.LocalName == ColumnListTag || reader.LocalName == IndexListTag ||
                        reader.LocalName == PermissionListTag)
                    {
                        // The name is saved before ReadStartElement moves the reader onto the
                        // list's first child, because the switch has to know which list it is in.
                        var containerName = reader.LocalName;
                        empty = reader.IsEmptyElement;
                        reader.ReadStartElement();

                        if (!empty)
                        {
                            switch (containerName)
                            {
                                // Column list
                                case ColumnListTag:
                                    // ColumnDto.IsColumnTag decides which tags count as columns,
                                    // and CreateNew builds the matching subclass. A tag it does
                                    // not recognise ends the column list early, and the
                                    // ReadEndElement that follows then expects the columns end
                                    // tag.
                                    while (ColumnDto.IsColumnTag(reader.LocalName))
                                    {
                                        var columnDto = ColumnDto.CreateNew(reader.LocalName);
                                        columnDto.ReadXml(reader);
                                        // Going through AddColumn drops duplicates by Equals.
                                        // Read-created DTOs are new instances, so none are dropped
                                        // unless Equals is overridden.
                                        AddColumn(columnDto);
                                    }
                                    break;

                                // Index list
                                case IndexListTag:
                                    while (reader.LocalName == "index")
                                    {
                                        var indexDto = new IndexDto();
                                        indexDto.ReadXml(reader);
                                        AddIndex(indexDto);
                                    }
                                    break;

                                // Permission list
                                case PermissionListTag:
                                    while (reader.LocalName == "permission")
                                    {
                                        var tablePermissionDto = new TablePermissionDto();
                                        tablePermissionDto.ReadXml(reader);
                                        AddPermission(tablePermissionDto);
                                    }
                                    break;
                            }

                            // Closes the current list element. This runs only for lists with
                            // content, since a self-closing list has no end tag.
                            reader.ReadEndElement();
                        }
                    }
                    reader.ReadEndElement();
                }
            }
            else
            {
                throw new ArgumentException(string.Format(
                    "The specified xml schema version is not supported (node = {0}, version = {1}).", reader.Name, version));
            }
        }

        /// <summary>
        /// Writes current object data to the xml writer object.
        /// </summary>
        /// <param name="writer">xml writer</param>
        public override void WriteXml(XmlWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            writer.WriteStartElement(XmlTag);
            writer.WriteAttributeString("v", CurrentXmlSchemaVersion);

            // Write the name of the table.
            if (!string.IsNullOrEmpty(Name))
            {
                writer.WriteAttributeString(NameAttribute, Name);
            }

            // Write the display name of the table.
            if (!string.IsNullOrEmpty(DisplayName))
            {
                writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
            }

            // Write the description of the table.
            if (!string.IsNullOrEmpty(Description))
            {
                writer.WriteAttributeString(DescriptionAttribute, Description);
            }

            // Write whether the table has unit level security
            if (HasUnitLevelSecurity.HasValue)
            {
                writer.WriteAttributeString(HasUnitLevelSecurityAttribute, HasUnitLevelSecurity.Value.ToString(CultureInfo.InvariantCulture));
            }

            // Write out list of columns
            if (_columns.Count > 0)
            {
                // Write out the column list
                writer.WriteStartElement(ColumnListTag);

                foreach (var column in _columns)
                {
                    column.WriteXml(writer);
                }

                writer.WriteEndElement();
            }

            // Write out the list of indexes if it's not empty
            if (_indexes.Count > 0)
            {
                // Write out the index list.
                writer.WriteStartElement(IndexListTag);

                foreach (var index in _indexes)
                {
                    index.WriteXml(writer);
                }

                writer.WriteEndElement();
            }

            // Write out the list of table permissions if it's not empty
            if (_permissions.Count > 0)
            {
                // Write out the permission list
                writer.WriteStartElement(PermissionListTag);

                foreach (var permission in _permissions)
                {
                    permission.WriteXml(writer);
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Copies all state from this object to the specified business object.
        /// </summary>
        /// <param name="table">table object that state is being copied to</param>
        public void CopyTo(Table table)
        {
            // The exception's parameter name is the XML tag "table", not the argument name.
            if (table == null)
            {
                throw new ArgumentNullException(XmlTag);
            }

            // An empty Name leaves the live table's name as it is. DisplayName and Description are
            // copied even when null, and HasUnitLevelSecurity only when it holds a value.
            if (!string.IsNullOrEmpty(Name) && Name != table.Name)
            {
                table.Name = Name;
            }

            if (DisplayName != table.DisplayName)
            {
                table.DisplayName = DisplayName;
            }

            if (Description != table.Description)
            {
                table.Description = Description;
            }

            if (HasUnitLevelSecurity.HasValue && HasUnitLevelSecurity != table.HasUnitLevelSecurity)
            {
                table.HasUnitLevelSecurity = HasUnitLevelSecurity.Value;
            }
        }

        /// <summary>
        /// Creates a data transaction object for the specific table
        /// </summary>
        /// <param name="table">table object</param>
        /// <returns>data transaction object</returns>
        public static TableDto CreateFrom(Table table)
        {
            if (table == null)
            {
                throw new ArgumentNullException(XmlTag);
            }

            // Columns, indexes and permissions are not copied; only the table's own attributes go
            // into the DTO.
            var result = new TableDto
            {
                Name = table.Name,
                DisplayName = table.DisplayName,
                Description = table.Description,
                HasUnitLevelSecurity = table.HasUnitLevelSecurity
            };

            return result;
        }

        #endregion
    }
}
