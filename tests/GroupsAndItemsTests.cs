/*
 * Tests loading of category, group and item definitions from their XML files, and the mapping of
 * an item's or group's system folder below NavPane to the user's folder below UserDirectory. The
 * XML constants are written into a TestHost's NavPane tree before Load is called on them. Expected
 * paths keep the mix of '/' and '\\' that the methods return, so they are compared as exact
 * strings.
 */
namespace Gardatra.DataView.Tests
{
    using System.IO;
    using Gardatra.DataView.GroupsAndItems;
    using Xunit;

    public class GroupsAndItemsTests
    {
        private const string CategoryXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Category xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <Name>Demo</Name>
  <Caption>Demo-Statistiken</Caption>
  <TimeOut>30</TimeOut>
  <DatabaseType>Erp</DatabaseType>
  <DateFormat>dd.MM.yyyy</DateFormat>
  <DateSpanMode>MonthRange</DateSpanMode>
</Category>";

        private const string GroupXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Group><Name>Verkauf</Name><Caption>Verkauf</Caption></Group>";

        /// <summary>
        /// The SQL uses &amp;lt;KDNR&amp;gt; so the placeholder survives XML. After loading it
        /// reads '&lt;KDNR&gt;' again.
        /// </summary>
        private const string ItemXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Item xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <Name>Umsatz</Name>
  <Caption>Umsätze</Caption>
  <Format>
    <ColumnFormats>
      <anyType xsi:type=""ColumnFormat""><Type>Numeric</Type><FormatString>n2</FormatString><FieldName>Umsatz</FieldName><SummaryType>Sum</SummaryType></anyType>
    </ColumnFormats>
    <AllowExport>false</AllowExport>
  </Format>
  <SqlSelect>SELECT * FROM BELEG WHERE Kundennr = '&lt;KDNR&gt;'</SqlSelect>
  <Type>Grid</Type>
  <SubKey>Belegnr</SubKey>
</Item>";

        [Fact]
        public void CategoryGroupAndItemLoadFromTheirFiles()
        {
            using (TestHost host = new TestHost())
            {
                string group = host.NavPane + "Demo/Verkauf";
                Directory.CreateDirectory(group);
                File.WriteAllText(host.NavPane + "Demo/Description.xml", CategoryXml);
                File.WriteAllText(group + "/Group.xml", GroupXml);
                File.WriteAllText(group + "/Umsatz.xml", ItemXml);
                // A PNG with the item's base name next to its XML file is what ReadImage is
                // expected to find.
                new System.Drawing.Bitmap(16, 16).Save(group + "/Umsatz.png", System.Drawing.Imaging.ImageFormat.Png);

                Category category = Category.Load(host.NavPane + "Demo/Description.xml");
                Item item = Item.Load(Directory.GetFiles(group, "Umsatz.xml")[0]);

                Assert.Equal(Category.ExternalDatabaseType.Erp, category.DatabaseType);
                Assert.Equal("dd.MM.yyyy", category.DateFormat);
                Assert.Equal(TimeSpanMode.MonthRange, category.DateSpanMode);
                Assert.Equal("Verkauf", Group.Load(group + "/Group.xml").Caption);
                Assert.Equal("SELECT * FROM BELEG WHERE Kundennr = '<KDNR>'", item.SqlSelect);
                Assert.False(item.Format.AllowExport);
                FormatInfo.ColumnFormat column = (FormatInfo.ColumnFormat)Assert.Single(item.Format.ColumnFormats);
                Assert.Equal(FormatInfo.ColumnFormat.SumType.Sum, column.SummaryType);
                Assert.Equal("Umsatz.xml", item.GetFileName());
                Assert.NotNull(item.ReadImage());
                // A group file passed to Category.Load gives null rather than an exception.
                Assert.Null(Category.Load(group + "/Group.xml"));
            }
        }

        [Fact]
        public void ItemDirectoriesMapTheSystemFileToTheUserDirectory()
        {
            using (TestHost host = new TestHost())
            {
                // The path mixes '\\' and '/' on purpose. The expected directories show how each
                // separator is carried into the results.
                Item item = new Item { _FileName = host.NavPane + "Demo\\Verkauf/Umsatz.xml" };

                Assert.Equal(host.NavPane + "Demo\\Verkauf", item.GetSystemGroupDir());
                Assert.Equal(host.NavPane + "Demo", item.GetSystemCategoryDir());
                // The user directories sit below UserDirectory in DEMO\Navpane, followed by the
                // item's path relative to NavPane.
                Assert.Equal(host.UserDirectory + "DEMO\\Navpane\\Demo\\Verkauf", item.GetUserGroupDir(false));
                Assert.Equal(host.UserDirectory + "DEMO\\Navpane\\Demo", item.GetUserCategoryDir(false));
                // With true, the settings file is the item file name plus ".Layout" in the user
                // group directory. After these calls that directory exists on disk.
                Assert.Equal(host.UserDirectory + "DEMO\\Navpane\\Demo\\Verkauf\\Umsatz.xml.Layout", item.GetSettingsFileName(true));
                Assert.True(Directory.Exists(host.UserDirectory + "DEMO/Navpane/Demo/Verkauf"));
                // With false, no settings file name is returned here and the result is empty.
                Assert.Equal(string.Empty, item.GetSettingsFileName(false));
                Assert.Equal(host.UserDirectory + "DEMO\\Navpane\\Demo\\Verkauf\\Umsatz", item.GetLayoutPrintDir(false, false));
                // The second flag chooses between the user's folder and the system folder for the
                // item's print layouts, both named after the item without ".xml".
                Assert.Equal(host.NavPane + "Demo\\Verkauf\\Umsatz", item.GetLayoutPrintDir(false, true));
            }
        }

        [Fact]
        public void GroupSettingsFallBackToTheGroupFolderUntilTheUserHasOne()
        {
            using (TestHost host = new TestHost())
            {
                Group group = new Group { _FileName = host.NavPane + "Demo/Verkauf/Group.xml" };

                // Before the user has a folder, false gives the group's own folder. The call with
                // true then yields the user folder, and from then on false returns it too, so the
                // order of these three asserts matters.
                Assert.Equal(host.NavPane + "Demo/Verkauf\\", group.GetSettingSettingsDir(false));
                Assert.Equal(host.UserDirectory + "DEMO\\Navpane\\Demo\\Verkauf\\", group.GetSettingSettingsDir(true));
                Assert.Equal(host.UserDirectory + "DEMO\\Navpane\\Demo\\Verkauf\\", group.GetSettingSettingsDir(false));
            }
        }
    }
}
