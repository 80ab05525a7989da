/*
 * Implements listtables, which prints each table of the current domain in name order, then a blank
 * line. It does not check CanChangeSecurity, unlike the role and permission listings.
 */
using System;
using System.Linq;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Command for showing tables.
  /// </summary>
  internal class ListTablesCommand : Command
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
      get { return "listtables"; }
    }

    public override string Description
    {
      get { return Messages.ListTablesCommandDescription; }
    }

    public override string FullDescription
    {
      get { return Messages.ListTablesCommandFullDescription; }
    }
    
    public override void Execute(CommandExecutionContext context)
    {
      var currentDomain = context.CurrentDomain;

      if (currentDomain == null)
        return;

      foreach (var table in currentDomain.Tables.OrderBy(t => t.Name))
      {
        if (context.GetParameterByName(DisplayAllOptionParameter, DisplayAllOptionShortParameter) != null)
        {
          // With the all option, a table with a display name prints its name, display name and
          // description, using empty text when Description is null. A table without a display name
          // prints only its name, even if it has a description.
          if (!string.IsNullOrEmpty(table.DisplayName))
            Console.WriteLine("{0} ({1}) {2}", table.Name, table.DisplayName, table.Description ?? string.Empty);
          else
            Console.WriteLine(table.Name);
        }
        else
          Console.WriteLine(table.Name);
      }

      Console.WriteLine();
    }
  }
}
