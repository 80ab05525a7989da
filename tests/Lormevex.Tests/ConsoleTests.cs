/*
 * Checks the console's help and parameter handling end to end, by running the built console with
 * scripted lines and searching its output for fixed message texts. Several cases use the constants
 * either as expected text or as text that must be absent. Any change to the console's wording must
 * therefore be mirrored here.
 */
using Xunit;

namespace Lormevex.Tests
{
    public class ConsoleTests
    {
        /// <summary>
        /// LoginFull appears only in the detailed help for login, and List only in the full command
        /// list, so each one shows which kind of help was printed.
        /// </summary>
        const string LoginFull = "login -provider NAME (-connectionstring";
        const string InstallFull = "install -provider NAME";
        const string List = "UNINSTALL       Removes the metadata from a database.";
        const string NoCommand = "There is no command with the specified name.";
        const string LoginMissing = "Not all parameters are specified. Type help -c login";

        [Fact]
        public void HelpJob()
        {
            // One run covers the full list, one command's detail, an unknown command name and a
            // login with an unknown provider.
            var output = ConsoleRunner.Run("help", "help -command login", "nosuch",
                "login -provider nosuch -d x -db x -u x -p x", "exit");

            Assert.StartsWith("Lormevex management console. Type help to list the commands.", output);
            Assert.Contains(">Type help -command NAME", output);
            Assert.Contains("EXIT            Exits the management console.", output);
            Assert.Contains("LOGIN           Connects to a database.", output);
            Assert.Contains(List, output);
            Assert.Contains(LoginFull, output);
            Assert.Contains("-schema, -s NAME", output);
            Assert.Contains(NoCommand, output);
            Assert.Contains("Unknown provider. Use mssqlserver or oracle.", output);
            // Every bad line must produce a message; no printed text may contain Exception.
            Assert.DoesNotContain("Exception", output);
        }

        [Fact]
        public void EndOfInputEndsTheConsole()
        {
            // There is no exit line, so the run has to end through closed input; otherwise
            // ConsoleRunner throws after its timeout.
            Assert.Contains(List, ConsoleRunner.Run("help"));
        }

        [Theory]
        [InlineData("help -c \"login\"", LoginFull, List)]                  // quote marks are dropped
        [InlineData("help -c \"login install\"", NoCommand, LoginFull)]     // a quoted value keeps its space
        [InlineData("help -c\tinstall   login", InstallFull, LoginFull)]   // tabs and runs of spaces split; the first value counts
        [InlineData("help\t-c login", NoCommand, List)]                    // only a space ends the command name
        [InlineData("HELP --Command LOGIN", LoginFull, List)]               // names ignore case and any number of dashes
        [InlineData("help login", List, LoginFull)]                         // words before the first dash are not parameters
        [InlineData("help - login", List, LoginFull)]                       // a lone dash is no parameter
        [InlineData("help \"-c login\"", List, LoginFull)]                  // a quoted dash word is one parameter name
        public void ReadsCommandLine(string line, string expected, string absent)
        {
            // Each case checks one rule for splitting the line. The expected text shows which help
            // was printed, and the absent text rules out the other kind.
            var output = ConsoleRunner.Run(line, "exit");
            Assert.Contains(expected, output);
            Assert.DoesNotContain(absent, output);
        }

        /// <summary>
        /// An empty password or one starting with a dash counts as missing. Install without
        /// adminpassword, and uninstall with no parameters, point to their help.
        /// </summary>
        [Theory]
        [InlineData("login -d x -db x -u x -p x", LoginMissing)]
        [InlineData("login -provider mssqlserver -u x", LoginMissing)]
        [InlineData("login -provider mssqlserver -d x -db x -u x -p \"\"", LoginMissing)]
        [InlineData("login -provider mssqlserver -d x -db x -u x -p \"-secret\"", LoginMissing)]
        [InlineData("login -provider mssqlserver -d x -db x -u x -p x -port abc", "The port number must be a whole number.")]
        [InlineData("install -provider mssqlserver -cs x -appuser a -appassword b -adminuser c", "Type help -c install")]
        [InlineData("install -provider nosuch -cs x -appuser a -appassword b -adminuser c -adminpassword d", "Unknown provider.")]
        [InlineData("uninstall", "Type help -c uninstall")]
        public void ChecksParameters(string line, string expected)
        {
            var output = ConsoleRunner.Run(line, "exit");
            Assert.Contains(expected, output);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
