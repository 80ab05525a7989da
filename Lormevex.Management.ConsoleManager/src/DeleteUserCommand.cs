/*
 * Implements the deleteuser console command. It either takes a user out of a named role and/or
 * unit, or deletes the user outright when neither of those is given. Execute first checks three
 * things before touching anything: the required user parameter, the active domain, and the current
 * user's CanChangeSecurity right. It then resolves the user, and any role or unit, by name through
 * the domain. A missing user, role or unit prints an error and stops. A DbException raised while
 * changing data prints its message and skips the completion message.
 */
using System;
using System.Linq;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Command for deleting user.
  /// </summary>
  internal class DeleteUserCommand : Command
  {
    /// <summary>
    /// Deletion user name.
    /// </summary>
    public const string UserNameParameter = "user";

    /// <summary>
    /// Deletion user name.
    /// </summary>
    public const string UserNameShortParameter = "u";

    /// <summary>
    /// Parent role.
    /// </summary>
    public const string RoleNameParameter = "parentrole";

    /// <summary>
    /// Parent role.
    /// </summary>
    public const string RoleNameShortParameter = "pr";

    /// <summary>
    /// Parent unit.
    /// </summary>
    public const string UnitNameParameter = "parentunit";

    /// <summary>
    /// Parent unit.
    /// </summary>
    public const string UnitNameShortParameter = "pu";

    public override String Name
    {
      get { return "deleteuser"; }
    }

    public override String Description
    {
      get { return Messages.DeleteUserCommandDescription; }
    }

    public override String FullDescription
    {
      get { return Messages.DeleteUserCommandFullDescription; }
    }

    public override void Execute(CommandExecutionContext context)
    {
      base.Execute(context);
      if (!context.ParameterValueIsNotEmpty(UserNameParameter, UserNameShortParameter))
      {
        Console.WriteLine(Messages.DeleteUserCommandNotAllParametersSpecified);
        return;
      }

      var currentDomain = context.CurrentDomain;

      // Returns without printing anything when there is no current domain.
      if (currentDomain == null)
        return;

      if (!currentDomain.CurrentUser.CanChangeSecurity)
      {
        Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
        return;
      }

      var userName = context.GetParameterValue(UserNameParameter, UserNameShortParameter);

      try
      {
        var user = currentDomain.GetUser(userName);

        if (user == null)
        {
          Console.WriteLine(Messages.CannotFindUserError, userName);
          return;
        }

        // The role step runs before the unit lookup. If the unit name is then not found, the role
        // exclusion already done stays in place and the command stops with the unit error.
        if (context.ParameterValueIsNotEmpty(RoleNameParameter, RoleNameShortParameter))
        {
          var roleName = context.GetParameterValue(RoleNameParameter, RoleNameShortParameter);
          // Exclude from specified role.
          var role = currentDomain.GetRole(roleName);

          if (role == null)
          {
            Console.WriteLine(Messages.CannotFindRoleError, roleName);
            return;
          }

          // The user is removed only if they are a member. A user outside the role is left alone
          // and the command still reports completion.
          if (role.ContainsUser(user))
            role.RemoveUser(user);
        }

        if (context.ParameterValueIsNotEmpty(UnitNameParameter, UnitNameShortParameter))
        {
          var unitName = context.GetParameterValue(UnitNameParameter, UnitNameShortParameter);
          var unit = currentDomain.GetUnit(unitName);

          if (unit == null)
          {
            Console.WriteLine(Messages.CannotFindUnitError, unitName);
            return;
          }

          // Unit membership is matched by user name here, not through a ContainsUser call as for
          // roles.
          if (unit.Users.Any(u => u.Name == user.Name))
            unit.RemoveUser(user);
        }

        // The account is deleted only when neither parentrole nor parentunit was given. For
        // example, giving user plus parentrole only excludes that user from the role and keeps the
        // account.
        if (!context.ParameterValueIsNotEmpty(UnitNameParameter, UnitNameShortParameter) &&
            !context.ParameterValueIsNotEmpty(RoleNameParameter, RoleNameShortParameter))
          // Delete user.
          user.Delete();
      }
      catch (System.Data.Common.DbException exception)
      {
        Console.WriteLine(exception.Message);
        Console.WriteLine();
        return;
      }

      Console.WriteLine(Messages.CommandCompletedMessage);
    }
  }
}
