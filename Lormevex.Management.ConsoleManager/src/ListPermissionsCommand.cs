/*
 * Implements the listpermissions console command, which prints table permissions, optionally
 * filtered by principal, table, data action and access level. Execute requires a current domain
 * and the CanChangeSecurity right. It parses and checks every filter up front, so a bad value
 * prints an error before any permission is listed. With a table name, only that table's
 * permissions print. Otherwise each domain table prints as a header line, followed by its indented
 * permissions and a blank line. It does not call base.Execute and has no DbException handler.
 */
using System;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Command for showing current permissions.
  /// </summary>
  internal class ListPermissionsCommand : PermissionCommandBase
  {
    /// <summary>
    /// Principal name filter.
    /// </summary>
    public const string PrincipalNameParameter = "principal";

    /// <summary>
    /// Principal name filter.
    /// </summary>
    public const string PrincipalNameShortParameter = "p";

    /// <summary>
    /// Table name filter.
    /// </summary>
    public const string TableNameParameter = "table";

    /// <summary>
    /// Table name filter.
    /// </summary>
    public const string TableNameShortParameter = "t";

    /// <summary>
    /// DataAction filter.
    /// </summary>
    public const string DataActionParameter = "action";

    /// <summary>
    /// DataAction filter.
    /// </summary>
    public const string DataActionShortParameter = "a";

    /// <summary>
    /// AccessLevel filter.
    /// </summary>
    public const string AccessLevelParameter = "level";

    /// <summary>
    /// AccessLevel filter.
    /// </summary>
    public const string AccessLevelShortParameter = "l";
    
    /// <summary>
    /// Display option.
    /// </summary>
    public const string DisplayAllOptionParameter = "all";

    /// <summary>
    /// Display option.
    /// </summary>
    public const string DisplayAllOptionShortParameter = "i";

    public override string Name
    {
      get { return "listpermissions"; }
    }

    public override string Description
    {
      get { return Messages.ListPermissionsCommandDescription; }
    }

    public override string FullDescription
    {
      get { return Messages.ListPermissionsCommandFullDescription; }
    }

    public override void Execute(CommandExecutionContext context)
    {
      var currentDomain = context.CurrentDomain;

      if (currentDomain == null)
        return;

      if (!currentDomain.CurrentUser.CanChangeSecurity)
      {
        Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
        return;
      }

      // Null means no action filter. It is set only when the action parameter is present and
      // parses.
      DataAction? dataAction = null;

      if (context.ParameterValueIsNotEmpty(DataActionParameter, DataActionShortParameter))
      {
        dataAction = GetDataAction(context.GetParameterValue(DataActionParameter, DataActionShortParameter));
				if(dataAction == null)
        {
          Console.WriteLine(Messages.DataActionWrongValueError);
          return;
        }
      }

      AccessLevel? accessLevel = null;

      if (context.ParameterValueIsNotEmpty(AccessLevelParameter, AccessLevelShortParameter))
      {
        accessLevel = GetAccessLevel(context.GetParameterValue(AccessLevelParameter, AccessLevelShortParameter));

        if (accessLevel == null)
        {
          Console.WriteLine(Messages.AccessLevelWrongFormatError);
          return;
        }
      }

      // Null means no principal filter. GetPrincipal is used only to reject unknown names;
      // filtering later compares permission principals by this name.
      string principalName = null;

      if (context.ParameterValueIsNotEmpty(PrincipalNameParameter, PrincipalNameShortParameter))
      {
        principalName = context.GetParameterValue(PrincipalNameParameter, PrincipalNameShortParameter);

        var principal = currentDomain.GetPrincipal(principalName);

        if (principal == null)
        {
          Console.WriteLine(Messages.CannotFindPrincipalError, principalName);
          return;
        }
      }
      
      // With a named table, permissions print flat, with no header and no indentation.
      if (context.ParameterValueIsNotEmpty(TableNameParameter, TableNameShortParameter))
      {
        var tableName = context.GetParameterValue(TableNameParameter, TableNameShortParameter);
        var table = currentDomain.GetTable(tableName);

        if (table == null)
        {
          Console.WriteLine(Messages.CannotFindTableError, tableName);
          return;
        }

        DisplayTablePermissions(table, principalName, dataAction, accessLevel);
      }
      else
        foreach (var table in currentDomain.Tables)
        {
          // The all option is checked only for presence; its value is ignored. A table with a
          // display name then prints as, for example, "Orders (Customer orders)".
          if (context.GetParameterByName(DisplayAllOptionParameter, DisplayAllOptionShortParameter) != null && !string.IsNullOrEmpty(table.DisplayName))
            Console.WriteLine("{0} ({1})", table.Name, table.DisplayName);
          else
            Console.WriteLine(table.Name);
          // Passing true indents each permission five spaces under the table header.
          DisplayTablePermissions(table, principalName, dataAction, accessLevel, true);
          Console.WriteLine();
        }
    }

    /// <summary>
    /// Walks the table's permissions and skips any that fail a non-null filter; a null filter lets
    /// everything through. Each remaining permission prints as "principal: action level", for
    /// example "     bob: Select All" when indented.
    /// </summary>
    private void DisplayTablePermissions(Table table, string principalNameFilter, DataAction? dataActionFilter, AccessLevel? accessLevelFilter, bool needOffset = false)
    {
      foreach (var permission in table.Permissions)
      {
        if (principalNameFilter != null && permission.Principal.Name != principalNameFilter)
          continue;
        
        if (dataActionFilter.HasValue && permission.DataAction != dataActionFilter)
          continue;
		    // With a filter set, this is a lifted comparison of the two access level values.
		    if (accessLevelFilter != null && permission.AccessLevel != accessLevelFilter)
          continue;

        Console.WriteLine("{0}{1}: {2} {3}", needOffset ? "     " : string.Empty, permission.Principal.Name, permission.DataAction, permission.AccessLevel);
      }
    }
  }
}
