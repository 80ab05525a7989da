/*
 * Builds a sample database once through the core, then drives the console's backup and restore
 * commands against it and inspects the zip packages they write. Run feeds console lines between a
 * login and an exit. Parts turns a package into comparable text. The include-filter theory scans
 * that text for markers. The round-trip test compares an original backup with one taken after
 * restoring it into a second fresh database.
 */
using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Lormevex.Core;
using Lormevex.Core.Dto;
using Xunit;

namespace Lormevex.Tests
{
    /// <summary>
    /// The console's backup and restore jobs on a database of this class's own, filled through the core with two
    /// tables, columns of every kind, an index, rows (one in the recycle bin), users, roles, units, permissions and options.
    /// </summary>
    public class BackupRestoreTests : IClassFixture<DatabaseFixture>
    {
        const string Done = "The command completed successfully.";
        readonly DatabaseFixture _db;

        public BackupRestoreTests(DatabaseFixture db)
        {
            _db = db;
            var domain = db.Connect();
            // xUnit builds the class anew for every test, but the fixture database lives for the
            // whole class. This guard stops the setup from running again and hitting the
            // duplicate-name rules for users, roles and units.
            if (domain.GetTable("brparent") != null) return;
            var user = domain.AddUser("brtuser", "pw");
            user.DisplayName = "Bee";
            user.CanChangeSchema = true;
            var role = domain.AddRole("brtrole");
            role.DisplayName = "Role";
            role.AddUser(user);
            // 'brtroles' holds 'brtrole' as a member role, and 'brtunits' holds 'brtunit' as a
            // child unit; the restore test looks for both nestings.
            domain.AddRole("brtroles").AddRole(role);
            var unit = domain.AddUnit("brtunit");
            unit.AddUser(user);
            domain.AddUnit("brtunits").AddUnit(unit);
            var parent = domain.AddTable("brparent");
            var title = (StringColumn)parent.AddColumn("title", ColumnType.String);
            title.MaxLength = 20;
            parent.GrantAll();
            var child = domain.AddTable("brchild");
            child.DisplayName = "Child";
            child.HasUnitLevelSecurity = true;
            child.GrantAll();
            // This role grant at unit level is what the restore test expects back as "brtrole:
            // Select Unit".
            child.Grant(role, DataAction.Select, AccessLevel.Unit);
            // The kinds keep ColumnType's declaration order with TimeSpan left out. The casts on
            // c[2], c[3], c[4], c[5] and c[7] and the order of the values array all rely on that
            // order.
            var kinds = Enum.GetValues(typeof(ColumnType)).Cast<ColumnType>().Where(k => k != ColumnType.TimeSpan).ToArray();
            var c = kinds.Select(k => child.AddColumn("c" + k.ToString().ToLower(), k)).ToArray();
            ((EnumColumn)c[5]).AddMember(1).DisplayName = "one";
            ((RefColumn)c[2]).AddTarget(parent).HasCascadeDelete = true;
            ((DecimalColumn)c[3]).Precision = 8;
            ((DecimalColumn)c[3]).Scale = 3;
            ((IntColumn)c[4]).Minimum = 0;
            ((IntColumn)c[4]).DefaultValue = 5;
            ((BoolColumn)c[7]).DefaultValue = true;
            // Because c[0] is not null, the second row inserted below still has to give it a
            // value.
            c[0].IsNotNull = true;
            child.AddIndex(true, c[4], c[0]);
            var p1 = parent.InsertRow(title.Value("p1"));
            var p2 = parent.InsertRow(title.Value("p2"));
            title.Update(p1, "p1b");
            var values = new object[] { "abc", (short)-5, p1, 12.345m, 7, 1, new DateTime(2021, 2, 3, 4, 5, 6, 789), false,
                new byte[] { 0, 1, 255 }, 1L << 40, Guid.NewGuid(), "a\r\nb <&>" };
            child.InsertRow(c.Select((col, i) => col.Value(values[i])).ToArray());
            // This second row sets only c[0], to the empty string, and leaves every other column
            // unset.
            child.InsertRow(c[0].Value(""));
            // The recycle bin is switched on before the delete, so p2 stays as a deleted row; the
            // backup shows it as isActive="False", marker D.
            domain.HasRecycleBin = true;
            parent.DeleteRow(p2);
        }

        static string Run(DatabaseFixture db, params string[] lines)
        {
            // The login comes first and the exit last; carriage returns are removed so the asserts
            // can use \n alone.
            return ConsoleRunner.Run(new[] { db.Login() }.Concat(lines).Concat(new[] { "exit" }).ToArray()).Replace("\r", "");
        }

        /// <summary>The backup file's parts as text, by part name, without the backup's own date and author; rows sorted.</summary>
        static string[] Parts(string file)
        {
            using (var package = Package.Open(file, FileMode.Open, FileAccess.Read))
                return package.GetParts().OrderBy(p => p.Uri.ToString()).Select(p =>
                {
                    // For each part, the <backup ...> start tag is stripped and the text is split
                    // before each "<row ". The pieces are sorted and joined behind the part URI,
                    // so two backups whose rows come in a different order still compare equal.
                    using (var reader = new StreamReader(p.GetStream()))
                        return p.Uri + string.Concat(Regex.Split(Regex.Replace(reader.ReadToEnd(), "<backup [^>]*>", ""), "(?=<row )").OrderBy(r => r));
                }).ToArray();
        }

        /// <summary>Markers: T tables, P permissions, U users, R roles, N units, O options, W rows, V system columns, D deleted rows.</summary>
        [Theory]
        [InlineData("", "TPURNOWVD")]
        [InlineData("-i all", "TPURNOWVD")]
        [InlineData("-i metadata", "TPURN")]
        [InlineData("-i schema", "T")]
        [InlineData("-include schema permissions", "TP")]
        [InlineData("-i security", "URN")]
        [InlineData("-i units", "N")]
        [InlineData("-i roles", "R")]
        [InlineData("-i users", "U")]
        [InlineData("-i permissions", "")]
        [InlineData("-i data", "WVD")]
        [InlineData("-i rows", "W")]
        [InlineData("-i rows systemcolumns", "WV")]
        [InlineData("-i rows deletedrows", "WD")]
        [InlineData("-i systemcolumns deletedrows", "")]
        [InlineData("-i domainoptions", "O")]
        [InlineData("-i nosuch", null)]
        public void BackupJob(string include, string expected)
        {
            // The empty case relies on the default file name and passes no -file option; every
            // other case writes brinclude.zip.
            var file = include == "" ? BackupTask.DefaultFileName : "brinclude.zip";
            // The file is deleted first so the existence check and the parsed parts reflect this
            // run only.
            File.Delete(file);
            var output = Run(_db, "backup " + (include == "" ? "" : "-file " + file + " ") + include);
            if (expected == null)
            {
                Assert.Contains("Wrong value of -include.", output);
                Assert.False(File.Exists(file));
                return;
            }
            Assert.Contains(Done, output);
            var text = string.Concat(Parts(file));
            // Each marker sits at the same index as its letter in "TPURNOWVD". " version=" stands
            // for system columns, and isActive="False" stands for deleted rows.
            var markers = new[] { "<table v=", "<permission v=", "<user v=", "<role v=", "<unit v=", "<domainOptions", "<row v=", " version=", "isActive=\"False\"" };
            // Keeps, in order, the letters whose marker occurs. For example, "-i rows deletedrows"
            // finds "<row v=" and isActive="False", giving "WD".
            Assert.Equal(expected, string.Concat("TPURNOWVD".Where((m, i) => text.Contains(markers[i]))));
        }

        [Fact]
        public void RestoreJob()
        {
            Run(_db, "backup -f brrestore.zip");
            using (var db = new DatabaseFixture())
            {
                var output = Run(db, "restore -f brrestore.zip", "listtables -all", "listusers -all", "listroleprincipals -role brtroles",
                    "listunitchildren -unit brtunits", "listpermissions -t brchild");
                // Both tables must be processed, in either order, between the metadata line and
                // the success message.
                Assert.Matches("Processing the metadata.\n(Processing 'br(child|parent)' table.\n){2}" + Done, output);
                Assert.Contains("brchild (Child) \nbrparent\n", output);
                Assert.Contains("brtuser (Bee)\n", output);
                Assert.Contains(">brtrole\n", output);
                Assert.Contains(">brtunit\n", output);
                Assert.Contains("brtrole: Select Unit\n", output);
            }
        }

        [Theory]
        [InlineData("brnot.txt", "The file 'brnot.txt' is not a backup file.")]
        [InlineData("brnometa.zip", "The file 'brnometa.zip' is not a backup file.")]
        [InlineData("brnosuch.zip", "Could not find file")]
        [InlineData(".", "Access to the path")]
        public void RestoreOfFileThatIsNotABackup(string file, string message)
        {
            // Both bad inputs are rebuilt for every case: a plain text file, and a package with a
            // table data part but no metadata part.
            File.WriteAllText("brnot.txt", "text");
            using (var package = Package.Open("brnometa.zip", FileMode.Create))
                package.CreatePart(new Uri("/TableData/x.xml", UriKind.Relative), "text/xml");
            // "." names the working directory, so opening it as a file gives an access error;
            // brnosuch.zip does not exist.
            var output = Run(_db, "restore -file " + file);
            Assert.Contains(message, output);
            // Exactly one success message, the login's, means the restore itself did not report
            // success.
            Assert.Equal(2, output.Split(new[] { Done }, StringSplitOptions.None).Length);
        }

        [Fact]
        public void RowTimestampKeepsItsKind()
        {
            var row = new TableRowDataDto { CreatedOn = new DateTime(2021, 2, 3, 4, 5, 6, 789, DateTimeKind.Utc) };
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
                row.WriteXml(writer);
            var read = new TableRowDataDto();
            // The row is read back from the written XML; the asserts check that both the UTC kind
            // and the exact value, milliseconds included, survive.
            read.ReadXml(XmlReader.Create(new StringReader(text.ToString())));
            Assert.Equal(DateTimeKind.Utc, read.CreatedOn.Value.Kind);
            Assert.Equal(row.CreatedOn, read.CreatedOn);
        }

        [Fact]
        public void RestoredBackupComparesEqualRowForRow()
        {
            Run(_db, "backup -f brfirst.zip");
            using (var db = new DatabaseFixture())
            {
                // The backup is restored into a brand-new database, and that database is then
                // backed up in turn.
                Run(db, "restore -f brfirst.zip", "backup -f brsecond.zip");
                Assert.Contains(_db.DbName + "." + _db.Admin + ">", Run(_db)); // the restored logins keep their passwords on the server
                var first = Parts("brfirst.zip");
                // The backup has exactly three parts: the domain metadata and one data part per
                // table.
                Assert.Equal(new[] { "/Metadata/domain.xml", "/TableData/brchild.xml", "/TableData/brparent.xml" }, first.Select(p => p.Substring(0, p.IndexOf('<'))));
                // The second database's backup also lists its own admin, made by its install. That
                // entry is removed, and everything else must then match the first backup's
                // normalized text exactly.
                Assert.Equal(first, Parts("brsecond.zip").Select(p => p.Replace("<user v=\"1\" name=\"" + db.Admin + "\" logon=\"True\" changeSchema=\"True\" changeSecurity=\"True\" />", "")));
            }
        }
    }
}
