/*
 * Exercises the core's tables, columns, rows, permissions and recycle bin against one real
 * database built by DatabaseFixture. It also runs console table jobs after logging in as the
 * fixture's admin. All tests in the class share that database, so each test uses table, user and
 * role names of its own, and AccessLevels creates its users, roles and units only in the first
 * case that finds them missing. Core calls go through Domain objects from Connect, while console
 * jobs go through Run and are judged by their text output.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Lormevex.Core;
using Xunit;

namespace Lormevex.Tests
{
    /// <summary>
    /// Tables, columns, rows, permissions and the recycle bin through the core, and the console's
    /// table jobs, on a database of this class's own.
    /// </summary>
    public class SchemaDataTests : IClassFixture<DatabaseFixture>
    {
        /// <summary>
        /// xUnit builds this once for the class and disposes it after the last test; disposing
        /// uninstalls the metadata and drops the database.
        /// </summary>
        readonly DatabaseFixture _db;

        public SchemaDataTests(DatabaseFixture db)
        {
            _db = db;
        }

        /// <summary>
        /// Prepends the admin login line and appends exit. Carriage returns are removed so the
        /// expected text can use \n alone on any platform.
        /// </summary>
        string Run(params string[] lines)
        {
            return ConsoleRunner.Run(new[] { _db.Login() }.Concat(lines).Concat(new[] { "exit" }).ToArray()).Replace("\r", "");
        }

        /// <summary>A new table with the given name and a string column "title", all rights granted to the admin.</summary>
        Table NewTable(Domain domain, string name)
        {
            var table = domain.AddTable(name);
            table.AddColumn("title", ColumnType.String);
            // GrantAll gives the admin every right on the table; ListPermissionsJob shows this as
            // Update All.
            table.GrantAll();
            return table;
        }

        static DbErrorCode Code(Action action)
        {
            // Requires a DbException or a subclass and returns the core's error code from it, so
            // tests compare codes instead of message text.
            return Assert.ThrowsAny<DbException>(action).GetErrorCode();
        }

        [Fact]
        public void ListTablesJob()
        {
            var domain = _db.Connect();
            NewTable(domain, "lt_b").DisplayName = "Bee";
            NewTable(domain, "lt_a");
            var output = Run("listtables", "listtables -all");
            // Plain listtables prints names one per line in name order, so lt_a comes before lt_b
            // even though lt_b was made first. With -all, the display name follows in parentheses.
            Assert.Contains("lt_a\nlt_b\n", output);
            Assert.Contains("lt_a\nlt_b (Bee) \n", output);
        }

        [Fact]
        public void GrantJob()
        {
            var domain = _db.Connect();
            NewTable(domain, "gt");
            domain.AddUser("sdg1", "pw");
            domain.AddRole("sdgr");
            // The lines cover a grant with an action and a level, one with a level only, and a
            // second select grant to sdg1 at another level. They also cover an unknown table, an
            // unknown principal and an unknown action.
            var output = Run("grant -t gt -p sdg1 -a select -l own", "grant -t gt -p sdgr -l childunits", "grant -t gt -p sdg1 -a select -l unit",
                "grant -t nosuch", "grant -t gt -p nobody", "grant -t gt -a look", "listpermissions -t gt");
            Assert.Contains("Cannot find", output);
            var perms = domain.GetTable("gt").Permissions.Select(p => p.Principal.Name + " " + p.DataAction + " " + p.AccessLevel).ToList();
            Assert.Contains("sdg1 Select Unit", perms);
            // Without -a, a grant gives all four actions at the given level.
            Assert.Equal(new[] { "sdgr Delete ChildUnits", "sdgr Insert ChildUnits", "sdgr Select ChildUnits", "sdgr Update ChildUnits" },
                perms.Where(p => p.StartsWith("sdgr ")).OrderBy(p => p));
            Assert.Contains("sdgr: Insert ChildUnits\n", output);
        }

        [Fact]
        public void RevokeJob()
        {
            var domain = _db.Connect();
            NewTable(domain, "rt");
            domain.AddUser("sdr1", "pw");
            var output = Run("grant -t rt -p sdr1", "revoke -t rt -p sdr1 -a update", "revoke -t rt -p nobody", "listpermissions -t rt -p sdr1");
            // A grant with neither -a nor -l gives all four actions at level All. Revoking update
            // leaves select, insert and delete, listed in that order.
            Assert.Contains("sdr1: Select All\nsdr1: Insert All\nsdr1: Delete All\n", output);
            Assert.DoesNotContain("sdr1: Update", output);
            // A revoke without -a removes every remaining permission the principal holds on the
            // table.
            Run("revoke -t rt -p sdr1");
            Assert.Empty(domain.GetTable("rt").GetPrincipalPermissions("sdr1"));
        }

        [Fact]
        public void ListPermissionsJob()
        {
            var domain = _db.Connect();
            NewTable(domain, "lp1");
            NewTable(domain, "lp2");
            domain.AddUser("sdl1", "pw");
            domain.AddRole("sdlr");
            var output = Run("grant -t lp1 -p sdl1 -a select -l own", "grant -t lp2 -p sdlr -a delete -l parentunits",
                "listpermissions -p sdl1", "listpermissions -p sdlr -a delete", "listpermissions -t lp2 -l all", "listpermissions -p nobody");
            // Listing by principal prints every table name, with the matching lines indented below
            // it and a blank line after each table; lp2 therefore shows nothing for sdl1.
            Assert.Contains("lp1\n     sdl1: Select Own\n\nlp2\n\n", output);
            Assert.Contains("lp1\n\nlp2\n     sdlr: Delete ParentUnits\n\n", output);
            Assert.Contains(_db.Admin + ": Update All\n", output);
            // The level filter keeps the admin's All rights on lp2, and sdlr's ParentUnits line
            // must not lead into them in that listing.
            Assert.DoesNotContain("sdlr: Delete ParentUnits\n" + _db.Admin, output);
        }

        [Fact]
        public void ColumnKindsRoundTrip()
        {
            var t = _db.Connect().AddTable("kinds");
            t.GrantAll();
            // Each column kind except TimeSpan gets one column named after it in lower case, and
            // the dictionary maps each kind to its column.
            var cols = Enum.GetValues(typeof(ColumnType)).Cast<ColumnType>().Where(k => k != ColumnType.TimeSpan)
                .ToDictionary(k => k, k => t.AddColumn("c_" + k.ToString().ToLower(), k));
            var when = new DateTime(2024, 5, 6, 7, 8, 9);
            var guid = Guid.NewGuid();
            // Reference and Enumeration are written as null. The others use values such as a
            // negative short, 1L << 40 (1099511627776) and a 5000-character text.
            var values = new Dictionary<ColumnType, object>
            {
                { ColumnType.String, "abc" }, { ColumnType.SmallInteger, (short)-5 }, { ColumnType.Reference, null },
                { ColumnType.Decimal, 12.345m }, { ColumnType.Integer, 123456 }, { ColumnType.Enumeration, null },
                { ColumnType.DateTime, when }, { ColumnType.Boolean, true }, { ColumnType.Binary, new byte[] { 1, 2, 3 } },
                { ColumnType.BigInteger, 1L << 40 }, { ColumnType.Guid, guid }, { ColumnType.Text, new string('x', 5000) }
            };
            // One value per column goes in, and the returned id is what ReadRow takes.
            var id = t.InsertRow(values.Select(v => cols[v.Key].Value(v.Value)).ToArray());
            // ReadRow fills these empty value objects in place. Each one knows its column, which
            // keys the dictionary below.
            var read = cols.Values.Select(c => c.EmptyValue()).ToArray();
            Assert.True(t.ReadRow(id, read));
            var r = read.ToDictionary(v => v.Column.ColumnType);
            Assert.Equal("abc", r[ColumnType.String].GetString());
            Assert.Equal((short)-5, r[ColumnType.SmallInteger].GetSmallInteger());
            Assert.Equal(12.345m, r[ColumnType.Decimal].GetDecimal());
            Assert.Equal(123456, r[ColumnType.Integer].GetInteger());
            Assert.Equal(when, r[ColumnType.DateTime].GetDateTime());
            Assert.True(r[ColumnType.Boolean].GetBoolean());
            Assert.Equal(new byte[] { 1, 2, 3 }, r[ColumnType.Binary].GetBinary());
            Assert.Equal(1L << 40, r[ColumnType.BigInteger].GetBigInteger());
            Assert.Equal(guid, r[ColumnType.Guid].GetGuid());
            Assert.Equal(5000, r[ColumnType.Text].GetString().Length);
            Assert.Null(r[ColumnType.Reference].GetGuid());
            // System columns are read the same way: Owner is the inserting login, IsActive is
            // true, RowVersion is set and CreatedOn lies within five minutes of now.
            var sys = new Column[] { t.SystemColumns.Owner, t.SystemColumns.IsActive, t.SystemColumns.RowVersion, t.SystemColumns.CreatedOn }
                .Select(c => c.EmptyValue()).ToArray();
            Assert.True(t.ReadRow(id, sys));
            Assert.Equal(_db.Admin, sys[0].GetString());
            Assert.True(sys[1].GetBoolean());
            Assert.NotEqual(Guid.Empty, sys[2].GetGuid());
            Assert.InRange(sys[3].GetDateTime().Value, DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5));
            // A second connection must report the same set of non-system column kinds, so the
            // kinds survive a reload from the database.
            Assert.Equal(cols.Keys.OrderBy(k => k), _db.Connect().GetTable("kinds").Columns.Where(c => !c.IsSystem).Select(c => c.ColumnType).OrderBy(k => k));
        }

        [Fact]
        public void ColumnRules()
        {
            var t = NewTable(_db.Connect(), "rules");
            var title = (StringColumn)t.GetColumn("title");
            var i = IntColumn.Add(t, "i");
            var si = (SmallIntColumn)t.AddColumn("si", ColumnType.SmallInteger);
            var bi = (BigIntColumn)t.AddColumn("bi", ColumnType.BigInteger);
            var d = DecimalColumn.Add(t, "d");
            var dt = (DateTimeColumn)t.AddColumn("dt", ColumnType.DateTime);
            var e = EnumColumn.Add(t, "e");
            var r = RefColumn.Add(t, "r");
            var b = BoolColumn.Add(t, "b");
            // The title takes at most 3 characters, must not be null and defaults to def. The
            // column i lies within 1..10 and defaults to 5.
            title.MaxLength = 3;
            title.IsNotNull = true;
            title.DefaultValue = "def";
            i.Minimum = 1;
            i.Maximum = 10;
            i.DefaultValue = 5;
            si.Maximum = 7;
            bi.Minimum = 0;
            // Precision 4 with scale 1 allows up to 999.9 with one decimal place. Below, 1000 has
            // too many digits and 123.45 has too many decimals, so both are rejected.
            d.Precision = 4;
            d.Scale = 1;
            dt.Minimum = new DateTime(2000, 1, 1);
            e.AddMember(1).DisplayName = "one";
            r.AddTarget(t);
            b.DefaultValue = true;
            // A row inserted with no values takes each default: def, 5 and true.
            var id = t.InsertRow();
            Assert.Equal("def", title.Read(id).GetString());
            Assert.Equal(5, i.Read(id).GetInteger());
            Assert.True(b.Read(id).GetBoolean());
            // Each value breaks one rule set above, such as 11 above i's maximum or 8 above si's,
            // and each insert must fail.
            foreach (var bad in new[] { title.Value("abcd"), title.Value(null), i.Value(0), i.Value(11), si.Value((short)8), bi.Value(-1L),
                d.Value(123.45m), d.Value(1000m), dt.Value(new DateTime(1999, 1, 1)), e.Value(2) })
                Assert.ThrowsAny<DbException>(() => t.InsertRow(bad));
            // While reference checking is on, a reference to a row that does not exist fails with
            // its own code.
            Assert.Equal(DbErrorCode.ReferencedRowWasNotFound, Code(() => t.InsertRow(r.Value(Guid.NewGuid()))));
            // Values exactly on the limits pass: 999.9, member 1, an existing row and the minimum
            // date itself.
            t.InsertRow(d.Value(999.9m), e.Value(1), r.Value(id), dt.Value(new DateTime(2000, 1, 1)));
            // With value checking and reference checking off, an unknown member and a dangling
            // reference are stored.
            e.HasValueChecking = false;
            r.HasReferenceChecking = false;
            t.InsertRow(e.Value(2), r.Value(Guid.NewGuid()));
            // A fresh connection reads the limits, the default and the member's display name back
            // from the database.
            var fresh = (IntColumn)_db.Connect().GetTable("rules").GetColumn("i");
            Assert.Equal(new int?[] { 1, 10, 5 }, new[] { fresh.Minimum, fresh.Maximum, fresh.DefaultValue });
            Assert.Equal("one", ((EnumColumn)fresh.Table.GetColumn("e")).GetMember(1).DisplayName);
            var g = (GuidColumn)t.AddColumn("g", ColumnType.Guid);
            var guid = Guid.NewGuid();
            g.DefaultValue = guid;
            // The reference default is the id of the first row inserted above.
            r.DefaultValue = id;
            d.DefaultValue = 2.5m;
            d.Minimum = -1m;
            d.Maximum = 100m;
            dt.DefaultValue = new DateTime(2020, 1, 1);
            dt.Maximum = new DateTime(2030, 1, 1);
            e.DefaultValue = 1;
            var row = t.InsertRow();
            Assert.Equal(new object[] { guid, id, 2.5m, new DateTime(2020, 1, 1), 1 }, new object[] { g.Read(row).GetGuid(),
                r.Read(row).GetGuid(), d.Read(row).GetDecimal(), dt.Read(row).GetDateTime(), e.Read(row).GetInteger() });
            // Once Maximum is 100, the value 100.5 is rejected even though it fits precision 4 and
            // scale 1.
            Assert.ThrowsAny<DbException>(() => t.InsertRow(d.Value(100.5m)));
            // After member 1 is renumbered to 3, deleting 3 succeeds once, and a second delete
            // reports the member as nonexistent.
            e.GetMember(1).Value = 3;
            e.DeleteMember(3);
            Assert.Equal(DbErrorCode.DeletingNonexistentEnumMember, Code(() => e.DeleteMember(3)));
            // Four rows remain: the default row, the boundary row, the unchecked row and the
            // second default row; none of the failed inserts added one.
            Assert.Equal(4, t.RowCount);
        }

        [Fact]
        public void SchemaErrors()
        {
            var domain = _db.Connect();
            var t = NewTable(domain, "errs");
            var child = NewTable(domain, "errs_child");
            var r = RefColumn.Add(child, "parent");
            var target = r.AddTarget(t);
            // Names compare without regard to case, so TITLE clashes with title.
            Assert.Equal(DbErrorCode.AddingTableWithDuplicateName, Code(() => domain.AddTable("errs")));
            Assert.Equal(DbErrorCode.AddingColumnWithDuplicateName, Code(() => t.AddColumn("TITLE", ColumnType.Integer)));
            // This is rejected with ArgumentException, so no error code is read.
            Assert.Throws<ArgumentException>(() => t.AddColumn("limit", ColumnType.Integer)); // a PostgreSQL keyword
            Assert.Equal(DbErrorCode.DeletingSystemColumn, Code(() => t.SystemColumns.Owner.Delete()));
            Assert.Equal(DbErrorCode.RenamingSystemColumn, Code(() => t.SystemColumns.Owner.Name = "boss"));
            Assert.Equal(DbErrorCode.AddingDuplicateRefTarget, Code(() => r.AddTarget(t)));
            // A grant of select clashes with the one GrantAll already made in NewTable.
            Assert.Equal(DbErrorCode.AddingDuplicateTablePermission, Code(() => t.Grant(DataAction.Select)));
            var title = t.GetColumn("title");
            // Looking up a column by id on a table it does not belong to yields null, not an
            // error.
            Assert.Null(child.GetColumn(title.Id)); // a column of another table
            // The unique index on title makes a second row titled a fail, and a second index on
            // the same column set is refused.
            t.AddIndex(true, title);
            Assert.Equal(DbErrorCode.AddingIndexWithDuplicateColumnSet, Code(() => t.AddIndex(title)));
            var parent = t.InsertRow(title.Value("a"));
            Assert.Equal(DbErrorCode.BreakingUniqueness, Code(() => t.InsertRow(title.Value("a"))));
            var kid = child.InsertRow(r.Value(parent));
            // The child row refers to the parent through a target without cascade delete. Deleting
            // the parent fails until cascade is switched on, after which the child row goes with
            // it.
            Assert.Equal(DbErrorCode.DeletingWhenThereAreRefsWithFalseCascadeDelete, Code(() => t.DeleteRow(parent)));
            target.HasCascadeDelete = true;
            Assert.True(t.DeleteRow(parent));
            Assert.False(child.ContainsRow(kid));
            r.DeleteTarget(t);
            Assert.Equal(DbErrorCode.DeletingNonexistentRefTarget, Code(() => r.DeleteTarget(t)));
            // A new connection reads the unit level security setting back.
            t.HasUnitLevelSecurity = true;
            Assert.True(_db.Connect().GetTable("errs").HasUnitLevelSecurity);
            // Deletes the first non-unique index; after the renames, two indexes remain and both
            // are unique.
            t.Indexes.First(x => !x.IsUnique).Delete();
            title.Name = "caption";
            t.Name = "errs2";
            Assert.Equal(new[] { "caption" }, domain.GetTable("errs2").Columns.Where(c => !c.IsSystem).Select(c => c.Name));
            Assert.Equal(new[] { true, true }, t.Indexes.Select(x => x.IsUnique));
            domain.DeleteTable(child);
            domain.DeleteTable(t);
            // The Table object outlives its deletion, and deleting it again reports
            // TableWasNotFound.
            Assert.Equal(DbErrorCode.TableWasNotFound, Code(() => t.Delete()));
        }

        /// <summary>Users a (unit top), b (unit child, inside top), c (no unit), all in role sdin
        /// inside role sdins, which may insert; each inserts a row, then one user gets the select level.</summary>
        [Theory]
        [InlineData(AccessLevel.Own, "sdc", "sdc")]
        [InlineData(AccessLevel.Unit, "sdb", "sdb")]
        [InlineData(AccessLevel.ChildUnits, "sda", "sda sdb")]
        [InlineData(AccessLevel.ParentUnits, "sdb", "sda sdb")]
        [InlineData(AccessLevel.ChildAndParentUnits, "sdb", "sda sdb")]
        [InlineData(AccessLevel.All, "sdc", "sda sdb sdc")]
        public void AccessLevels(AccessLevel level, string user, string visibleOwners)
        {
            var domain = _db.Connect();
            // The units, roles and users are made once in the shared database; later cases find
            // sda and reuse them.
            if (domain.GetUser("sda") == null)
            {
                var top = domain.AddUnit("sdtop");
                var sub = domain.AddUnit("sdsub");
                top.AddUnit(sub);
                var inner = domain.AddRole("sdin");
                // Because sdin sits inside sdins, the insert grant to sdins reaches all three
                // users through the nesting.
                domain.AddRole("sdins").AddRole(inner);
                foreach (var name in new[] { "sda", "sdb", "sdc" })
                    inner.AddUser(domain.AddUser(name, "pw"));
                top.AddUser(domain.GetUser("sda"));
                sub.AddUser(domain.GetUser("sdb"));
            }
            // Each level gets its own table, for example al_childunits for ChildUnits, so cases
            // never see each other's rows.
            var t = NewTable(domain, "al_" + level.ToString().ToLower());
            t.Grant("sdins", DataAction.Insert);
            t.Grant(user, DataAction.Select, level);
            // Each user inserts one row over its own connection, so that user becomes the row's
            // owner.
            var rows = new[] { "sda", "sdb", "sdc" }.ToDictionary(u => u, u => _db.Connect(u, "pw").GetTable(t.Name).InsertRow());
            var owners = new List<string>();
            var mine = _db.Connect(user, "pw").GetTable(t.Name);
            var owner = mine.SystemColumns.Owner.EmptyValue();
            // ReadAllRows fills owner and calls the callback once per row the user may select. For
            // example, with ChildUnits granted to sda in sdtop, the rows of sda and of sdb in the
            // child unit sdsub are visible, but not the row of sdc, who has no unit.
            mine.ReadAllRows(() => owners.Add(owner.GetString()), owner);
            Assert.Equal(visibleOwners, string.Join(" ", owners.OrderBy(o => o)));
            // The user may select but not delete, and without update, security or schema rights it
            // can neither change its own row nor grant permissions or alter the table.
            Assert.True(mine.Domain.CurrentUser.CanDo(mine.Id, DataAction.Select, user));
            Assert.False(mine.Domain.CurrentUser.CanDo(mine.Id, DataAction.Delete, user));
            Assert.Equal(DbErrorCode.InsufficientPrivilegesToUpdateTheRow, Code(() => mine.GetColumn("title").Update(rows[user], "x")));
            Assert.Equal(DbErrorCode.InsufficientPrivilegesToChangeSecurityPermissions, Code(() => mine.Grant(user, DataAction.Delete)));
            Assert.ThrowsAny<DbException>(() => mine.DisplayName = "mine");
            Assert.ThrowsAny<DbException>(() => mine.AddColumn("more", ColumnType.Integer));
        }

        [Fact]
        public void RecycleBin()
        {
            var domain = _db.Connect();
            var t = NewTable(domain, "bin");
            var title = t.GetColumn("title");
            var a = t.InsertRow(title.Value("a"));
            var b = t.InsertRow(title.Value("b"));
            // The recycle bin is a domain-wide setting on the shared database, so finally turns it
            // off even when an assertion fails.
            domain.HasRecycleBin = true;
            try
            {
                Assert.True(t.DeleteRow(a));
                // With the bin on, a deleted row moves from the visible count to the deleted
                // count, while the internal count still holds both rows: 1, 1 and 2.
                Assert.Equal(new long[] { 1, 1, 2 }, new[] { t.RowCount, t.DeletedRowCount, t.InternalRowCount });
                var deletedBy = t.SystemColumns.DeletedBy.EmptyValue();
                // Deleted rows are read from the internal table, where DeletedBy records the login
                // that deleted them.
                Assert.True(t.ReadRow(a, DataSource.InternalTable, deletedBy));
                Assert.Equal(_db.Admin, deletedBy.GetString());
                t.RestoreRow(a);
                Assert.Equal("a", title.Read(a).GetString());
                t.DeleteRow(b);
                // Deleting b from the internal table removes it for good, and a second try returns
                // false. This leaves 1 visible row (a), 0 deleted and 1 internal.
                Assert.True(t.DeleteRow(b, DataSource.InternalTable));
                Assert.False(t.DeleteRow(b, DataSource.InternalTable));
                Assert.Equal(new long[] { 1, 0, 1 }, new[] { t.RowCount, t.DeletedRowCount, t.InternalRowCount });
            }
            finally
            {
                domain.HasRecycleBin = false;
            }
            // With the bin off, deleting a removes it outright and leaves the internal table
            // empty.
            t.DeleteRow(a);
            Assert.Equal(0, t.InternalRowCount);
        }
    }
}
