/*
 * Implements listunitusers, which prints the users of one named unit or, without a unit name, of
 * every unit in the domain. It needs only a current domain, not the CanChangeSecurity right. The
 * work runs inside a DbException handler that prints the error message. DisplayUnitUsers lists
 * users sorted by name, optionally indented five spaces, and adds display names when the all
 * option is present.
 */
using System;
using System.Linq;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Command for showing unit users.
  /// </summary>
  internal class ListUnitUsersCommand : Command
  {
    /// <summary>
    /// Unit name.
    /// </summary>
    public const string UnitNameParameter = "unit";

    /// <summary>
    /// Unit name.
    /// </summary>
    public const string UnitNameShortParameter = "u";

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
      get { return "listunitusers"; }
    }

    public override String Description
    {
      get { return Messages.ListUnitUsersCommandDescription; }
    }

    public override String FullDescription
    {
      get { return Messages.ListUnitUsersCommandFullDescription; }
    }

    public override void Execute(CommandExecutionContext context)
    {
      base.Execute(context);

      var currentDomain = context.CurrentDomain;

      if (currentDomain == null)
        return;

      try
      {
        if (context.ParameterValueIsNotEmpty(UnitNameParameter, UnitNameShortParameter))
        {
          var unitName = context.GetParameterValue(UnitNameParameter, UnitNameShortParameter);
          var unit = currentDomain.GetUnit(unitName);

          if (unit == null)
          {
            Console.WriteLine(Messages.CannotFindUnitError, unitName);
            return;
          }

          // A named unit's users print with no header line and no indentation.
          DisplayUnitUsers(context, unit);
        }
        else
        {
          // Units with a null name are sorted as empty strings, so they come first. Each unit then
          // prints a header, its indented users and a blank line.
          foreach (var unit in currentDomain.Units.OrderBy(u => u.Name ?? string.Empty))
          {
            if (context.GetParameterByName(DisplayAllOptionParameter, DisplayAllOptionShortParameter) != null && !string.IsNullOrEmpty(unit.DisplayName))
              Console.WriteLine("{0} ({1})", unit.Name, unit.DisplayName);            
            else
              Console.WriteLine(unit.Name);
            DisplayUnitUsers(context, unit, true);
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
    /// Users are ordered by Name directly, without a null substitution. The all option is read from
    /// the context and counts only by its presence. It adds the display name only when that name is
    /// not empty.
    /// </summary>
    private static void DisplayUnitUsers(CommandExecutionContext context, Unit unit, bool displayOffset = false)
    {
      foreach (var user in unit.Users.OrderBy(u => u.Name))
      {
        if (context.GetParameterByName(DisplayAllOptionParameter, DisplayAllOptionShortParameter) != null && !string.IsNullOrEmpty(user.DisplayName))
          Console.WriteLine("{0}{1} ({2})", displayOffset ? "     " : string.Empty, user.Name, user.DisplayName);
        else
          Console.WriteLine("{0}{1}", displayOffset ? "     " : string.Empty, user.Name);
      }
    }
  }
}
