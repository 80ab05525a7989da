/*
 * Implements listroles, which prints every role in the current domain in name order, followed by
 * one blank line. It requires a current domain and the CanChangeSecurity right. When the all
 * option is present, a role with a non-empty display name prints as "name (display name)".
 */
using System;
using System.Linq;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Command for showing roles.
  /// </summary>
  internal class ListRolesCommand : Command
  {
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
      get { return "listroles"; }
    }

    public override string Description
    {
      get { return Messages.ListRolesCommandDescription; }
    }

    public override string FullDescription
    {
      get { return Messages.ListRolesCommandFullDescription; }
    }

    public override void Execute(CommandExecutionContext context)
    {
      var currentDomain = context.CurrentDomain;

      // Returns without any message when there is no current domain.
      if (currentDomain == null)
        return;

      if (!currentDomain.CurrentUser.CanChangeSecurity)
      {
        Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
        return;
      }

      foreach (var role in currentDomain.Roles.OrderBy(r => r.Name))
      {
        // Only the presence of the all option is checked; its value is ignored.
        if (context.GetParameterByName(DisplayAllOptionParameter, DisplayAllOptionShortParameter) != null)
        {
          if (!string.IsNullOrEmpty(role.DisplayName))
            Console.WriteLine("{0} ({1})", role.Name, role.DisplayName);
          else
            Console.WriteLine(role.Name);
        }
        else
          Console.WriteLine(role.Name);
      }

      Console.WriteLine();
    }
  }
}
