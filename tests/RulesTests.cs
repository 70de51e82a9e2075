/*
 * Checks rules outside any pane: period date ranges, item signatures, user and group visibility,
 * blanking of unreadable columns in SQL, connection-string timeouts and contact SQL fragments.
 * Tests that need the host's user, rights, tables or unit of work create a TestHost in a using
 * block.
 */
namespace Gardatra.DataView.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;
    using APContactModuleLib;
    using APDatabaseLib;
    using Gardatra.Common;
    using Gardatra.Common.Permissions;
    using Gardatra.DataView.GroupsAndItems;
    using Gardatra.DataView.Permissions;
    using Xunit;

    public class RulesTests
    {
        [Theory]
        [InlineData(SelectedType.Month, "2024-02-01", "2024-02-29")]
        [InlineData(SelectedType.Quarter, "2024-07-01", "2024-09-30")]
        [InlineData(SelectedType.Year, "2024-01-01", "2024-12-31")]
        [InlineData(SelectedType.All, "1950-01-01", "2049-01-01")]
        [InlineData(SelectedType.Free, "2023-05-06", "2023-07-08")]
        public void PeriodDatesFollowTheSelectedType(SelectedType type, string from, string to)
        {
            // Every field is set, so only SelectedType decides the range: month 2 of 2024 ends on
            // the 29th (leap year), quarter 3 spans July to September, All gives a fixed range
            // ignoring Year, and Free takes From and To ignoring Year.
            TimeSpanSettings settings = new TimeSpanSettings { Year = 2024, Month = 2, Quarter = 3, From = new DateTime(2023, 5, 6), To = new DateTime(2023, 7, 8), SelectedType = type };

            Assert.Equal(DateTime.Parse(from), settings.GetFromDate());
            Assert.Equal(DateTime.Parse(to), settings.GetToDate());
        }

        [Fact]
        public void SignatureHoldsOnlyForTheSignedSql()
        {
            Item item = new Item { SqlSelect = "SELECT * FROM ADDRESSES" };
            // The signature is computed over the current SQL; any change to it, even appending "
            // WHERE 1=1", makes it invalid.
            item.Sign();

            Assert.True(item.IsSignatureValid());
            item.SqlSelect += " WHERE 1=1";
            Assert.False(item.IsSignatureValid());
        }

        [Fact]
        public void ItemUsersAndGroupsLimitWhoSeesTheStatistic()
        {
            using (new TestHost())
            {
                // An item with no users or groups is visible to all. The host user "demo" or group
                // "vertrieb" is enough; a list with neither hides it. The CRM test matches the
                // same group as VERTRIEB.
                Assert.True(new Item().HasUserPermission());
                Assert.True(new Item { Users = new List<string> { "demo" } }.HasUserPermission());
                Assert.True(new Item { Users = new List<string> { "CHEF" }, Groups = new List<string> { "vertrieb" } }.HasUserPermission());
                Assert.False(new Item { Users = new List<string> { "CHEF" }, Groups = new List<string> { "EINKAUF" } }.HasUserPermission());
            }
        }

        [Fact]
        public void ColumnsTheUserMayNotReadAreBlankedAlsoAfterAnAlias()
        {
            using (TestHost host = new TestHost())
            {
                // Column 2 is the one the assertion shows replaced, KUNDENNR.
                host.Permissions.SetColumnRight(2, ColumnRight.None);

                string sql = new PermissionHelper().ConvertSQL("SELECT [ADDRESSES].[NAME] AS [Name], [ADDRESSES].[KUNDENNR], [ADDRESSES].[ID] FROM [ADDRESSES] WHERE [ADDRESSES].[KUNDENNR] <> ''");

                // Only the select-list entry is replaced by " Null "; the aliased NAME stays, and
                // the same column in WHERE is left untouched.
                Assert.Equal("SELECT [ADDRESSES].[NAME] AS [Name],  Null , [ADDRESSES].[ID] FROM [ADDRESSES] WHERE [ADDRESSES].[KUNDENNR] <> ''", sql);
                // "from" inside a column name, an alias and a string literal must not be taken as
                // the end of the select list, so the last column is still blanked.
                Assert.Equal("SELECT [ADDRESSES].[FROMDATE], [ADDRESSES].[NAME] AS [Name from CRM], 'from' AS X,  Null  FROM [ADDRESSES]", new PermissionHelper().ConvertSQL("SELECT [ADDRESSES].[FROMDATE], [ADDRESSES].[NAME] AS [Name from CRM], 'from' AS X, [ADDRESSES].[KUNDENNR] FROM [ADDRESSES]"));
            }
        }

        [Fact]
        public void ConnectionTimeoutIsAppendedOnce()
        {
            using (TestHost host = new TestHost())
            {
                Func<ConnectionManager, string> connectionString = c => ((IDbConnection)typeof(ConnectionManager).GetField("_Connection", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(c)).ConnectionString;
                ConnectionManager first = new ConnectionManager();
                ConnectionManager second = new ConnectionManager();
                ConnectionManager crm = new ConnectionManager();
                GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork.ConnectionString = "Server=crm;Database=crm";

                // No timeout in the string, so one is appended; the null key falls back to ID.
                first.CreateSqlServerConnection("Server=s;Database=d", null, 30);
                // The string already has "Connect Timeout", so no second timeout is added.
                second.CreateSqlServerConnection("Server=s;Connect Timeout=5", "KUNDENNR", 30);
                // The CRM connection takes its string from the default unit of work and gets SQL
                // Server type, yyyyMMdd dates and a non-string key.
                crm.CreateGardatraConnection(null, 20);

                Assert.Equal("Server=s;Database=d;Connection Timeout=30", connectionString(first));
                Assert.Equal("ID", first.Key);
                Assert.Equal("Server=s;Connect Timeout=5", connectionString(second));
                Assert.Equal("Server=crm;Database=crm;Connection Timeout=20", connectionString(crm));
                Assert.Equal(ConnectionManager.ConnectionType.SqlServer, crm.ConectionType);
                Assert.Equal("yyyyMMdd", crm.DateFormat);
                Assert.False(crm.IsKeyString);
            }
        }

        [Fact]
        public void ContactFragmentsFollowTheHostsFieldRightsAndContactTypes()
        {
            using (TestHost host = new TestHost())
            {
                TableDef contacts = host.Database.Engine.AddTable("CONTACTS", "Kontakte");
                contacts.AddField(11, "CONTACTFREEA", "Frei A");
                contacts.AddField(12, "CONTACTFREEB", "Frei B");
                contacts.AddField(13, "CONTACTFREEC", "Projekt [intern]");
                contacts.AddField(14, "CONTACTFREED", "Frei D");
                // Fields 12 and 14 are unreadable, so only Frei A and the bracketed caption
                // remain; its closing bracket is doubled inside the alias.
                host.Permissions.SetColumnRight(12, ColumnRight.None);
                host.Permissions.SetColumnRight(14, ColumnRight.None);
                APContactManagerClass.Types.Clear();
                // Type names go into a CASE on the contact type column; the apostrophe is doubled
                // in the SQL literal.
                APContactManagerClass.Types.Add(new APContactType { ShortName = "TEL", Name = "Telefonat" });
                APContactManagerClass.Types.Add(new APContactType { ShortName = "BES", Name = "Kunde's Besuch" });

                Assert.Equal("[CONTACTS].[CONTACTFREEA] as [Frei A],[CONTACTS].[CONTACTFREEC] as [Projekt [intern]]]", ContactsSqlBuilder.GetSqlForContactFree());
                Assert.Equal("CASE [CONTACTS].[ART] \r\n  WHEN 'TEL' THEN 'Telefonat'\r\n  WHEN 'BES' THEN 'Kunde''s Besuch'\r\nELSE [CONTACTS].[ART]  END AS [Kontakttyp] ", ContactsSqlBuilder.GetSqlForContactArt());
                // Removing rights for 11 and 13 does not change the fragment yet; only after the
                // unit of work is closed does it reflect them, and with no readable field it
                // becomes '' AS [ ].
                host.Permissions.SetColumnRight(11, ColumnRight.None);
                host.Permissions.SetColumnRight(13, ColumnRight.None);
                Assert.Contains("[Frei A]", ContactsSqlBuilder.GetSqlForContactFree());
                GardatraMain.UnitOfWorkProvider.CloseUnitOfWork();
                Assert.Equal("'' AS [ ]", ContactsSqlBuilder.GetSqlForContactFree());
            }
        }
    }
}
