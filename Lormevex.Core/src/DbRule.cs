using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Lormevex.Core
{
    /// <summary>
    /// Provides utility methods to validate identifiers and to recognize database error codes.
    /// </summary>
    public static class DbRule
    {
        /// <summary>
        /// Defines the token in the stored procedure result that is used by the RDBMS types to indicate the error codes.
        /// </summary>
        public const string ErrorCodeMarker = "#error_code";

        /// <summary>
        /// Defines the maximum length of a valid identifier name.
        /// </summary>
        public const int IdentifierMaxLength = 26;

        #region Private Fields

        /// <summary>
        /// Filled on first use by IsKeyword from Keywords and never refreshed; entries are compared
        /// against a lower-cased input, so each stored keyword must be lower case to ever match.
        /// </summary>
        private static List<string> _keywords;

        #endregion

        /// <summary>
        /// Returns a list with all supported db keywords.
        /// </summary>
        public static IEnumerable<string> Keywords
        {
            // An iterator: each enumeration replays the full sequence, so callers that test
            // membership repeatedly should copy it once, as IsKeyword does.
            get
            {
                yield return "access";
                yield return "add";
                yield return "all";
                yield return "alter";
                yield return "and";
                yield return "any";
                yield return "as";
                yield return "asc";
                yield return "audit";
                yield return "authorization";
                yield return "backup";
                yield return "begin";
                yield return "between";
                yield return "break";
                yield return "browse";
                yield return "bulk";
                yield return "by";

                yield return "cascade";
                yield return "case";
                yield return "char";
                yield return "check";
                yield return "checkpoint";
                yield return "close";
                yield return "cluster";
                yield return "clustered";
                yield return "coalesce";
                yield return "collate";
                yield return "column";
                yield return "comment";
                yield return "commit";
                yield return "compress";
                yield return "compute";
                yield return "connect";
                yield return "constraint";
                yield return "contains";
                yield return "containstable";
                yield return "continue";
                yield return "convert";
                yield return "create";
                yield return "cross";
                yield return "current";
                yield return "current_date";
                yield return "current_time";
                yield return "current_timestamp";
                yield return "current_user";
                yield return "cursor";

                yield return "database";
                yield return "date";
                yield return "dbcc";
                yield return "deallocate";
                yield return "decimal";
                yield return "declare";
                yield return "default";
                yield return "delete";
                yield return "deny";
                yield return "desc";
                yield return "disk";
                yield return "distinct";
                yield return "distributed";
                yield return "double";
                yield return "drop";
                yield return "dump";

                yield return "else";
                yield return "end";
                yield return "errlvl";
                yield return "escape";
                yield return "except";
                yield return "exclusive";
                yield return "exec";
                yield return "execute";
                yield return "exists";
                yield return "exit";
                yield return "external";

                yield return "fetch";
                yield return "file";
                yield return "fillfactor";
                yield return "float";
                yield return "for";
                yield return "foreign";
                yield return "freetext";
                yield return "freetexttable";
                yield return "from";
                yield return "full";
                yield return "function";

                yield return "goto";
                yield return "grant";
                yield return "group";

                yield return "having";
                yield return "holdlock";

                yield return "identified";
                yield return "identity";
                yield return "identity_insert";
                yield return "identitycol";
                yield return "if";
                yield return "immediate";
                yield return "in";
                yield return "increment";
                yield return "inner";
                yield return "index";
                yield return "initial";
                yield return "insert";
                yield return "integer";
                yield return "intersect";
                yield return "into";
                yield return "is";

                yield return "join";

                yield return "key";
                yield return "kill";

                yield return "left";
                yield return "level";
                yield return "like";
                yield return "lineno";
                yield return "load";
                yield return "lock";
                yield return "long";

                yield return "maxextents";
                yield return "merge";
                yield return "minus";
                yield return "mlslabel";
                yield return "mode";
                yield return "modify";

                yield return "national";
                yield return "noaudit";
                yield return "nocheck";
                yield return "nocompress";
                yield return "nonclustered";
                yield return "not";
                yield return "nowait";
                yield return "null";
                yield return "nullif";
                yield return "number";

                yield return "of";
                yield return "off";
                yield return "offline";
                yield return "offsets";
                yield return "on";
                yield return "online";
                yield return "open";
                yield return "opendatasource";
                yield return "openquery";
                yield return "openrowset";
                yield return "openxml";
                yield return "option";
                yield return "or";
                yield return "order";
                yield return "outer";
                yield return "over";
                yield return "overflow";

                yield return "pctfree";
                yield return "percent";
                yield return "pivot";
                yield return "plan";
                yield return "primary";
                yield return "print";
                yield return "prior";
                yield return "privileges";
                yield return "proc";
                yield return "procedure";
                yield return "public";

                yield return "raiserror";
                yield return "raw";
                yield return "read";
                yield return "readtext";
                yield return "reconfigure";
                yield return "references";
                yield return "rename";
                yield return "replication";
                yield return "resource";
                yield return "restore";
                yield return "restrict";
                yield return "return";
                yield return "revert";
                yield return "revoke";
                yield return "right";
                yield return "rollback";
                yield return "row";
                yield return "rowcount";
                yield return "rowid";
                yield return "rownum";
                yield return "rows";
                yield return "rule";

                yield return "save";
                yield return "schema";
                yield return "securityaudit";
                yield return "select";
                yield return "session";
                yield return "session_user";
                yield return "set";
                yield return "setuser";
                yield return "share";
                yield return "shutdown";
                yield return "size";
                yield return "smallint";
                yield return "some";
                yield return "statistics";
                yield return "start";
                yield return "successful";
                yield return "synonym";
                yield return "sysdate";
                yield return "system_user";

                yield return "table";
                // This entry has an upper-case letter while IsKeyword lower-cases its input, so a
                // lookup through IsKeyword never matches it.
                yield return "Sample";
                yield return "textsize";
                yield return "then";
                yield return "to";
                yield return "top";
                yield return "tran";
                yield return "transaction";
                yield return "trigger";
                yield return "truncate";
                yield return "tsequal";

                yield return "uid";
                yield return "union";
                yield return "unique";
                yield return "unpivot";
                yield return "update";
                yield return "updatetext";
                yield return "use";
                yield return "user";

                yield return "validate";
                yield return "values";
                yield return "varchar";
                yield return "varchar2";
                yield return "varying";
                yield return "view";

                yield return "waitfor";
                yield return "when";
                yield return "whenever";
                yield return "where";
                yield return "while";
                yield return "with";
                yield return "writetext";

                // PostgreSQL, which takes SQL Server's place where none runs, reserves these as well.
                foreach (var word in ("analyse analyze array asymmetric binary both cast collation concurrently current_catalog current_role " +
                    "current_schema deferrable do false freeze ilike initially isnull lateral leading limit localtime localtimestamp natural " +
                    "notnull offset only overlaps placing returning similar symmetric tablesample trailing true using variadic verbose window").Split(' '))
                    yield return word;
            }
        }

        /// <summary>
        /// Returns a list with all supported special symbols, that can be used in an identifier.
        /// </summary>
        /// <remarks>
        /// This feature is not available in all supported RDBMS types, but it is used internally
        /// only or for predefined objects like META_OWNER user.
        /// </remarks>
        public static IEnumerable<char> AllowedSpecialSymbols
        {
            // Enumerated anew on every call; TestIdentifier consults it once per character of the
            // identifier.
            get
            {
                yield return '#';
                yield return '$';
                yield return '_';
            }
        }

        #region Methods

        /// <summary>
        /// Returns a value indicating whether the specified value is a keyword in one of the supported RDBMS types.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <exception cref="System.ArgumentNullException">You need to specify the value to check.</exception>
        public static bool IsKeyword(string value)
        {
            // A null value would fail at ToLower below, so it is rejected up front with a named
            // argument.
            if (value == null)
                throw new ArgumentNullException("value");

            // Lazy fill without locking: two threads arriving together may both build the list,
            // and one may read it while the other is still adding entries.
            if (_keywords == null)
            {
                _keywords = new List<string>();
                _keywords.AddRange(Keywords);
            }

            // Lower-casing uses the current culture, so the result can depend on the thread's
            // culture for letters whose case mapping differs between cultures.
            return _keywords.Contains(value.ToLower());
        }

        /// <summary>
        /// Checks whether the specified value is a valid identifier name.
        /// </summary>
        /// <exception cref="System.ArgumentException">
        ///   <para>The specified identifier is invalid. The reason is explained in the message.</para>
        /// </exception>
        /// <param name="value">The value to check/</param>
        public static void TestIdentifier(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            // A whitespace-only name counts as empty; it is checked before trimming so the message
            // names the real cause.
            if (value.Trim().Length == 0)
                throw new ArgumentException("Identifier cannot be empty.");

            // All later checks, including the length limit, apply to the trimmed text, so "  abc
            // " is measured as 3 characters.
            value = value.Trim();
            // The limit is 26 characters after trimming; a 27-character name is rejected.
            if (value.Length > IdentifierMaxLength)
                throw new ArgumentException("The length of the identifier is too long.");

            // The keyword check comes before the character checks, so a reserved word is reported
            // as a keyword even if it would otherwise pass.
            if (IsKeyword(value))
                throw new ArgumentException("This name is a keyword in one of the supported dbms and cannot be used as an identifier.");

            // Index 0 is safe here because the empty case was already rejected.
            if(!char.IsLetter(value[0]))
                throw new ArgumentException("The identifier must start with a letter.");

            // Accepts any Unicode letter or digit plus '#', '$' and '_'; the pattern below narrows
            // this further.
            if(value.Any(ch => !char.IsLetterOrDigit(ch) && !AllowedSpecialSymbols.Contains(ch)))
                throw new ArgumentException("The identifier name must not contain forbidden symbols.");

            // Only ASCII letters, digits and '_' pass here, so any name with '#' or '$', or a
            // non-ASCII letter such as 'é', fails at this step even after passing the check above.
            if (!Regex.IsMatch(value, "^[a-zA-Z0-9_]+$"))
                throw new ArgumentException("The identifier name must not contain non-english letters.");
        }

        /// <summary>
        /// Returns the error code from the exception object, if the error is recognized.
        /// </summary>
        /// <param name="exception">The exception object returned by an action execution.</param>
        /// <exception cref="System.ArgumentNullException">You need to specify the exception object.</exception>
        /// <remarks>
        ///   <para>This method is useful when the actions to be executed on an ODBC connection are:</para>
        ///   <list type="number">
        ///     <item><description>Adhoc queries (SELECT, INSERT, UPDATE, DELETE, etc.)</description></item>
        ///     <item><description>Direct ODBC object commands (CALL SQLSERVER_PROCEDURE, BEGIN OracleSP; END;)</description></item>
        ///   </list>
        /// </remarks>
        public static DbErrorCode GetErrorCode(this Exception exception)
        {
            // Extension method: calling it on a null reference would otherwise pass null on
            // silently, so null is rejected explicitly.
            if (exception == null)
                throw new ArgumentNullException("exception");

            // An empty message cannot carry the marker, so it maps to None without running the
            // pattern.
            if (string.IsNullOrEmpty(exception.Message))
                return DbErrorCode.None;

            return GetErrorCode(exception.Message);
        }

        /// <summary>
        /// Returns the error code from the specified error message, if the error is recognized.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        /// <exception cref="System.ArgumentNullException">You need to specify the error message.</exception>
        /// <remarks>
        ///   <para>This method is useful when the actions to be executed on an ODBC connection are:</para>
        ///   <list type="number">
        ///     <item><description>Adhoc queries (SELECT, INSERT, UPDATE, DELETE, etc.)</description></item>
        ///     <item><description>Direct ODBC object commands (CALL SQLSERVER_PROCEDURE, BEGIN OracleSP; END;)</description></item>
        ///   </list>
        /// </remarks>
        public static DbErrorCode GetErrorCode(string errorMessage)
        {
            if (errorMessage == null)
                throw new ArgumentNullException("errorMessage");

            // Matches the marker, optional spaces, '=', optional spaces and digits, ignoring case;
            // "#ERROR_CODE = 42" matches and yields 42. Only the first occurrence in the message
            // is used.
            var match = Regex.Match(errorMessage, string.Format("{0}\\s*=\\s*\\d+", ErrorCodeMarker), RegexOptions.IgnoreCase);
            if (match.Success)
            {
                // The match holds exactly one '=', so the second part is the digit run. A run
                // longer than an int can hold makes int.Parse throw OverflowException.
                var value = int.Parse(match.Value.Split('=')[1].Trim());
                // A number with no matching DbErrorCode member is reported as None rather than
                // passed on as an undefined enum value.
                if (Enum.IsDefined(typeof(DbErrorCode), (DbErrorCode)value))
                    return (DbErrorCode)value;

                return DbErrorCode.None;
            }

            return DbErrorCode.None;
        }

        #endregion
    }
}
