/*
 * Holds a whole backup in memory and converts it to and from one XML element. The root carries the
 * creation attributes, followed by optional list elements for tables, users, roles and units and
 * an optional options element. Each item is read and written by its own DTO, so this class only
 * walks the wrapper elements and hands the reader or writer down. ReadXml clears all four lists
 * and the options before filling them, so one instance can be read into more than once. The Add
 * methods keep each list free of repeats, and the Delete methods remove an item only if it is
 * present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Security.Principal;

namespace Lormevex.Core.Dto
{
  public class BackupDto : DataTransferObject
  {

    public const string XmlTag = "backup";
    public const string CurrentXmlSchemaVersion = "1";

    public const string CreatedOnAttribute = "createdOn";
    public const string CreatedByAttribute = "createdBy";

    public const string UserListTag = "users";
    public const string UnitListTag = "units";
    public const string RoleListTag = "roles";
    public const string TableListTag = "tables";

    public DateTime? CreatedOn
    {
      get;
      set;
    }

    public string CreatedBy
    {
      get;
      set;
    }

    public DomainOptionsDto Options
    {
      get;
      set;
    }

    /// <summary>
    /// Returns the live list, so items added through this collection skip the null and duplicate
    /// checks that AddTable applies.
    /// </summary>
    public ICollection<TableDto> Tables
    {
      get
      {
        return _tables;
      }
    }

    /// <summary>
    /// Contains uses the list's equality check for TableDto, so an item already present is not
    /// added a second time; ReadXml relies on this method for every parsed table.
    /// </summary>
    public void AddTable(TableDto table)
    {
      if (table == null)
      {
        throw new ArgumentNullException("table");
      }

      if (!_tables.Contains(table))
      {
        _tables.Add(table);
      }
    }

    /// <summary>
    /// Since AddTable never stores a repeat, removing the first match removes the item entirely; a
    /// missing item is ignored rather than reported.
    /// </summary>
    public void DeleteTable(TableDto table)
    {
      if (table == null)
      {
        throw new ArgumentNullException("table");
      }

      if (_tables.Contains(table))
      {
        _tables.Remove(table);
      }
    }

    public ICollection<UserDto> Users
    {
      get
      {
        return _users;
      }
    }

    public void AddUser(UserDto user)
    {
      if (user == null)
      {
        throw new ArgumentNullException("user");
      }

      if (!_users.Contains(user))
      {
        _users.Add(user);
      }
    }

    public void DeleteUser(UserDto user)
    {
      if (user == null)
      {
        throw new ArgumentNullException("user");
      }

      if (_users.Contains(user))
      {
        _users.Remove(user);
      }
    }

    public ICollection<UnitDto> Units
    {
      get
      {
        return _units;
      }
    }

    public void AddUnit(UnitDto unit)
    {
      if (unit == null)
      {
        throw new ArgumentNullException("unit");
      }

      if (!_units.Contains(unit))
      {
        _units.Add(unit);
      }
    }

    public void DeleteUnit(UnitDto unit)
    {
      if (unit == null)
      {
        throw new ArgumentNullException("unit");
      }

      if (_units.Contains(unit))
      {
        _units.Remove(unit);
      }
    }

    public ICollection<RoleDto> Roles
    {
      get
      {
        return _roles;
      }
    }

    public void AddRole(RoleDto role)
    {
      if (role == null)
      {
        throw new ArgumentNullException("role");
      }

      if (!_roles.Contains(role))
      {
        _roles.Add(role);
      }
    }

    public void DeleteRole(RoleDto role)
    {
      if (role == null)
      {
        throw new ArgumentNullException("role");
      }

      if (_roles.Contains(role))
      {
        _roles.Remove(role);
      }
    }

    public override XmlSchema GetSchema()
    {
      return null;
    }

    /// <summary>
    /// Expects the reader at or before a backup element. A missing or empty v attribute is treated
    /// as the current version, and any other value throws ArgumentException naming the node and
    /// version. The root's attributes must be read before ReadStartElement, because that call moves
    /// the reader past the start tag.
    /// </summary>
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
        // Read the creation info.
        CreatedBy = ReadStringAttribute(reader, CreatedByAttribute);
        CreatedOn = ReadDateTimeAttribute(reader, CreatedOnAttribute);

        // Start with a fresh list of the data contained within this backup.
        _tables.Clear();
        _units.Clear();
        _roles.Clear();
        _users.Clear();
        Options = null;

        // IsEmptyElement must be captured before ReadStartElement: for <backup/> that call
        // consumes the whole element, no end tag follows, and calling ReadEndElement would fail.
        bool isEmptyElement = reader.IsEmptyElement;
        reader.ReadStartElement(); // <backup>
        if (!isEmptyElement)
        {
          // Read the content of this backup.
          while (reader.LocalName == TableListTag ||
            reader.LocalName == UnitListTag ||
            reader.LocalName == RoleListTag ||
            reader.LocalName == UserListTag ||
            reader.LocalName == DomainOptionsDto.XmlTag)
          {
            // Children may come in any order and may repeat. A repeated list appends to what was
            // already read, while a later options element replaces an earlier one. The first
            // element with any other name ends the loop, after which ReadEndElement throws
            // XmlException unless the reader sits on </backup>.
            if (reader.LocalName == TableListTag ||
              reader.LocalName == UnitListTag ||
              reader.LocalName == RoleListTag ||
              reader.LocalName == UserListTag)
            {
              // The tag is saved before ReadStartElement moves the reader onto the first child,
              // whose LocalName would no longer identify the list.
              string tag = reader.LocalName;
              isEmptyElement = reader.IsEmptyElement;
              reader.ReadStartElement(); // <custom_tag_list>
              if (!isEmptyElement)
              {
                switch (tag)
                {
                  case TableListTag:
                    // Each child's ReadXml must consume its whole element so the reader lands on
                    // the next sibling; the loop ends at the first element not named table,
                    // normally the list's end tag.
                    while (reader.LocalName == "table")
                    {
                      TableDto table = new TableDto();
                      table.ReadXml(reader);
                      AddTable(table);
                    }
                    break;
                  case UnitListTag:
                    while (reader.LocalName == "unit")
                    {
                      UnitDto unit = new UnitDto();
                      unit.ReadXml(reader);
                      AddUnit(unit);
                    }
                    break;
                  case RoleListTag:
                    while (reader.LocalName == RoleDto.XmlTag)
                    {
                      RoleDto role = new RoleDto();
                      role.ReadXml(reader);
                      AddRole(role);
                    }
                    break;
                  case UserListTag:
                    while (reader.LocalName == "user")
                    {
                      UserDto user = new UserDto();
                      user.ReadXml(reader);
                      AddUser(user);
                    }
                    break;
                }
                reader.ReadEndElement(); // </custom_tag_list>
              }
            }
            else
            {
              switch (reader.LocalName)
              {
                case DomainOptionsDto.XmlTag:
                  DomainOptionsDto options = new DomainOptionsDto();
                  options.ReadXml(reader);
                  Options = options;
                  break;
              }
            }
          }
          reader.ReadEndElement(); // </backup>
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

      // Output order is fixed as tables, users, roles, units, options, and the reader accepts this
      // order along with any other. Empty lists and a null Options produce no element at all, so
      // they read back as empty and null.
      writer.WriteStartElement(XmlTag);
      writer.WriteAttributeString("v", CurrentXmlSchemaVersion);
      if (!string.IsNullOrEmpty(CreatedBy))
      {
        writer.WriteAttributeString(CreatedByAttribute, CreatedBy);
      }
      if (CreatedOn != null)
      {
        // The invariant culture keeps the date text independent of the machine's regional
        // settings; this default pattern carries whole seconds only.
        writer.WriteAttributeString(CreatedOnAttribute, CreatedOn.Value.ToString(CultureInfo.InvariantCulture));
      }

      if (_tables.Count > 0)
      {
        writer.WriteStartElement(TableListTag);
        foreach (TableDto table in _tables)
        {
          table.WriteXml(writer);
        }
        writer.WriteEndElement();
      }

      if (_users.Count > 0)
      {
        writer.WriteStartElement(UserListTag);
        foreach (UserDto user in _users)
        {
          user.WriteXml(writer);
        }
        writer.WriteEndElement();
      }

      if (_roles.Count > 0)
      {
        writer.WriteStartElement(RoleListTag);
        foreach (RoleDto role in _roles)
        {
          role.WriteXml(writer);
        }
        writer.WriteEndElement();
      }

      if (_units.Count > 0)
      {
        writer.WriteStartElement(UnitListTag);
        foreach (UnitDto unit in _units)
        {
          unit.WriteXml(writer);
        }
        writer.WriteEndElement();
      }

      if (Options != null)
      {
        Options.WriteXml(writer);
      }

      writer.WriteEndElement();
    }

    /// <summary>
    /// The four lists are created once and never replaced, so references returned by the collection
    /// properties stay valid after ReadXml clears and refills them.
    /// </summary>
    private readonly List<UserDto> _users = new List<UserDto>();
    private readonly List<UnitDto> _units = new List<UnitDto>();
    private readonly List<RoleDto> _roles = new List<RoleDto>();
    private readonly List<TableDto> _tables = new List<TableDto>();
  }
}
