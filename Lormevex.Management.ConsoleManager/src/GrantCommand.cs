/*
 * Implements the grant console command, which gives a principal table permissions for one or more
 * data actions at a chosen access level. Execute checks the current domain and the
 * CanChangeSecurity right. It then builds the target tables, principal, actions and level from
 * optional parameters, each with a default: every table in the domain, the current user, all four
 * actions, and AccessLevel.All. Action and level text are parsed by GetDataAction and
 * GetAccessLevel from PermissionCommandBase. Every table and action pair is then reconciled
 * against that table's existing permissions under one DbException handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Command for granting table permissions.
  /// </summary>
  internal class GrantCommand : PermissionCommandBase
  {
    /// <summary>
    /// Table name.
    /// </summary>
    public const string TableNameParameter = "table";

    /// <summary>
    /// Table name.
    /// </summary>
    public const string TableNameShortParameter = "t";

    /// <summary>
    /// Principal name.
    /// </summary>
    public const string PrincipalNameParameter = "principal";

    /// <summary>
    /// Principal name.
    /// </summary>
    public const string PrincipalNameShortParameter = "p";

    /// <summary>
    /// Data action.
    /// </summary>
    public const string DataActionParameter = "action";

    /// <summary>
    /// Data action.
    /// </summary>
    public const string DataActionShortParameter = "a";

    /// <summary>
    /// Access level.
    /// </summary>
    public const string AccessLevelParameter = "level";

    /// <summary>
    /// Access level.
    /// </summary>
    public const string AccessLevelShortParameter = "l";

    public override string Name
    {
      get { return "grant"; }
    }

    public override string Description
    {
      get { return Messages.GrantCommandDescription; }
    }

    public override string FullDescription
    {
      get { return Messages.GrantCommandFullDescription; }
    }

    public override void Execute(CommandExecutionContext context)
    {
      base.Execute(context);

      var currentDomain = context.CurrentDomain;

      if (currentDomain == null)
        return;

      if (!currentDomain.CurrentUser.CanChangeSecurity)
      {
        Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
        return;
      }

      // Holds either the single named table or every table in the domain. An unknown table name
      // stops the command before anything is granted.
      var tables = new List<Table>();

      if (context.ParameterValueIsNotEmpty(TableNameParameter, TableNameShortParameter))
      {
        var tableName = context.GetParameterValue(TableNameParameter, TableNameShortParameter);
        var table = currentDomain.GetTable(tableName);

        if (table == null)
        {
          Console.WriteLine(Messages.CannotFindTableError, tableName);
          return;
        }

        tables.Add(table);
      }
      else
        tables.AddRange(currentDomain.Tables);

      // With no principal parameter, the grant applies to the logged-in user.
      IPrincipal targetPrincipal = currentDomain.CurrentUser;

      if (context.ParameterValueIsNotEmpty(PrincipalNameParameter, PrincipalNameShortParameter))
      {
        var principalName = context.GetParameterValue(PrincipalNameParameter, PrincipalNameShortParameter);

      	var principal = currentDomain.GetPrincipal(principalName);

        if (principal == null)
        {
          Console.WriteLine(Messages.CannotFindPrincipalError, principalName);
          return;
        }

      	targetPrincipal = principal;
      }

      var dataActions = new List<DataAction>();

      if (context.ParameterValueIsNotEmpty(DataActionParameter, DataActionShortParameter))
      {
        // An unrecognised action word such as "drop" comes back as null and stops the command
        // before any change.
        var dataAction = GetDataAction(context.GetParameterValue(DataActionParameter, DataActionShortParameter));
				if(dataAction != null)
      		dataActions.Add(dataAction.Value);
				else
        {
          Console.WriteLine(Messages.DataActionWrongValueError);
          return;
        }
      }
      else
      {
        // With no action parameter, all four actions are granted. One call can therefore create up
        // to four permissions per table.
        dataActions.Add(DataAction.Select);
        dataActions.Add(DataAction.Insert);
        dataActions.Add(DataAction.Update);
        dataActions.Add(DataAction.Delete);
      }

      // This is the level used when no level parameter is given.
      var targetAccessLevel = AccessLevel.All;

      if (context.ParameterValueIsNotEmpty(AccessLevelParameter, AccessLevelShortParameter))
      {
        var accessLevel = GetAccessLevel(context.GetParameterValue(AccessLevelParameter, AccessLevelShortParameter));
        if (accessLevel.HasValue)
        	targetAccessLevel = accessLevel.Value;
				else
        {
          Console.WriteLine(Messages.AccessLevelWrongFormatError);
          return;
        }
      }

      try
      {
        foreach (var table in tables)
          foreach (var dataAction in dataActions)
          {
            // An existing permission is matched by principal name and action only, so its level
            // can be compared below.
            var permission = table.Permissions.FirstOrDefault(p => p.Principal.Name == targetPrincipal.Name && p.DataAction == dataAction);

            // There are three cases. With no matching permission, a new one is granted. With a
            // different level, the old permission is deleted and regranted. With the same level,
            // nothing happens, so repeating the same grant changes nothing. Example: an existing
            // Select at Own with All requested is deleted and granted again at All.
            if (permission == null)
              table.Grant(targetPrincipal, dataAction, targetAccessLevel);
            else if (permission.AccessLevel !=  targetAccessLevel)
            {
              // If Grant then throws a DbException, the old permission is already deleted, and
              // pairs handled earlier in the loop stay applied.
              permission.Delete();
              table.Grant(targetPrincipal, dataAction, targetAccessLevel);
            }
          }
      }
      catch (System.Data.Common.DbException exception)
      {
        // A database error prints its message and a blank line and skips the completion message.
        Console.WriteLine(exception.Message);
        Console.WriteLine();
        return;
      }

      Console.WriteLine(Messages.CommandCompletedMessage);
    }
  }
}
