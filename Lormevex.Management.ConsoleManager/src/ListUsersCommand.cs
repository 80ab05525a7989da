/*
 * Implements listusers, which prints every user in the current domain in name order, then a blank
 * line. It requires no security right. With the all option present, a user with a non-empty
 * display name prints as "name (display name)".
 */
using System;
using System.Linq;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Command for showing users.
  /// </summary>
  internal class ListUsersCommand : Command
  {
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
      get { return "listusers"; }
    }

    public override String Description
    {
      get { return Messages.ListUsersCommandDescription; }
    }

    public override String FullDescription
    {
      get { return Messages.ListUsersCommandFullDescription; }
    }

    public override void Execute(CommandExecutionContext context)
    {
      var currentDomain = context.CurrentDomain;
      if (currentDomain == null)
        return;

      // Users are ordered by Name directly, with no null substitution.
      foreach (var user in currentDomain.Users.OrderBy(u => u.Name))
      {
        // Only the presence of the all option is checked; its value is ignored.
        if (context.GetParameterByName(DisplayAllOptionParameter, DisplayAllOptionShortParameter) != null)
        {
          if (!string.IsNullOrEmpty(user.DisplayName))
            Console.WriteLine("{0} ({1})", user.Name, user.DisplayName);
          else
            Console.WriteLine(user.Name);
        }
        else
          Console.WriteLine(user.Name);
      }

      Console.WriteLine();
    }
  }
}
