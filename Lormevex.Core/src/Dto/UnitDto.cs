namespace Lormevex.Core.Dto
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Xml;
    using System.Xml.Schema;

    using JetBrains.Annotations;
    using Lormevex.Core;

    /// <summary>
    /// The unit data transfer object.
    /// </summary>
    public class UnitDto : DataTransferObject
    {
        /// <summary>
        /// The xml tag.
        /// </summary>
        public const string XmlTag = "unit";

        /// <summary>
        /// The current xml schema version.
        /// </summary>
        public const string CurrentXmlSchemaVersion = "1";

        /// <summary>
        /// The name attribute.
        /// </summary>
        public const string NameAttribute = "name";

        /// <summary>
        /// The display name attribute.
        /// </summary>
        public const string DisplayNameAttribute = "displayName";

        /// <summary>
        /// The user list tag.
        /// </summary>
        public const string UserListTag = "users";

        /// <summary>
        /// The user tag.
        /// </summary>
        public const string UserTag = "user";

        /// <summary>
        /// The user name attribute.
        /// </summary>
        public const string UserNameAttribute = NameAttribute;

        /// <summary>
        /// The child unit list tag.
        /// </summary>
        public const string ChildUnitListTag = "children";

        /// <summary>
        /// The child unit tag.
        /// </summary>
        public const string ChildUnitTag = "unit";

        /// <summary>
        /// The child unit name attribute.
        /// </summary>
        public const string ChildUnitNameAttribute = NameAttribute;

        /// <summary>
        /// The user list.
        /// </summary>
        [NotNull]
        private readonly List<string> _userList = new List<string>();

        /// <summary>
        /// The child unit list.
        /// </summary>
        [NotNull]
        private readonly List<string> _childUnitList = new List<string>();

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets the user names.
        /// </summary>
        /// <value>
        /// The user names.
        /// </value>
        public ICollection<string> UserNames
        {
            // Returns the live list, so callers can add entries that bypass the duplicate check in
            // AddUser.
            get { return this._userList; }
        }

        /// <summary>
        /// Adds the user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        public void AddUser(string userName)
        {
            if (userName == null) throw new ArgumentNullException("userName");

            // Keeps the names unique. Adding a name twice is ignored, so the list behaves as a set
            // that keeps insertion order.
            if (!this._userList.Contains(userName))
            {
                this._userList.Add(userName);
            }
        }

        /// <summary>
        /// Deletes the user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        public void DeleteUser(string userName)
        {
            if (userName == null) throw new ArgumentNullException("userName");

            // Removing a name that is not present does nothing and raises no error.
            if (this._userList.Contains(userName))
            {
                this._userList.Remove(userName);
            }
        }

        /// <summary>
        /// Gets the child unit names.
        /// </summary>
        /// <value>
        /// The child unit names.
        /// </value>
        public ICollection<string> ChildUnitNames
        {
            // Also the live list; the same caveat as UserNames applies.
            get { return this._childUnitList; }
        }

        /// <summary>
        /// Adds the child unit.
        /// </summary>
        /// <param name="childUnitName">Name of the child unit.</param>
        public void AddChildUnit(string childUnitName)
        {
            if (childUnitName == null) throw new ArgumentNullException("childUnitName");

            // Same set-like rule as AddUser: a repeated child unit name is added only once.
            if (!this._childUnitList.Contains(childUnitName))
            {
                this._childUnitList.Add(childUnitName);
            }
        }

        /// <summary>
        /// Deletes the child unit.
        /// </summary>
        /// <param name="childUnitName">Name of the child unit.</param>
        public void DeleteChildUnit(string childUnitName)
        {
            if (childUnitName == null) throw new ArgumentNullException("childUnitName");

            if (this._childUnitList.Contains(childUnitName))
            {
                this._childUnitList.Remove(childUnitName);
            }
        }

        /// <summary>
        /// Gets an System.Xml.Schema.XmlSchema that describes the XML representation
        ///     of the object that is produced by the System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)
        ///     method and consumed by the System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)
        ///     method.
        /// </summary>
        /// <returns>
        /// An System.Xml.Schema.XmlSchema that describes the XML representation
        ///     of the object that is produced by the System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)
        ///     method and consumed by the System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)
        ///     method.
        /// </returns>
        public override XmlSchema GetSchema()
        {
            // No schema; the element layout is fixed by ReadXml and WriteXml.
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
            // Only version 1 or an absent version is accepted. The check runs before any state
            // changes, so a rejected element leaves the dto untouched.
            if (!string.IsNullOrEmpty(versionAttributeValue) && versionAttributeValue != CurrentXmlSchemaVersion)
            {
                throw new ArgumentException(
                    string.Format(
                        "The specified xml schema version is not supported (node = {0}, version = {1}).",
                        reader.Name,
                        versionAttributeValue));
            }

            // Name is required. A missing display name becomes null.
            this.Name = ReadStringAttribute(reader, NameAttribute, true);
            this.DisplayName = ReadStringAttribute(reader, DisplayNameAttribute, false);

            // Both lists are cleared so that reading into a reused dto replaces its members
            // instead of appending to them.
            this._userList.Clear();
            this._childUnitList.Clear();

            // Captured before the start tag is consumed. A self-closing unit element has no
            // children and no end tag.
            var isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();

            if (!isEmptyElement)
            {
                // Accepts the users and children lists in either order and any number of times.
                // Reading stops at the first element with another name, which is then expected to
                // be this unit's end tag.
                while ((reader.LocalName == UserListTag) || (reader.LocalName == ChildUnitListTag))
                {
                    // read start element of the sub list
                    var tag = reader.LocalName;
                    // The same empty-element rule applies to each list. An empty list element is
                    // consumed whole, and no ReadEndElement follows for it.
                    isEmptyElement = reader.IsEmptyElement;
                    reader.ReadStartElement();

                    if (!isEmptyElement)
                    {
                        switch (tag)
                        {
                            case UserListTag:
                                // Consumes user entries until a different tag appears; the list's
                                // end tag then ends the loop.
                                while (reader.LocalName == UserTag)
                                {
                                    // read the sub element
                                    AddUser(ReadStringAttribute(reader, NameAttribute, true));

                                    // we know that the user tag is just a copy of its name
                                    isEmptyElement = reader.IsEmptyElement;
                                    // Any content inside a user entry is not read. Only its start
                                    // and end tags are consumed.
                                    reader.ReadStartElement();
                                    if (!isEmptyElement)
                                    {
                                        reader.ReadEndElement();
                                    }
                                }

                                break;

                            case ChildUnitListTag:
                                // The child tag "unit" is the same as the unit's own tag. It is
                                // only taken as a child reference inside the children list.
                                while (reader.LocalName == ChildUnitTag)
                                {
                                    // read the sub element
                                    AddChildUnit(ReadStringAttribute(reader, NameAttribute, true));

                                    // we know that the child unit tag is just a copy of its name
                                    isEmptyElement = reader.IsEmptyElement;
                                    reader.ReadStartElement();
                                    if (!isEmptyElement)
                                    {
                                        reader.ReadEndElement();
                                    }
                                }

                                break;
                        }

                        // Closes the users or children list element.
                        reader.ReadEndElement();
                    }
                }

                // Closes the unit element itself. This runs only when the unit was not
                // self-closing.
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

            // The version is always written, even though readers treat a missing version as
            // version 1.
            writer.WriteAttributeString("v", CurrentXmlSchemaVersion);

            if (!string.IsNullOrEmpty(this.Name))
            {
                writer.WriteAttributeString(NameAttribute, this.Name);
            }

            if (!string.IsNullOrEmpty(this.DisplayName))
            {
                writer.WriteAttributeString(DisplayNameAttribute, this.DisplayName);
            }

            // An empty list writes no element at all. ReadXml then leaves that list empty, so the
            // round trip is the same.
            if (this._userList.Count > 0)
            {
                // user list
                writer.WriteStartElement(UserListTag);

                foreach (var user in this._userList)
                {
                    writer.WriteStartElement(UserTag);
                    // Each entry is an empty element holding only the name attribute. Example:
                    // <user name="a"/>.
                    writer.WriteAttributeString(UserNameAttribute, user);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            if (this._childUnitList.Count > 0)
            {
                // child unit list
                writer.WriteStartElement(ChildUnitListTag);

                foreach (var childUnit in this._childUnitList)
                {
                    writer.WriteStartElement(ChildUnitTag);
                    writer.WriteAttributeString(ChildUnitNameAttribute, childUnit);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Copies the dto to the system unit.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <exception cref="System.ArgumentNullException">unit</exception>
        public void CopyTo([NotNull] Unit unit)
        {
            // Unlike UserDto.CopyTo, this copies the name as well, so applying the dto can rename
            // the unit.
            if (unit == null) throw new ArgumentNullException("unit");

            if (this.Name != unit.Name)
            {
                // A null name in the dto is written through as null. There is no guard here like
                // the one in TextColumnDto.
                unit.Name = this.Name;
            }

            // A null display name clears the unit's display name.
            if (this.DisplayName != unit.DisplayName)
            {
                unit.DisplayName = this.DisplayName;
            }
        }

        /// <summary>
        /// Creates new instance of the dto from the system unit.
        /// </summary>
        /// <param name="unit">The unit.</param>
        /// <returns>
        /// The UnitDto.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">unit</exception>
        [NotNull]
        public static UnitDto CreateFrom([NotNull]Unit unit)
        {
            if (unit == null) throw new ArgumentNullException("unit");

            // Members are stored by name only. Restoring membership therefore relies on users and
            // child units being matched by name.
            var result = new UnitDto()
                             {
                                 Name = unit.Name,
                                 DisplayName = unit.DisplayName
                             };

            // Fills the user list from the unit. Callers that add the same users again change
            // nothing, because AddUser ignores duplicates.
            foreach (var user in unit.Users)
            {
                result.AddUser(user.Name);
            }

            foreach (var childUnit in unit.ChildUnits)
            {
                result.AddChildUnit(childUnit.Name);
            }

            return result;
        }
    }
}
