using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Lormevex.Core;

namespace Lormevex.Management.Manager.UserModule
{
    internal class ScriptParser
    {
        #region Declarations

        public const string SelectStatement = "select";
        public const string SqlComment1 = "--";
        public const string SqlComment2Start = "/*";
        public const string SqlComment2End = "*/";
        public const string LineEnd = "\r\n";
        /// <summary>
        /// Requires whitespace on both sides, so a GO at the very start or end of the text, or
        /// directly next to a semicolon, is not a separator.
        /// </summary>
        public const string GoStatement = @"\s+go\s+";

        private readonly Lormevex.Core.Domain _domain;
        private readonly string _sqlScript;

        #endregion

        #region Constructor

        public ScriptParser(Lormevex.Core.Domain domain, String sqlScript)
        {
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }

            if (sqlScript == null)
            {
                throw new ArgumentNullException("sqlScript");
            }

            _domain = domain;
            _sqlScript = sqlScript;
        }

        #endregion

        #region Cleaning

        private string RemoveCommentsOfType1(string script)
        {
            if (String.IsNullOrEmpty(script.Trim()))
            {
                return script.Trim();
            }

            // Removes everything from "--" up to and including the next line break, or to the end of the
            // text if there is none. This also matches "--" inside string literals.
            while (script.Contains(SqlComment1))
            {
                int start = script.IndexOf(SqlComment1, StringComparison.Ordinal);
                // If "--" is found at index 0, end is still positive because the search starts at
                // start, so a line break at index 0 can never be found here.
                int end = script.IndexOf("\n", start, StringComparison.Ordinal);
                if (end > 0)
                {
                    script = script.Substring(0, start) + script.Substring(end + 1);
                }
                else
                {
                    script = script.Substring(0, start);
                }
            }
            return script;
        }

        private string RemoveCommentsOfType2(string script)
        {
            if (String.IsNullOrEmpty(script.Trim()))
            {
                return script.Trim();
            }

            while (script.Contains(SqlComment2Start))
            {
                int start = script.IndexOf(SqlComment2Start, StringComparison.Ordinal);
                int end = script.IndexOf(SqlComment2End, start, StringComparison.Ordinal);
                if (end > 0)
                {
                    script = script.Substring(0, start) + script.Substring(end + SqlComment2End.Length, script.Length - end - SqlComment2End.Length);
                }
                else
                {
                    script = script.Substring(0, start);
                }
            }
            return script;
        }

        #endregion

        #region Parsing

        private IEnumerable<String> SplitByGoStatements(string script)
        {
            if (String.IsNullOrEmpty(script.Trim()))
            {
                yield break;
            }
            foreach (string part in Regex.Split(script, GoStatement, RegexOptions.IgnoreCase))
            {
                if (String.IsNullOrEmpty(part.Trim()))
                {
                    continue;
                }
                yield return part.Trim();
            }
        }

        private IEnumerable<String> SplitBySemicolon(string script)
        {
            if (String.IsNullOrEmpty(script.Trim()))
            {
                yield break;
            }

            // The split is naive: a semicolon inside a string literal also splits the statement.
            string[] statements = script.Trim().Split(';');

            foreach (string statement in statements)
            {
                if (String.IsNullOrEmpty(statement.Trim()))
                {
                    continue;
                }
                yield return statement.Trim();
            }
        }

        private IEnumerable<String> SplitBySelectStatement(string script)
        {
            if (String.IsNullOrEmpty(script.Trim()))
            {
                return new List<String>();
            }

            List<String> splitted = new List<string>();
            int ind;
            do
            {
                // Splits a run of selects at each select that starts a statement, working from the
                // end. For example, "select 1 select 2" becomes "select 1", "select 2", while
                // "insert x select 1" stays whole.
                ind = LastIndexOfSelectStatement(script);
                string current;
                // Index 0 is not split, which stops the loop once the remaining text starts with
                // select.
                if (ind > 0)
                {
                    current = script.Substring(ind, script.Length - ind);
                    script = script.Substring(0, ind);
                }
                else
                {
                    current = script;
                }
                if (!String.IsNullOrEmpty(current.Trim()))
                {
                    splitted.Insert(0, current.Trim());
                }
            }
            while (ind > 0);

            return splitted;
        }

        /// <summary>
        /// Finds the last whole word "select" that starts a statement of its own in a script that
        /// starts with select: one outside parentheses and not after a set operator such as union,
        /// so a subquery or a column named "selection" is not cut. Gives -1 when there is none.
        /// </summary>
        private static int LastIndexOfSelectStatement(string script)
        {
            if (!Regex.IsMatch(script, @"^\s*" + SelectStatement + @"\b", RegexOptions.IgnoreCase))
            {
                return -1;
            }
            for (Match match = Regex.Match(script, @"\b" + SelectStatement + @"\b", RegexOptions.IgnoreCase | RegexOptions.RightToLeft); match.Success; match = match.NextMatch())
            {
                string before = script.Substring(0, match.Index);
                if (before.Split('(').Length == before.Split(')').Length
                    && !Regex.IsMatch(before, @"\b(union|all|distinct|intersect|except|minus)\s*$", RegexOptions.IgnoreCase))
                {
                    return match.Index;
                }
            }
            return -1;
        }

        #endregion

        #region Verification

        private bool ContainsGoStatements(string script)
        {
            // Argument check
            if (script == null)
            {
                throw new ArgumentNullException("script");
            }
            return Regex.IsMatch(script.ToLower(), GoStatement);
        }

        #endregion

        #region Main method

        /// <summary>
        /// Splits complex script for one batch transactions.
        /// </summary>
        /// <returns>Collection of <see cref="SqlScript"/> parts.</returns>
        public IEnumerable<SqlScript> SplitIntoParts()
        {
            // Clear comments
            string script = RemoveCommentsOfType2(RemoveCommentsOfType1(_sqlScript));

            // Execute statements splitted by semicolon into batch transactions
            if (!ContainsGoStatements(script))
            {
                foreach (string part in SplitBySemicolon(script))
                {
                    foreach (string selectableScript in SplitBySelectStatement(part))
                    {
                        yield return new SqlScript(_domain, selectableScript);
                    }
                }
            }
            // Execute statements splitted by go into batch transactions
            else
            {
                foreach (string part in SplitByGoStatements(script))
                {
                    // Without semicolons
                    yield return new SqlScript(_domain, part);
                }
            }
        }

        #endregion
    }
}
