// Stand-in for the host's ERP binding (Gardatra.ErpConnectBL and the configuration module
// Gardatra.ErpConnectUI): the current binding, company and session, its settings and statistic
// permissions. The ERP system is not rebuilt: the session runs the SQL it is handed on the SQLite
// database named by its DatabaseFile setting, and records the row commands it receives.
namespace Gardatra.ErpConnectBL.Interfaces
{
    using System.Drawing;

    public class CommandItem
    {
        public string Name { get; set; }
        public string Caption { get; set; }
        public Image Image { get; set; }
    }
}

namespace Gardatra.ErpConnectBL.Configuration.Permission
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Which users or groups may see a statistic; statistics without an entry are visible.
    /// </summary>
    public class Permission
    {
        public Dictionary<string, List<string>> AllowedPrincipals { get; } = new Dictionary<string, List<string>>();

        public bool CheckIfVisible(string user, List<string> groups, string groupName, string fileName)
        {
            List<string> principals;
            if (!AllowedPrincipals.TryGetValue(groupName + "\\" + fileName, out principals))
            {
                return true;
            }
            return principals.Contains(user) || groups.Any(principals.Contains);
        }
    }
}

namespace Gardatra.ErpConnectBL.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    using Gardatra.ErpConnectBL.Interfaces;
    using Mono.Data.Sqlite;

    public enum ChangeType
    {
        ChangedCompany,
        ChangedSystem,
        ChangedSettings
    }

    public class ChangedEventArgs : EventArgs
    {
        public ChangedEventArgs(ChangeType changed)
        {
            Changed = changed;
        }

        public ChangeType Changed { get; }
    }

    public class ErpProvider
    {
        public enum BaseDir
        {
            AppPath,
            CommonFiles
        }
    }

    public class Company
    {
        public string Caption { get; set; }

        public override string ToString()
        {
            return Caption;
        }
    }

    /// <summary>
    /// The ERP binding's configuration module (Gardatra.ErpConnectUI): SHOWCONFIGDLG lets the user
    /// choose the linked company; another choice is announced as a company change.
    /// </summary>
    public class ErpConfigurationUI : PubIFLib.ICommandHandler
    {
        public List<Company> Companies { get; } = new List<Company>();
        public List<string> Commands { get; } = new List<string>();

        public void OnCommand(string command, object parameter)
        {
            Commands.Add(command);
            if (command != "SHOWCONFIGDLG" || Companies.Count == 0)
            {
                return;
            }
            using (Form form = new Form { Text = "ERP-Anbindung", Width = 300, Height = 220, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent })
            {
                ListBox list = new ListBox { Dock = DockStyle.Fill };
                list.Items.AddRange(Companies.ToArray());
                list.SelectedItem = Main.CurrentCompany;
                Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog() == DialogResult.OK && list.SelectedItem != null && list.SelectedItem != Main.CurrentCompany)
                {
                    Main.CurrentCompany = (Company)list.SelectedItem;
                    Main.RaiseChanged(ChangeType.ChangedCompany);
                }
            }
        }
    }

    public class ErpSession
    {
        public string NavPaneDirectoryName { get; set; }

        /// <summary>
        /// The SQLite database the ERP data is read from.
        /// </summary>
        public string DatabaseFile { get; set; }

        public List<CommandItem> RowCommands { get; } = new List<CommandItem>();
        public List<object> DoubleClickedRows { get; } = new List<object>();
        public List<KeyValuePair<CommandItem, object>> ClickedCommands { get; } = new List<KeyValuePair<CommandItem, object>>();

        /// <summary>
        /// Each column takes the type of its values. SQLite types each value, so a computed column
        /// (SUM, ...) may hold whole and broken numbers: such a column is decimal.
        /// </summary>
        public object CreateDataSource(string sql)
        {
            DataTable table = new DataTable();
            List<object[]> rows = new List<object[]>();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + DatabaseFile))
            using (SqliteCommand command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    Type[] declared = Enumerable.Range(0, reader.FieldCount).Select(reader.GetFieldType).ToArray();
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(values);
                    }
                    for (int i = 0; i < declared.Length; i++)
                    {
                        Type[] types = rows.Select(r => r[i].GetType()).Where(t => t != typeof(DBNull)).Distinct().ToArray();
                        table.Columns.Add(reader.GetName(i), types.Length == 0 ? declared[i] : types.Length == 1 ? types[0] : typeof(decimal));
                    }
                }
            }
            rows.ForEach(r => table.Rows.Add(r));
            return table;
        }

        public object CreateSubDataSource(string sql, object data)
        {
            return CreateDataSource(sql);
        }

        public void RowDoubleClick(object row)
        {
            DoubleClickedRows.Add(row);
        }

        public CommandItem[] GetContextMenuForRow(object row)
        {
            return RowCommands.ToArray();
        }

        public void ContextMenuItemClicked(CommandItem command, object row)
        {
            ClickedCommands.Add(new KeyValuePair<CommandItem, object>(command, row));
        }
    }

    public static class Main
    {
        public static ErpSession CurrentSession { get; set; }
        public static object CurrentBinding { get; set; }
        public static Company CurrentCompany { get; set; }
        public static ErpProvider.BaseDir CurrentBaseDir { get; set; }

        public static event EventHandler<ChangedEventArgs> ChangedEvent;

        /// <summary>
        /// The ERP side tells its listeners that the company or system changed.
        /// </summary>
        public static void RaiseChanged(ChangeType changed)
        {
            ChangedEvent?.Invoke(null, new ChangedEventArgs(changed));
        }
    }

    public static class Settings
    {
        public static string ProviderName { get; set; }
        public static string GardatraField { get; set; } = "ID";
        public static bool UsePermissions { get; set; }
        public static Permission.Permission Permission { get; } = new Permission.Permission();

        public static string GetGardatraField()
        {
            return GardatraField;
        }

        public static bool GetUsePermissions(string providerName)
        {
            return UsePermissions;
        }

        public static Permission.Permission GetPermission(string providerName)
        {
            return Permission;
        }
    }
}
