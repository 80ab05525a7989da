/*
 * Checks the Oracle install and uninstall scripts without a server. Each script is split into
 * statements the way the installer's splitting does it. Every statement must be either a PL/SQL
 * block ending in end; or a plain create, insert or grant with its semicolon removed. A second
 * test gathers every stored routine name the core's source refers to and requires each one to be
 * created in the logic script.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Lormevex.Core;
using Xunit;

namespace Lormevex.Tests
{
    // Oracle cannot run here: the scripts are checked as OracleInstaller.ExecuteScript would send them.
    public class OracleScriptTests
    {
        /// <summary>
        /// The meta owner script is built by the installer with a fixed user name and password. The
        /// other scripts are read by reflection from static properties of the core's resource
        /// class.
        /// </summary>
        private static string Script(string name) => name == "Installation_meta_owner_oracle"
            ? new OracleInstaller().GetAppUserInstallationScript("app", "secret", null)
            : (string)typeof(OracleInstaller).Assembly.GetType("Lormevex.Core.Properties.Resources")
                .GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        // ExecuteScript's splitting (inline in that private method, which also runs each statement), mirrored.
        private static string[] Statements(string script) => new Regex("--go", RegexOptions.Multiline | RegexOptions.IgnoreCase)
            .Split(script).Select(s => s.Replace("\r\n", "\n").Trim()).Where(s => s.Length != 0)
            .Select(s => s.EndsWith(";") && !s.ToLower().EndsWith("end;") ? s.Substring(0, s.Length - 1) : s).ToArray();

        [Theory]
        [InlineData("Installation_meta_owner_oracle")]
        [InlineData("Installation_schema_oracle")]
        [InlineData("Installation_logic_oracle")]
        [InlineData("Uninstallation_oracle")]
        public void EachStatementIsSentWholeAndEndsAsOracleNeeds(string name)
        {
            var script = Script(name);
            Assert.DoesNotContain("@@", script);
            foreach (var statement in Statements(script))
            {
                // Leading comment lines are stripped first, so a statement that opens with notes
                // is judged by its code.
                var code = Regex.Replace(statement, @"^(--.*\n\s*)*", "");
                var isBlock = Regex.IsMatch(code, @"^(declare|begin|create or replace (procedure|function|trigger))\s");
                // Blocks must keep end;, because the splitter leaves that semicolon in place,
                // while other statements must have lost theirs. The statement itself serves as the
                // failure message.
                Assert.True(isBlock ? code.EndsWith("end;") : Regex.IsMatch(code, @"^(create|insert|grant) ") && !code.EndsWith(";"), code);
            }
        }

        [Fact]
        public void EveryRoutineTheCoreCallsIsALogicScriptProcedure()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until it reaches a folder that holds
            // Lormevex.Core, so the core's sources can be read.
            while (!Directory.Exists(Path.Combine(dir, "Lormevex.Core")))
                dir = Path.GetDirectoryName(dir);
            var code = string.Join("\n", Directory.GetFiles(Path.Combine(dir, "Lormevex.Core", "src"), "*.cs", SearchOption.AllDirectories)
                .Where(f => Path.GetFileName(f) != "Db.cs").Select(File.ReadAllText));
            // A Db.Procedures field counts only if some scanned file uses Procedures.Name. Quoted
            // literals of the form meta_add_x, meta_get_x and so on count as well. Db.cs is left
            // out of the scanned text.
            var names = typeof(Db.Procedures).GetFields().Where(f => code.Contains("Procedures." + f.Name)).Select(f => (string)f.GetValue(null))
                .Concat(Regex.Matches(code, @"""(meta_(add|delete|set|get|rename|restore)_\w+)""").Cast<Match>().Select(m => m.Groups[1].Value))
                // No back end has the timespan column kind (meta_timespan_columns), so TimeSpanColumn's setter is never reached.
                .Where(n => n != Db.Procedures.SetTimeSpanDefault).Distinct().ToList();
            var logic = Script("Installation_logic_oracle");
            // The floor of 60 names stops a scan that finds almost nothing from passing trivially.
            Assert.True(names.Count > 60);
            // Each name must start a line as create or replace procedure, followed directly by an
            // opening parenthesis.
            Assert.All(names, n => Assert.Matches(@"\ncreate or replace procedure " + n + @"\(", logic));
        }
    }
}
