/*
 * Base for the grant and listpermissions commands. It turns parameter text into DataAction and
 * AccessLevel values, ignoring case, and returns null for words it does not know so each caller
 * can print its own error.
 */
using System;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Command executing with permissions.
  /// </summary>
  abstract class PermissionCommandBase : Command
  {
    /// <summary>
    /// Throws on null input. Otherwise it lower-cases the text, so "SELECT" or "Select" both give
    /// DataAction.Select. Any other word returns null.
    /// </summary>
    protected DataAction? GetDataAction(string dataActionStr)
    {
      if (dataActionStr == null)
        throw new ArgumentNullException("dataActionStr");

      dataActionStr = dataActionStr.ToLower();

      switch (dataActionStr)
      {
        case "select":
          return DataAction.Select;
        case "insert":
          return DataAction.Insert;
        case "update":
          return DataAction.Update;
        case "delete":
          return DataAction.Delete;
      }
      return null;
    }

    /// <summary>
    /// Throws on null input. It lower-cases the text and matches the six level names written as one
    /// word, for example "ChildAndParentUnits" gives AccessLevel.ChildAndParentUnits. Any other
    /// word returns null.
    /// </summary>
    protected AccessLevel? GetAccessLevel(string accessLevelStr)
    {
      if (accessLevelStr == null)
        throw new ArgumentNullException("accessLevelStr");

      accessLevelStr = accessLevelStr.ToLower();

      switch (accessLevelStr)
      {
        case "all":
          return AccessLevel.All;
        case "childandparentunits":
          return AccessLevel.ChildAndParentUnits;
        case "childunits":
          return AccessLevel.ChildUnits;
        case "parentunits":
          return AccessLevel.ParentUnits;
        case "unit":
          return AccessLevel.Unit;
        case "own":
          return AccessLevel.Own;
      }

      return null;
    }
  }
}
