/*
 * Implements logout, which clears the current domain and switches the console back to a
 * PreLoginCommandSet.
 */
using System;

namespace Lormevex.Management.ConsoleManager
{
  /// <summary>
  /// Logout command for management console.
  /// </summary>
  internal class LogoutCommand : Command
  {
    public override String Name
    {
      get { return "logout"; }
    }

    public override String Description
    {
      get { return Messages.LogoutCommandDescription; }
    }

    public override String FullDescription
    {
      get { return ""; }
    }

    public override void Execute(CommandExecutionContext context)
    {
      base.Execute(context);
      // Clearing the domain makes the domain-based commands return early from their null-domain
      // check.
      context.CurrentDomain = null;
      // A new PreLoginCommandSet replaces the command set, changing which commands the console
      // offers.
      context.ManagementConsole.CurrentCommandSet = new PreLoginCommandSet();
      Console.WriteLine(Messages.CommandCompletedMessage);
    }
  }
}
