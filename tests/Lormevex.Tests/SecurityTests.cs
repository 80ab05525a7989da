/*
 * Checks the console's install, login, logout, uninstall and user, role and unit commands against
 * the class fixture's database, mostly by typing command lines through Run and matching the
 * printed text. Rule refusals are also checked through the core's error codes. All tests share one
 * database, so the names each test adds differ from those of the others within each kind. The
 * install and uninstall checks each build a DatabaseFixture of their own.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using Lormevex.Core;
using Xunit;

namespace Lormevex.Tests
{
    /// <summary>
    /// The console's install, login and security jobs on a database of this class's own.
    /// </summary>
    public class SecurityTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// The console prints this after every command that succeeds, including a login; tests
        /// count it by splitting on it.
        /// </summary>
        const string Done = "The command completed successfully.";
        const string NoRight = "You need the right to change security to run this command.";
        readonly DatabaseFixture _db;

        public SecurityTests(DatabaseFixture db)
        {
            _db = db;
        }

        /// <summary>Logs in as the admin, types the lines, exits; newlines come back as \n.</summary>
        string Run(params string[] lines)
        {
            return ConsoleRunner.Run(new[] { _db.Login() }.Concat(lines).Concat(new[] { "exit" }).ToArray()).Replace("\r", "");
        }

        string Prompt(string user)
        {
            // This prompt appears only after a successful login, so tests use it as proof of
            // login. Two or more in a row show that the commands between them printed nothing.
            return _db.DbName + "." + user + ">";
        }

        [Fact]
        public void InstallJob()
        {
            // The three install steps must appear in this order before the success message;
            // InstallOutput is stored raw, so its carriage returns are removed here.
            Assert.Contains("Creating the application user and database...\nInstalling the metadata...\nCreating the administrator user...\n" + Done,
                _db.InstallOutput.Replace("\r", ""));
            Assert.Contains(Prompt(_db.Admin), Run());
        }

        [Fact]
        public void LoginJob()
        {
            // A failed login, then a command while logged out, then the real login, all in one
            // session.
            var output = ConsoleRunner.Run(_db.Login(_db.Admin, "wrong"), "listusers", _db.Login(), "exit");
            Assert.Contains("password authentication failed for user \"" + _db.Admin + "\"", output);
            Assert.Contains("The connection string used: Driver={PostgreSQL Unicode};Server=localhost;Database=" + _db.DbName, output);
            // With nobody logged in, the prompt is a bare ">" and commands are not known.
            Assert.Contains("\n>There is no command with the specified name.", output);
            Assert.Contains(Done + "\n" + Prompt(_db.Admin), output.Replace("\r", ""));
        }

        [Fact]
        public void StoredConnectionStringKeepsSymbols()
        {
            const string stored = "Driver={PostgreSQL Unicode(x64)};Server=localhost;Database=db;Uid=u;Pwd=p@ss!;";
            var config = new DomainConfiguration { DbProviderName = "MSSQLSERVER", DbConnectionString = stored };
            // Build must give back exactly the stored text, including the braces in the driver
            // name and the symbols in the password.
            Assert.Equal(stored, config.GetConnectionStringBuilder().Build());
            // The password now holds braces and a semicolon inside ODBC brace quoting, where "}}"
            // stands for one closing brace; the value must still round-trip unchanged.
            config.DbConnectionString = stored.Replace("p@ss!", "{p;w}}}");
            Assert.Equal(config.DbConnectionString, config.GetConnectionStringBuilder().Build());
        }

        [Fact]
        public void LogoutJob()
        {
            var output = Run("logout", "listusers");
            // The logout's success message follows the admin prompt directly, after which commands
            // are refused at the bare ">" prompt.
            Assert.Contains(Prompt(_db.Admin) + Done + "\n>There is no command with the specified name.", output);
        }

        [Fact]
        public void UninstallJob()
        {
            // This test uses a database of its own because it removes the metadata; that fixture's
            // Dispose runs the uninstall once more.
            using (var db = new DatabaseFixture())
            {
                var output = ConsoleRunner.Run(db.Uninstall, db.Uninstall, db.Login(), "exit");
                // Splitting on the message gives one more piece than its count, so both
                // uninstalls, the second on already removed metadata, report success.
                Assert.Equal(2, output.Split(new[] { Done }, StringSplitOptions.None).Length - 1);
                Assert.Contains("password authentication failed for user \"" + db.Admin + "\"", output);
            }
        }

        [Fact]
        public void AddUserJob()
        {
            // 'au3' lacks a password and is refused. The password for 'au4' contains a semicolon,
            // so it is quoted, and the same quoted text is used to log in.
            var output = Run("adduser -name au1 -password pw1 -displayname \"Ann Lee\"", "adduser -name au2 -password pw2 -canchangeschema true",
                "adduser -name au3", "adduser -name au4 -password \"p;w\"", "logout", _db.Login("au1", "pw1"), "logout", _db.Login("au4", "\"p;w\""));
            Assert.Contains("Not all parameters are specified: -name and -password are required.", output);
            Assert.Contains(Prompt("au1"), output);
            Assert.Contains(Prompt("au4"), output);
            var au2 = _db.Connect().GetUser("au2");
            Assert.True(au2.CanChangeSchema);
            // Only the schema right was asked for; the security right is not granted by default.
            Assert.False(au2.CanChangeSecurity);
        }

        [Fact]
        public void ListUsersJob()
        {
            var output = Run("adduser -name lu1 -password pw -dn \"Lu One\"", "adduser -name lu2 -password pw", "listusers", "listusers -all");
            Assert.Contains("lu1\nlu2\n", output);
            // Plain listusers prints bare names, while -all adds display names in parentheses.
            Assert.Contains("lu1 (Lu One)\nlu2\n", output);
        }

        [Fact]
        public void DeleteUserJob()
        {
            // 'du1' is deleted outright, while 'du2' is only removed from its role and then from
            // its unit; the last two deletes are the failing cases.
            var output = Run("adduser -name du1 -password pw1", "adduser -name du2 -password pw2", "addrole -name dur", "addunit -name duu",
                "adduserinrole -user du2 -role dur", "adduserinunit -user du2 -unit duu",
                "deleteuser -user du1", "deleteuser -user du2 -parentrole dur", "deleteuser -user du2 -parentunit duu", "deleteuser -user nobody",
                "deleteuser", "listroleprincipals -role dur", "listunitusers -unit duu", "listusers", "logout", _db.Login("du1", "pw1"));
            Assert.Contains("Cannot find the user 'nobody'.", output);
            Assert.Contains("Not all parameters are specified: the user name (-user) is required.", output);
            // The three successful deletes print nothing, so three admin prompts follow one
            // another.
            Assert.Contains(Prompt(_db.Admin) + Prompt(_db.Admin) + Prompt(_db.Admin), output);
            Assert.DoesNotMatch("[>\n]du1\n", output);
            // No output line is exactly 'du1', while 'du2' is still listed by listusers.
            Assert.Matches("[>\n]du2\n", output);
            // The deleted user's login fails, so its prompt never appears.
            Assert.DoesNotContain(Prompt("du1"), output);
        }

        [Fact]
        public void AddRoleJob()
        {
            var output = Run("addrole -name ar1 -displayname \"Role one\"", "addrole -name ar2", "addrole", "listroles -all");
            Assert.Contains("Not all parameters are specified: the role name (-name) is required.", output);
            Assert.Contains("ar1 (Role one)\nar2\n", output);
        }

        [Fact]
        public void ListRolesJob()
        {
            Assert.Contains("lr1\nlr2\n", Run("addrole -name lr1 -dn One", "addrole -name lr2", "listroles"));
        }

        [Fact]
        public void DeleteRoleJob()
        {
            var output = Run("addrole -name dr1", "addrole -name dr2", "addrole -name dr3", "addroleinrole -role dr2 -parentrole dr3",
                "deleterole -role dr1", "deleterole -role dr2 -parentrole dr3", "deleterole -role nobody", "listroleprincipals -role dr3", "listroles");
            Assert.Contains("Cannot find the role 'nobody'.", output);
            // The two successful deletes print nothing between prompts.
            Assert.Contains(Prompt(_db.Admin) + Prompt(_db.Admin), output);
            Assert.DoesNotMatch("[>\n]dr1\n", output);
            // 'dr2' was only taken out of 'dr3', so it is still listed as a role.
            Assert.Contains("dr2\ndr3\n", output);
        }

        [Fact]
        public void AddRoleInRoleJob()
        {
            var output = Run("addrole -name ri1", "addrole -name ri2", "addrole -name ri3", "addroleinrole -role ri1 -parentrole ri3",
                "addroleinrole -role ri2 -parentrole ri3", "addroleinrole -role ri1", "addroleinrole -role ri1 -parentrole nobody", "listroleprincipals -role ri3");
            Assert.Contains("Not all parameters are specified: -role and -parentrole are required.", output);
            Assert.Contains("Cannot find the role 'nobody'.", output);
            // Right after the prompt, 'ri3' lists exactly the two roles that were added to it.
            Assert.Contains(">ri1\nri2\n", output);
        }

        [Fact]
        public void AddUserInRoleJob()
        {
            var output = Run("adduser -name ur1 -password pw", "adduser -name ur2 -password pw", "addrole -name urr",
                "adduserinrole -user ur1 -role urr", "adduserinrole -user ur2 -role urr", "adduserinrole -user nobody -role urr", "listroleprincipals -role urr");
            Assert.Contains("Cannot find the user 'nobody'.", output);
            Assert.Contains(">ur1\nur2\n", output);
        }

        [Fact]
        public void ListRolePrincipalsJob()
        {
            var output = Run("addrole -name pr1 -dn \"P one\"", "addrole -name pr2", "adduser -name pu1 -password pw -dn Pu",
                "addroleinrole -role pr2 -parentrole pr1", "adduserinrole -user pu1 -role pr1", "listroleprincipals -all", "listroleprincipals -role nobody");
            // -all prints each role with its display name, its members indented five spaces, and a
            // blank line after each role, even one without members.
            Assert.Contains("pr1 (P one)\n     pr2\n     pu1 (Pu)\n\npr2\n\n", output);
            Assert.Contains("Cannot find the role 'nobody'.", output);
        }

        [Fact]
        public void AddUnitJob()
        {
            var output = Run("addunit -name au1 -displayname \"Unit one\"", "addunit -name au2", "addunit", "listunits -all");
            Assert.Contains("Not all parameters are specified: the unit name (-name) is required.", output);
            Assert.Contains("au1 (Unit one)\nau2\n", output);
        }

        [Fact]
        public void ListUnitsJob()
        {
            // 'lu1' is listed before 'lu2' although it was added second, so the listing is not in
            // the order added.
            Assert.Contains("lu1\nlu2\n", Run("addunit -name lu2", "addunit -name lu1 -dn One", "listunits"));
        }

        [Fact]
        public void DeleteUnitJob()
        {
            var output = Run("addunit -name du1", "addunit -name du2", "addunit -name du3", "addunitinunit -unit du2 -parentunit du3",
                "deleteunit -unit du1", "deleteunit -unit du2 -parentunit du3", "deleteunit -unit nobody", "listunitchildren -unit du3", "listunits");
            Assert.Contains("Cannot find the unit 'nobody'.", output);
            Assert.Contains(Prompt(_db.Admin) + Prompt(_db.Admin), output);
            Assert.DoesNotMatch("[>\n]du1\n", output);
            Assert.Contains("du2\ndu3\n", output);
        }

        [Fact]
        public void AddUnitInUnitJob()
        {
            var output = Run("addunit -name iu1", "addunit -name iu2", "addunit -name iu3", "addunitinunit -unit iu2 -parentunit iu1",
                "addunitinunit -unit iu3 -parentunit iu2", "addunitinunit -unit iu1 -parentunit iu3", "addunitinunit -unit iu1",
                "listunitchildren -unit iu1", "listunitchildren -unit iu2");
            // Adding 'iu1' under 'iu3' would close the chain iu1, iu2, iu3 back onto itself; the
            // refusal's error text carries this code.
            Assert.Contains("#error_code=20033", output);
            Assert.Contains("Not all parameters are specified: -unit and -parentunit are required.", output);
            // Each unit lists only its direct children: 'iu1' shows 'iu2', and 'iu2' shows 'iu3'.
            Assert.Contains(">iu2\n" + Prompt(_db.Admin) + "iu3\n", output);
        }

        [Fact]
        public void AddUserInUnitJob()
        {
            var output = Run("adduser -name uu1 -password pw", "adduser -name uu2 -password pw", "addunit -name uuu",
                "adduserinunit -user uu1 -unit uuu", "adduserinunit -user uu2 -unit uuu", "adduserinunit -user uu1 -unit nobody", "listunitusers -unit uuu");
            Assert.Contains("Cannot find the unit 'nobody'.", output);
            Assert.Contains(">uu1\nuu2\n", output);
        }

        [Fact]
        public void ListUnitUsersJob()
        {
            var output = Run("adduser -name lw1 -password pw -dn Lw", "adduser -name lw2 -password pw", "addunit -name lwu -dn Lwu",
                "adduserinunit -user lw1 -unit lwu", "adduserinunit -user lw2 -unit lwu", "listunitusers -all");
            Assert.Contains("lwu (Lwu)\n     lw1 (Lw)\n     lw2\n\n", output);
        }

        [Fact]
        public void ListUnitChildrenJob()
        {
            var output = Run("addunit -name lc1 -dn Top", "addunit -name lc2", "addunit -name lc3",
                "addunitinunit -unit lc2 -parentunit lc1", "addunitinunit -unit lc3 -parentunit lc1", "listunitchildren -all");
            Assert.Contains("lc1 (Top)\n     lc2\n     lc3\n\nlc2\n\nlc3\n\n", output);
        }

        [Fact]
        public void UserWithoutSecurityRightGetsTheMessage()
        {
            // 'nr' is created without the right to change security. Seven commands follow its
            // login.
            var output = Run("adduser -name nr -password nrpw", "logout", _db.Login("nr", "nrpw"), "adduser -name x1 -password pw",
                "deleteuser -user nr", "addrole -name x2", "listroles", "addunit -name x3", "addunitinunit -unit a -parentunit b", "listusers");
            // Six of the seven commands are refused with the message; listusers runs and shows
            // 'nr'.
            Assert.Equal(6, output.Split(new[] { NoRight }, StringSplitOptions.None).Length - 1);
            Assert.Contains(Prompt("nr"), output);
            Assert.Contains("\nnr\n", output);
        }

        [Theory]
        [InlineData("cycle", DbErrorCode.BuildingCycleOfUnits)]
        [InlineData("self", DbErrorCode.BuildingCycleOfUnits)]
        [InlineData("user", DbErrorCode.AddingUserWithDuplicateName)]
        [InlineData("role", DbErrorCode.AddingRoleWithDuplicateName)]
        [InlineData("roleasuser", DbErrorCode.AddingRoleWithDuplicateName)]
        [InlineData("userasrole", DbErrorCode.AddingUserWithDuplicateName)]
        [InlineData("unit", DbErrorCode.AddingUnitWithDuplicateName)]
        [InlineData("current", DbErrorCode.DeletingCurrentUser)]
        [InlineData("noright", DbErrorCode.CurrentUserHasNoPermissionToChangeSecurity)]
        [InlineData("shadow", DbErrorCode.CurrentUserHasNoPermissionToChangeSecurity)]
        public void RulesRefuseWithErrorCode(string rule, DbErrorCode expected)
        {
            var domain = _db.Connect();
            // Each case gets a name of its own, so cases do not collide in the shared database.
            var name = "rule" + rule;
            Action act;
            switch (rule)
            {
                case "cycle":
                    var inner = domain.AddUnit(name + "a");
                    var outer = domain.AddUnit(name + "b");
                    outer.AddUnit(inner);
                    // 'outer' already contains 'inner', so putting 'outer' inside 'inner' would
                    // form a cycle.
                    act = () => inner.AddUnit(outer);
                    break;
                case "self":
                    var unit = domain.AddUnit(name);
                    act = () => unit.AddUnit(unit);
                    break;
                case "user":
                    domain.AddUser(name, "pw");
                    act = () => domain.AddUser(name, "pw");
                    break;
                case "role":
                    domain.AddRole(name);
                    act = () => domain.AddRole(name);
                    break;
                case "roleasuser":
                    domain.AddUser(name, "pw");
                    // Users and roles share one set of names: a role named like an existing user
                    // is refused with the role duplicate code, and the next case does the reverse.
                    act = () => domain.AddRole(name);
                    break;
                case "userasrole":
                    domain.AddRole(name);
                    act = () => domain.AddUser(name, "pw");
                    break;
                case "unit":
                    domain.AddUnit(name);
                    act = () => domain.AddUnit(name);
                    break;
                case "current":
                    // The admin is the user this domain is logged in as.
                    act = () => domain.GetUser(_db.Admin).Delete();
                    break;
                case "shadow":
                    // a temp table named like a metadata table must not lend its rows to the functions
                    domain.AddUser(name, "pw");
                    // The underlying connection of a domain logged in as the new user is opened
                    // directly so raw SQL can run in its session.
                    var con = _db.Connect(name, "pw").DbAccess.DbConnection;
                    con.Open();
                    try { new OdbcCommand("create temp table meta_users as select 'ruleshadow'::varchar as user_name, 1 as can_change_security; grant select on meta_users to public", con).ExecuteNonQuery(); }
                    catch (DbException) { }
                    act = () => new OdbcCommand("select meta_add_role('ruleshadow')", con).ExecuteNonQuery();
                    break;
                default:
                    domain.AddUser(name, "pw");
                    // This is the "noright" case: a user without the security right tries to add a
                    // role through a domain of its own.
                    act = () => _db.Connect(name, "pw").AddRole(name);
                    break;
            }
            // ThrowsAny also accepts types derived from DbException, such as the ODBC one, and the
            // code read from the exception must equal the expected rule.
            Assert.Equal(expected, Assert.ThrowsAny<DbException>(act).GetErrorCode());
        }
    }
}
