/*
 * Runs an interactive command loop over standard input: each non-blank line is matched by its
 * first word against the current command set, and unmatched names only print a message. For a
 * matched command, the remaining words are parsed into named parameters in the shared execution
 * context, and the command then executes against that context. The context object persists for the
 * console's lifetime, so state such as CurrentDomain carries across commands, while parameters are
 * cleared before each one. The command set starts as a PreLoginCommandSet and can be replaced
 * through CurrentCommandSet, which rejects null.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
    internal class ManagementConsole
    {
        private readonly CommandExecutionContext _executionContext = new CommandExecutionContext();
        private CommandSet _commandSet = new PreLoginCommandSet();
        
        public const string CommandPrompt = ">";
        public const string CommandParameterSymbol = "-";

        public CommandSet CurrentCommandSet
        {
            get { return _commandSet; }
            set
            {
                // Rejecting null keeps GetCommand from dereferencing a missing set.
                if (value == null) throw new ArgumentNullException();
                _commandSet = value;
            }
        }

        public void Run()
        {
            Console.WriteLine(Messages.TheManagementConsoleGreeting);
            Console.WriteLine();
            // Replaces the console input reader with one over standard input with an 8192-byte
            // buffer, so the ReadLine below reads through it.
            Console.SetIn(new StreamReader(Console.OpenStandardInput(8192)));
            while (true)
            {
                DisplayCommandPrompt();
                String commandStr = Console.ReadLine();
                // A null line means input has ended, which ends the loop and Run.
                if (commandStr == null) break;
                if (String.IsNullOrEmpty(commandStr)) continue;
                // Lines of only whitespace are skipped without being looked up as commands.
                if (commandStr.Trim().Length == 0) continue;
                ParseAndExecuteCommand(commandStr);
            }
        }

        private void DisplayCommandPrompt()
        {
            CommandExecutionContext context = _executionContext;
            if (context.CurrentDomain != null)
            {
                string schemaName = context.CurrentDomain.DbSchemaName;
                if (String.IsNullOrEmpty(schemaName))
                {
                    // With DbName "sales" and user "admin" this prints "sales.admin>"; with schema
                    // "dbo" the branch below prints "sales(dbo).admin>".
                    Console.Write("{0}.{1}{2}", context.CurrentDomain.DbName, 
                        context.CurrentDomain.CurrentUser.Name, CommandPrompt);
                }
                else Console.Write("{0}({1}).{2}{3}", context.CurrentDomain.DbName,
                    context.CurrentDomain.DbSchemaName,
                    context.CurrentDomain.CurrentUser.Name, CommandPrompt);
            }
            else Console.Write(CommandPrompt);
        }

        private void ParseAndExecuteCommand(string commandStr)
        {
            if (commandStr == null) throw new ArgumentNullException("commandStr");
            Command command = GetCommand(commandStr);
            if (command == null)
            {
                Console.WriteLine(Messages.NoCommandWithTheSpecifiedName);
                return;
            };
            PopulateCommandExecutionContext(commandStr);
            // Parameters are populated only after a command is found, so an unknown name leaves
            // the previous parameters in the context.
            command.Execute(_executionContext);
        }

        private Command GetCommand(string commandStr)
        {
            if (commandStr == null) throw new ArgumentNullException("commandStr");
            // The name is the text before the first space, trimmed and lowercased before lookup.
            String firstWord = commandStr.Split(' ').First().Trim().ToLower();
            return _commandSet.GetCommandByName(firstWord);
        }

        /// <summary>
        /// Spaces and tabs separate words except inside double quotes; quote characters toggle that
        /// mode and are dropped. For `add -n "a b" c` the result is add, -n, a b, c.
        /// </summary>
        private IList<String> SplitCommandStringToWords(string commandStr)
        {
            if (commandStr == null) throw new ArgumentNullException("commandStr");
            List<String> result = new List<String>();
            String currentWord = String.Empty;
            bool isInsideQuotes = false;
            foreach (char c in commandStr)
            {
                if (c == ' ' || c == '\t')
                {
                    if (!isInsideQuotes)
                    {
                        if (currentWord != String.Empty)
                        {
                            result.Add(currentWord);
                            currentWord = String.Empty;
                        }
                    }
                    else
                    {
                        currentWord = currentWord + c;
                    }
                }
                else if (c == '\"')
                {
                    isInsideQuotes = !isInsideQuotes;
                }
                else
                {
                    currentWord = currentWord + c;
                }
            }
            if (currentWord != String.Empty) result.Add(currentWord);
            return result;
        }

        private void PopulateCommandExecutionContext(string commandStr)
        {
            if (commandStr == null) throw new ArgumentNullException("commandStr");
            // Each command receives this console through the context.
            _executionContext.ManagementConsole = this;
            _executionContext.ClearCommandParameters();
            IList<String> parts = SplitCommandStringToWords(commandStr);
            // Starting at 1 skips the command name; words not following a parameter are ignored.
            for (int i = 1; i < parts.Count(); i++)
            {
                string part = parts[i].Trim();
                if (part.StartsWith(CommandParameterSymbol))
                {
                    // TrimStart removes every leading dash, so "--Name" becomes "name", and a lone
                    // "-" yields an empty name and is skipped.
                    String parameterName = part.TrimStart(CommandParameterSymbol.First()).ToLower();
                    if (!String.IsNullOrEmpty(parameterName))
                    {
                        CommandParameter parameter = new CommandParameter(parameterName);
                        _executionContext.AddCommandParameter(parameter);
                        // Following words up to the next dash-prefixed word become this
                        // parameter's values, and i advances past them; for "-t a b -f", t gets a
                        // and b and f gets none.
                        while (i + 1 < parts.Count() && !parts[i + 1].StartsWith(CommandParameterSymbol))
                        {
                            parameter.AddValue(parts[i + 1].Trim(' ', '\"'));
                            i++;
                        }
                    }
                }
            }
        }
    }
}
