/*
 * Implements listunits, which prints every unit in the current domain in name order, then a blank
 * line. It performs no security-right check.
 */
using System;
using System.Linq;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Command for showing units.
  /// </summary>
  internal class ListUnitsCommand : Command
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
      get { return "listunits"; }
    }

    public override string Description
    {
      get { return Messages.ListUnitsCommandDescription; }
    }

    public override string FullDescription
    {
      get { return Messages.ListUnitsCommandFullDescription; }
    }

    public override void Execute(CommandExecutionContext context)
    {
      var currentDomain = context.CurrentDomain;

      if (currentDomain == null)
        return;

      // Units with a null name are sorted as empty strings, so they come first.
      foreach (var unit in currentDomain.Units.OrderBy(u => u.Name ?? string.Empty))
      {
        if (context.GetParameterByName(DisplayAllOptionParameter, DisplayAllOptionShortParameter) != null)
        {
          if (!string.IsNullOrEmpty(unit.DisplayName))
            Console.WriteLine("{0} ({1})", unit.Name ?? unit.Id.ToString(), unit.DisplayName);
          else
            Console.WriteLine(unit.Name);
        }
        else
          Console.WriteLine(unit.Name);
      }

      Console.WriteLine();
    }
  }
}
