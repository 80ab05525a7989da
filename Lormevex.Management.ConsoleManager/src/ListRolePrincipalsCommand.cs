/*
 * Implements listroleprincipals, which prints the principals of one named role or, without a role
 * name, of every role in name order. Execute checks the current domain and the CanChangeSecurity
 * right, then does the lookups inside a DbException handler that prints the error message.
 * DisplayRolePrincipals prints each principal sorted by name. It adds the display name in
 * parentheses when the all option is present and the display name is not empty. No completion
 * message is printed.
 */
using System;
using System.Linq;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Command for showing role principals.
  /// </summary>
  internal class ListRolePrincipalsCommand : Command
  {
    /// <summary>
    /// Role name.
    /// </summary>
    public const string RoleNameParameter = "role";

    /// <summary>
    /// Role name.
    /// </summary>
    public const string RoleNameShortParameter = "r";


    /// <summary>
    /// Display option.
    /// </summary>
    public const string DisplayAllOptionParameter = "all";

    /// <summary>
    /// Display option.
    /// </summary>
    public const string DisplayAllOptionShortParameter = "i";

    public override String Name
    {
      get { return "listroleprincipals"; }
    }

    public override String Description
    {
      get { return Messages.ListRolePrincipalsCommandDescription; }
    }

    public override String FullDescription
    {
      get { return Messages.ListRolePrincipalsCommandFullDescription; }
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
      
      try
      {
        // A named role's principals print with no header line and no indentation.
        if (context.ParameterValueIsNotEmpty(RoleNameParameter, RoleNameShortParameter))
        {
          var roleName = context.GetParameterValue(RoleNameParameter, RoleNameShortParameter);
          var role = currentDomain.GetRole(roleName);

          if (role == null)
          {
            Console.WriteLine(Messages.CannotFindRoleError, roleName);
            return;
          }

          DisplayRolePrincipals(context, role);
        }
        else
        {
          // Each role prints a header line, then its principals indented five spaces, then a blank
          // line.
          foreach (var role in currentDomain.Roles.OrderBy(r => r.Name))
          {
            // The all option counts only by its presence; the display name is added only when it
            // is not empty.
            if (context.GetParameterByName(DisplayAllOptionParameter, DisplayAllOptionShortParameter) != null && !string.IsNullOrEmpty(role.DisplayName))
              Console.WriteLine("{0} ({1})", role.Name, role.DisplayName);
            else
              Console.WriteLine(role.Name);
            DisplayRolePrincipals(context, role, true);
            Console.WriteLine();
          }
        }
      }
      catch (System.Data.Common.DbException exception)
      {
        Console.WriteLine(exception.Message);
        Console.WriteLine();
      }
    }

    /// <summary>
    /// Reads the all option from the context itself, so callers pass only the role and whether to
    /// indent. displayOffset adds a five-space prefix to each line.
    /// </summary>
    private static void DisplayRolePrincipals(CommandExecutionContext context, Role role, bool displayOffset = false)
    {
      foreach (var principal in role.Principals.OrderBy(p => p.Name))
      {
        if (context.GetParameterByName(DisplayAllOptionParameter, DisplayAllOptionShortParameter) != null && !string.IsNullOrEmpty(principal.DisplayName))
          Console.WriteLine("{0}{1} ({2})", displayOffset ? "     " : string.Empty, principal.Name, principal.DisplayName);
        else
          Console.WriteLine("{0}{1}", displayOffset ? "     " : string.Empty, principal.Name);
      }
    }
  }
}
