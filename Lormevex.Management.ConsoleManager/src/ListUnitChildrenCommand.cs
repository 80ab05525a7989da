/*
 * Implements listunitchildren, which prints the child units of one named unit or, without a unit
 * name, of every unit in the domain. It needs only a current domain, not the CanChangeSecurity
 * right. The work runs inside a DbException handler that prints the error message.
 * DisplayUnitChildren lists children sorted by name, optionally indented five spaces, and adds
 * display names when the all option is present.
 */
using System;
using System.Linq;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Command for showing unit children.
  /// </summary>
  internal class ListUnitChildrenCommand : Command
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

    public override string Name
    {
      get { return "listunitchildren"; }
    }

    public override string Description
    {
      get { return Messages.ListUnitChildrenCommandDescription; }
    }

    public override string FullDescription
    {
      get { return Messages.ListUnitChildrenCommandFullDescription; }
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

          // A named unit's children print with no header line and no indentation.
          DisplayUnitChildren(context, unit);
        }
        else
        {
          // Units with a null name are sorted as empty strings, so they come first.
          foreach (var unit in currentDomain.Units.OrderBy(u => u.Name ?? string.Empty))
          {
            if (context.GetParameterByName(DisplayAllOptionParameter, DisplayAllOptionShortParameter) != null && !string.IsNullOrEmpty(unit.DisplayName))
              Console.WriteLine("{0} ({1})", unit.Name, unit.DisplayName);
            else
              Console.WriteLine(unit.Name);
            // Each unit's children are indented under its header line and followed by a blank
            // line.
            DisplayUnitChildren(context, unit, true);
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
    /// Children are ordered by Name directly, without the null-to-empty substitution used for the
    /// outer unit list. The all option is read from the context and counts only by its presence.
    /// </summary>
    private static void DisplayUnitChildren(CommandExecutionContext context, Unit unit, bool displayOffset = false)
    {
      foreach (var childUnit in unit.ChildUnits.OrderBy(u => u.Name))
      {
        if (context.GetParameterByName(DisplayAllOptionParameter, DisplayAllOptionShortParameter) != null && !string.IsNullOrEmpty(childUnit.DisplayName))
          Console.WriteLine("{0}{1} ({2})", displayOffset ? "     " : string.Empty, childUnit.Name, childUnit.DisplayName);
        else
          Console.WriteLine("{0}{1}", displayOffset ? "     " : string.Empty, childUnit.Name);
      }
    }
  }
}
