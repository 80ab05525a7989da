/*
 * Describes a role by name and display name, together with two lists of names: the users that
 * belong to it and its child roles. WriteXml emits each non-empty list as a users or children
 * element of name-only items. ReadXml clears both lists and refills them through AddUser and
 * AddChildRole, so repeated names collapse to one. CreateFrom and CopyTo move only the two name
 * fields between a Role and the DTO, and neither touches the membership lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;

namespace Lormevex.Core.Dto
{
  public class RoleDto : DataTransferObject
  {

    public const string XmlTag = "role";
    public const string CurrentXmlSchemaVersion = "1";

    public const string NameAttribute = "name";
    public const string DisplayNameAttribute = "displayName";
    public const string UserListTag = "users";
    public const string UserTag = "user";
    public const string UserNameAttribute = "name";
    public const string ChildRoleListTag = "children";
    public const string ChildRoleTag = "role";
    public const string ChildRoleNameAttribute = "name";

    public string Name
    {
      get;
      set;
    }

    public string DisplayName
    {
      get;
      set;
    }

    /// <summary>
    /// The list compares names case-sensitively, so each distinct string appears once, in order of
    /// first addition.
    /// </summary>
    private readonly List<string> _userList = new List<string>();

    public void AddUser(string principalName)
    {
      if (principalName == null)
      {
        throw new ArgumentNullException("principalName");
      }

      if (!_userList.Contains(principalName))
      {
        _userList.Add(principalName);
      }
    }

    public void DeleteUser(string userName)
    {
      if (userName == null)
      {
        throw new ArgumentNullException("userName");
      }

      if (_userList.Contains(userName))
      {
        _userList.Remove(userName);
      }
    }

    /// <summary>
    /// Returns the live list, so adding through this collection skips the null and duplicate checks
    /// of AddUser.
    /// </summary>
    public ICollection<string> UserNames
    {
      get
      {
        return _userList;
      }
    }

    /// <summary>
    /// Child roles are held by name only; nothing here checks that a named role exists or that the
    /// names form no cycle.
    /// </summary>
    private readonly List<string> _childRoleList = new List<string>();

    public void AddChildRole(string roleName)
    {
      if (roleName == null)
      {
        throw new ArgumentNullException("roleName");
      }

      if (!_childRoleList.Contains(roleName))
      {
        _childRoleList.Add(roleName);
      }
    }

    public void DeleteChildRole(string roleName)
    {
      if (roleName == null)
      {
        throw new ArgumentNullException("roleName");
      }

      if (_childRoleList.Contains(roleName))
      {
        _childRoleList.Remove(roleName);
      }
    }

    public ICollection<string> ChildRoleNames
    {
      get
      {
        return _childRoleList;
      }
    }

    public override XmlSchema GetSchema()
    {
      return null;
    }

    public override void ReadXml(XmlReader reader)
    {
      if (reader == null)
      {
        throw new ArgumentNullException("reader");
      }

      reader.MoveToContent();

      // Check the schema version.
      string versionString = ReadStringAttribute(reader, "v");
      if (string.IsNullOrEmpty(versionString) || versionString == CurrentXmlSchemaVersion)
      {
        // Read the properties from the input.
        Name = ReadStringAttribute(reader, NameAttribute, true);
        DisplayName = ReadStringAttribute(reader, DisplayNameAttribute);

        // Start with a fresh list of children contained within this role.
        _userList.Clear();
        _childRoleList.Clear();

        // IsEmptyElement is taken before ReadStartElement because that call consumes <role/>
        // whole, leaving no end tag to read.
        bool isEmptyElement = reader.IsEmptyElement;
        reader.ReadStartElement(); // <role>
        if (!isEmptyElement)
        {
          // The users and children lists may appear in either order and more than once, and a
          // repeated list adds to the names already read. Any other element ends the loop, and the
          // reader must then be on </role>.
          while (reader.LocalName == UserListTag || reader.LocalName == ChildRoleListTag)
          {
            isEmptyElement = reader.IsEmptyElement;
            // The list's name is saved before ReadStartElement moves the reader to the first item.
            string tag = reader.LocalName;
            reader.ReadStartElement(); // <custom_tag_list>
            if (!isEmptyElement)
            {
              switch (tag)
              {
                case UserListTag:
                  while (reader.LocalName == UserTag)
                  {
                    // Each item's name is read before its start tag is consumed; an item must be
                    // empty or contain no elements, since its end tag is read straight away.
                    AddUser(ReadStringAttribute(reader, UserNameAttribute, true));
                    isEmptyElement = reader.IsEmptyElement;
                    reader.ReadStartElement(); // <user>
                    if (!isEmptyElement)
                    {
                      reader.ReadEndElement(); // </user>
                    }
                  }
                  break;
                case ChildRoleListTag:
                  // Items in children share the tag role with the DTO's own element; they are told
                  // apart only by being nested inside the children list.
                  while (reader.LocalName == ChildRoleTag)
                  {
                    AddChildRole(ReadStringAttribute(reader, ChildRoleNameAttribute, true));
                    isEmptyElement = reader.IsEmptyElement;
                    reader.ReadStartElement(); // <role>
                    if (!isEmptyElement)
                    {
                      reader.ReadEndElement(); // </role>
                    }
                  }
                  break;
              }
              reader.ReadEndElement(); // </custom_tag_list>
            }
          }
          reader.ReadEndElement(); // </role>
        }
      }
      else
      {
        throw new ArgumentException(string.Format(
          "The specified xml schema version is not supported (node = {0}, version = {1}).",
                reader.Name,
                versionString));
      }
    }

    public override void WriteXml(XmlWriter writer)
    {
      if (writer == null)
      {
        throw new ArgumentNullException("writer");
      }

      writer.WriteStartElement(XmlTag);

      // Write the schema version.
      writer.WriteAttributeString("v", CurrentXmlSchemaVersion);

      // Write the attributes.
      if (!string.IsNullOrEmpty(Name))
      {
        writer.WriteAttributeString(NameAttribute, Name);
      }
      if (!string.IsNullOrEmpty(DisplayName))
      {
        writer.WriteAttributeString(DisplayNameAttribute, DisplayName);
      }

      // Write the elements.
      if (_userList.Count > 0)
      {
        // A role with no users or children writes neither list, which reads back as two empty
        // lists.
        writer.WriteStartElement(UserListTag);
        foreach (string principalName in _userList)
        {
          writer.WriteStartElement(UserTag);
          writer.WriteAttributeString(UserNameAttribute, principalName);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }

      if (_childRoleList.Count > 0)
      {
        writer.WriteStartElement(ChildRoleListTag);
        foreach (string roleName in _childRoleList)
        {
          writer.WriteStartElement(ChildRoleTag);
          writer.WriteAttributeString(ChildRoleNameAttribute, roleName);
          writer.WriteEndElement();
        }
        writer.WriteEndElement();
      }

      writer.WriteEndElement();
    }

    public void CopyTo(Role role)
    {
      if (role == null)
      {
        throw new ArgumentNullException("role");
      }

      // Only the display name is copied; the role's name, users and child roles are left as they
      // are. Assignment happens only when the value differs, so an unchanged name causes no setter
      // call.
      if (DisplayName != role.DisplayName)
      {
        role.DisplayName = DisplayName;
      }
    }

    public static RoleDto CreateFrom(Role role)
    {
      if (role == null)
      {
        throw new ArgumentNullException("role");
      }

      RoleDto dto = new RoleDto
      {
        Name = role.Name,
        DisplayName = role.DisplayName,
      };
      return dto;
    }
  }
}
