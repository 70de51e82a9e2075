// Stand-ins for the CRM host's COM type libraries (APDatabaseLib, APDatabaseManagerModuleLib,
// APDatabaseUILib, APSettingsManagerModuleLib, APSecurityManagerModuleLib, APContactModuleLib,
// APViewManagerModuleLib, APControlsLib, PubIFLib) and its module access (Gardatra.APUtil,
// Gardatra.Security). They are plain managed classes, not COM objects: they keep the tables, current
// address record, settings, rights and users that the example or a test sets, and record what the
// code hands to the host.
namespace APDatabaseLib
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    public enum APTable
    {
        apTblAddresses = 0,
        ADDRESSES = 0,
        apTblContacts = 1,
        CONTACTS = 1
    }

    [Flags]
    public enum APUpdateFlags
    {
        None = 0,
        Commit = 1,
        PostProcess = 2
    }

    public enum APPermissionTypes
    {
        adpExportRecords
    }

    public enum APRecordScope
    {
        apScopeAll,
        apScopeNoBookmark
    }

    public interface IAPFieldDef
    {
        int ID { get; }
        string LogicalName { get; }
        string UserLevelName { get; }
    }

    public interface IAPFieldDefs
    {
        IAPFieldDef GetFieldDefByName(string name);
    }

    public interface IAPFilter
    {
        string Name { get; }
        string SQLStatement { get; }
        object ParentTable { get; }
    }

    public interface IAPFilters : IEnumerable
    {
    }

    public interface IAPTableDef
    {
        string UserLevelName { get; }
        IAPFieldDefs FieldDefinions { get; }
        IAPFilters Filters { get; }
        string TranslateSQL(string sql, bool toLogical);
    }

    public interface IAPTableDefs
    {
        IAPTableDef GetTableDefByName(string name);
    }

    public interface IAPQuery
    {
        string QueryTableName { get; }
        int Count { get; }
    }

    public interface IAPRecordset
    {
        IAPQuery QueryObject { get; }
        bool IgnoreRequireInputFields { get; set; }
        string GetWhereSQL(bool withOrder, bool withQuery);
    }

    public interface IAPDatabaseSecurity
    {
        void TestUserPermission(APPermissionTypes permissionType, ref bool permission);
    }

    public interface IAPDatabaseEngine
    {
        IAPTableDefs TableDefinitions { get; }
        IAPDatabaseSecurity DatabaseSecurity { get; }
        IAPRecordset CreateRecordset(APTable table);
    }

    public interface APDatabaseEngine : IAPDatabaseEngine
    {
    }

    /// <summary>
    /// Names are looked up as the host writes them: ",NAME" or "{,NAME}", by logical or user level
    /// name, ignoring case.
    /// </summary>
    internal static class Names
    {
        internal static bool Match(string requested, string logicalName, string userLevelName)
        {
            string name = (requested ?? string.Empty).Trim('{', '}').TrimStart(',');
            return string.Compare(name, logicalName, true) == 0 || string.Compare(name, userLevelName, true) == 0;
        }
    }

    public class FieldDef : IAPFieldDef
    {
        public FieldDef(int id, string logicalName, string userLevelName)
        {
            ID = id;
            LogicalName = logicalName;
            UserLevelName = userLevelName;
        }

        public int ID { get; }
        public string LogicalName { get; }
        public string UserLevelName { get; }
    }

    public class Filter : IAPFilter
    {
        public string Name { get; set; }
        public string SQLStatement { get; set; }
        public object ParentTable { get; set; }
    }

    public class TableDef : IAPTableDef, IAPFieldDefs, IAPFilters
    {
        public TableDef(string logicalName, string userLevelName)
        {
            LogicalName = logicalName;
            UserLevelName = userLevelName;
        }

        public string LogicalName { get; }
        public string UserLevelName { get; }
        public List<FieldDef> Fields { get; } = new List<FieldDef>();
        public List<Filter> FilterList { get; } = new List<Filter>();
        public IAPFieldDefs FieldDefinions => this;
        public IAPFilters Filters => this;

        public FieldDef AddField(int id, string logicalName, string userLevelName)
        {
            FieldDef field = new FieldDef(id, logicalName, userLevelName);
            Fields.Add(field);
            return field;
        }

        public Filter AddFilter(string name, string sqlStatement)
        {
            Filter filter = new Filter { Name = name, SQLStatement = sqlStatement, ParentTable = this };
            FilterList.Add(filter);
            return filter;
        }

        public IAPFieldDef GetFieldDefByName(string name)
        {
            return Fields.FirstOrDefault(f => Names.Match(name, f.LogicalName, f.UserLevelName));
        }

        /// <summary>
        /// Stored filters name their fields as {user level name}; the translation gives the
        /// table's column names.
        /// </summary>
        public string TranslateSQL(string sql, bool toLogical)
        {
            return Regex.Replace(sql ?? string.Empty, @"\{([^}]+)\}", m =>
            {
                IAPFieldDef field = GetFieldDefByName(m.Groups[1].Value);
                return field == null ? m.Value : string.Format("[{0}].[{1}]", LogicalName, field.LogicalName);
            });
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return FilterList.GetEnumerator();
        }
    }

    public class Query : IAPQuery
    {
        public string QueryTableName { get; set; }
        public int Count { get; set; }

        /// <summary>
        /// The last condition the query manager was handed.
        /// </summary>
        public string Sql { get; set; }
    }

    public class Recordset : IAPRecordset
    {
        private readonly DatabaseEngine _Engine;
        private readonly APTable _Table;

        internal Recordset(DatabaseEngine engine, APTable table)
        {
            _Engine = engine;
            _Table = table;
        }

        public IAPQuery QueryObject => _Engine.GetQuery(_Table);

        public bool IgnoreRequireInputFields { get; set; }

        public string GetWhereSQL(bool withOrder, bool withQuery)
        {
            string where;
            return _Engine.WhereClauses.TryGetValue(_Table, out where) ? where : string.Empty;
        }
    }

    public class DatabaseSecurity : IAPDatabaseSecurity
    {
        public HashSet<APPermissionTypes> Granted { get; } = new HashSet<APPermissionTypes>();

        public void TestUserPermission(APPermissionTypes permissionType, ref bool permission)
        {
            permission = Granted.Contains(permissionType);
        }
    }

    /// <summary>
    /// The host's database: table definitions with fields and saved filters, the group rights'
    /// where clauses, the query of each table and the user's database rights.
    /// </summary>
    public class DatabaseEngine : APDatabaseEngine, IAPTableDefs
    {
        private readonly Dictionary<APTable, Query> _Queries = new Dictionary<APTable, Query>();

        public List<TableDef> Tables { get; } = new List<TableDef>();
        public Dictionary<APTable, string> WhereClauses { get; } = new Dictionary<APTable, string>();
        public DatabaseSecurity Security { get; } = new DatabaseSecurity();
        public IAPTableDefs TableDefinitions => this;
        public IAPDatabaseSecurity DatabaseSecurity => Security;

        public TableDef AddTable(string logicalName, string userLevelName)
        {
            TableDef table = new TableDef(logicalName, userLevelName);
            Tables.Add(table);
            return table;
        }

        public IAPTableDef GetTableDefByName(string name)
        {
            return Tables.FirstOrDefault(t => Names.Match(name, t.LogicalName, t.UserLevelName));
        }

        public Query GetQuery(APTable table)
        {
            Query query;
            if (!_Queries.TryGetValue(table, out query))
            {
                query = new Query { QueryTableName = table == APTable.ADDRESSES ? "QUERY_ADDRESSES" : "QUERY_CONTACTS" };
                _Queries[table] = query;
            }
            return query;
        }

        public IAPRecordset CreateRecordset(APTable table)
        {
            return new Recordset(this, table);
        }
    }
}

namespace APDatabaseManagerModuleLib
{
    using System;
    using System.Collections.Generic;
    using APDatabaseLib;

    public enum APSingleRecordUpdateFlags
    {
        None,
        FireGridReset
    }

    public interface IAPDataSource
    {
        object GetFieldValue(string fieldName);
    }

    public interface IAPSingleRecord
    {
        object DataSource { get; }
        bool AnyFieldChanged { get; }
        void SaveDataEx(APUpdateFlags flags, APSingleRecordUpdateFlags recordFlags);
    }

    public interface IAPDatabaseManager
    {
        bool IsDatabaseOpen();
        int GetTableIndex(string tableName);
        IAPSingleRecord GetCurrentSingleRecord(int tableIndex);
        IAPSingleRecord GetCurrentSingleRecordByName(string tableName);
        string ExtractAddressString(IAPSingleRecord record);
        APDatabaseEngine GetDatabaseEngine();
        int GetPermanentBookmark(int tableIndex);
        void set_Scope(int tableIndex, APRecordScope scope);
        IAPRecordset GetRecordSet(int tableIndex);
    }

    public interface APDatabaseManager : IAPDatabaseManager
    {
    }

    /// <summary>
    /// The host's current record: the host changes its fields when the user moves to another
    /// address.
    /// </summary>
    public class SingleRecord : IAPSingleRecord, IAPDataSource
    {
        public Dictionary<string, object> Fields { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public string AddressText { get; set; } = string.Empty;
        public bool AnyFieldChanged { get; set; }
        public int SaveCount { get; private set; }
        public object DataSource => this;

        public object GetFieldValue(string fieldName)
        {
            object value;
            return Fields.TryGetValue(fieldName.TrimStart(','), out value) ? value : null;
        }

        public void SaveDataEx(APUpdateFlags flags, APSingleRecordUpdateFlags recordFlags)
        {
            SaveCount++;
            AnyFieldChanged = false;
        }
    }

    public class DatabaseManager : APDatabaseManager
    {
        private readonly List<string> _Tables = new List<string> { ",ADDRESSES", ",CONTACTS" };

        public DatabaseEngine Engine { get; } = new DatabaseEngine();
        public SingleRecord CurrentAddress { get; } = new SingleRecord();
        public bool IsOpen { get; set; } = true;
        public Dictionary<int, APRecordScope> Scopes { get; } = new Dictionary<int, APRecordScope>();

        public bool IsDatabaseOpen()
        {
            return IsOpen;
        }

        public int GetTableIndex(string tableName)
        {
            return _Tables.FindIndex(t => string.Compare(t, tableName, true) == 0) + 1;
        }

        public IAPSingleRecord GetCurrentSingleRecord(int tableIndex)
        {
            return tableIndex == GetTableIndex(",ADDRESSES") ? CurrentAddress : null;
        }

        public IAPSingleRecord GetCurrentSingleRecordByName(string tableName)
        {
            return GetCurrentSingleRecord(GetTableIndex(tableName));
        }

        public string ExtractAddressString(IAPSingleRecord record)
        {
            return ((SingleRecord)record).AddressText;
        }

        public APDatabaseEngine GetDatabaseEngine()
        {
            return Engine;
        }

        /// <summary>
        /// The bookmark of the current address is its ID.
        /// </summary>
        public int GetPermanentBookmark(int tableIndex)
        {
            return Convert.ToInt32(CurrentAddress.GetFieldValue("ID"));
        }

        public void set_Scope(int tableIndex, APRecordScope scope)
        {
            Scopes[tableIndex] = scope;
        }

        public IAPRecordset GetRecordSet(int tableIndex)
        {
            return Engine.CreateRecordset(tableIndex == GetTableIndex(",CONTACTS") ? APTable.CONTACTS : APTable.ADDRESSES);
        }
    }
}

namespace APDatabaseUILib
{
    using APDatabaseLib;

    public interface IAPQueryManager
    {
        IAPRecordset QueryRecordset { get; set; }
        void DoQueryBySQL(string sql);
    }

    /// <summary>
    /// The host's address query: it keeps the condition it was handed on the recordset's query.
    /// The addresses it selects live in the CRM database, which this stand-in does not have.
    /// </summary>
    public class APQueryManagerClass : IAPQueryManager
    {
        public IAPRecordset QueryRecordset { get; set; }

        public void DoQueryBySQL(string sql)
        {
            ((Query)QueryRecordset.QueryObject).Sql = sql;
        }
    }
}

namespace APContactModuleLib
{
    using System.Collections.Generic;

    public interface IAPContactType
    {
        string ShortName { get; }
        string Name { get; }
    }

    public interface IAPContactTypes
    {
        int Count { get; }

        /// <summary>
        /// One-based, as in the host.
        /// </summary>
        IAPContactType this[int index] { get; }
    }

    public interface IAPContactManager
    {
        IAPContactTypes ContactTypes { get; }
    }

    public class APContactType : IAPContactType
    {
        public string ShortName { get; set; }
        public string Name { get; set; }
    }

    public class APContactManagerClass : IAPContactManager, IAPContactTypes
    {
        /// <summary>
        /// The contact types configured in the host.
        /// </summary>
        public static List<APContactType> Types { get; } = new List<APContactType>();

        public IAPContactTypes ContactTypes => this;

        public int Count => Types.Count;

        public IAPContactType this[int index] => Types[index - 1];
    }
}

namespace APViewManagerModuleLib
{
    using System.Collections.Generic;

    public interface IAPViewManagerExtensions1
    {
        void GotoItem(string tableName, string searchString);
    }

    /// <summary>
    /// The host's view manager: records the records it was asked to show.
    /// </summary>
    public class ViewManager : IAPViewManagerExtensions1
    {
        public List<string> Calls { get; } = new List<string>();

        public void GotoItem(string tableName, string searchString)
        {
            Calls.Add(tableName + ":" + searchString);
        }
    }
}

namespace APSettingsManagerModuleLib
{
    using System;
    using System.Collections.Generic;

    public enum APSettingsScope
    {
        APS_USER,
        apsSettingssystem
    }

    public interface IAPSettingsNode
    {
        string GetString(string name);
        bool GetBool(string name);
        int GetInt32(string name);
        void SetBool(string name, bool value);
        void SetInt32(string name, int value);
    }

    public interface IAPSettings : IAPSettingsNode
    {
        IAPSettingsNode OpenNode(string name, bool create, bool readOnly);
        void Save();
    }

    public interface IAPSettingsManager
    {
        IAPSettings OpenSettings(APSettingsScope scope, string name);
    }

    /// <summary>
    /// A settings node; reading a value that was never set fails, as in the host.
    /// </summary>
    public class SettingsNode : IAPSettingsNode
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
        public Dictionary<string, SettingsNode> Nodes { get; } = new Dictionary<string, SettingsNode>();

        public string GetString(string name)
        {
            return Convert.ToString(Values[name]);
        }

        public bool GetBool(string name)
        {
            return Convert.ToBoolean(Values[name]);
        }

        public int GetInt32(string name)
        {
            return Convert.ToInt32(Values[name]);
        }

        public void SetBool(string name, bool value)
        {
            Values[name] = value;
        }

        public void SetInt32(string name, int value)
        {
            Values[name] = value;
        }

        public void SetString(string name, string value)
        {
            Values[name] = value;
        }
    }

    public class Settings : SettingsNode, IAPSettings
    {
        public int SaveCount { get; private set; }

        public IAPSettingsNode OpenNode(string name, bool create, bool readOnly)
        {
            return GetNode(name);
        }

        public SettingsNode GetNode(string name)
        {
            SettingsNode node;
            if (!Nodes.TryGetValue(name, out node))
            {
                node = new SettingsNode();
                Nodes[name] = node;
            }
            return node;
        }

        public void Save()
        {
            SaveCount++;
        }
    }

    public class SettingsManager : IAPSettingsManager
    {
        private readonly Dictionary<string, Settings> _Settings = new Dictionary<string, Settings>();

        public Settings GetSettings(APSettingsScope scope, string name)
        {
            Settings settings;
            string key = scope + "|" + name;
            if (!_Settings.TryGetValue(key, out settings))
            {
                settings = new Settings();
                _Settings[key] = settings;
            }
            return settings;
        }

        public IAPSettings OpenSettings(APSettingsScope scope, string name)
        {
            return GetSettings(scope, name);
        }
    }
}

namespace APSecurityManagerModuleLib
{
    public enum APCustomApplication
    {
        None,
        Custom
    }

    public enum APSystemType
    {
        Standard,
        Crm
    }

    public interface IAPSystemInfo
    {
        APCustomApplication CustomType { get; }
        APSystemType ApplicationType { get; }
    }

    public interface IAPSecurityManager
    {
        IAPSystemInfo SystemInfo { get; }
    }
}

namespace Gardatra.Security
{
    using APSecurityManagerModuleLib;

    public interface IAPSecUser
    {
        string ShortName { get; }
        string LongName { get; }
    }

    public interface IAPSecNew
    {
        IAPSecUser CurrentUser { get; }
    }

    public class SecUser : IAPSecUser
    {
        public string ShortName { get; set; }
        public string LongName { get; set; }
    }

    /// <summary>
    /// The host's security module: the logged-in user and the installation's system info.
    /// </summary>
    public class SecurityManager : IAPSecNew, IAPSecurityManager, IAPSystemInfo
    {
        public SecUser User { get; } = new SecUser();
        public IAPSecUser CurrentUser => User;
        public IAPSystemInfo SystemInfo => this;
        public APCustomApplication CustomType { get; set; }
        public APSystemType ApplicationType { get; set; } = APSystemType.Crm;
    }
}

namespace APControlsLib
{
    /// <summary>
    /// What the host calls on a hosted control that keeps user settings.
    /// </summary>
    public interface IVcUserSettings
    {
        bool EditMode { get; set; }
        bool ConfigModified { get; }
        object AdressID { get; set; }
        void CreateComponent(object iXMLDOMNodePtr);
        void SerializeComponent(object iXMLDOMNodePtr);
        void LoadUserSettings(object node);
        void SaveUserSettings(object node);
        void WillUnload();
    }
}

namespace PubIFLib
{
    public interface ICommandHandler
    {
        void OnCommand(string command, object parameter);
    }
}

namespace Gardatra.APUtil
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public static class APModules
    {
        /// <summary>
        /// Names that mean the same host module share one value.
        /// </summary>
        public enum ModTYPE
        {
            ModSEC = 1,
            APSecurityManager = ModSEC,
            ModSETTINGS = 2,
            APSettingsManager = ModSETTINGS,
            MOD_DBAUTIL = 3,
            APDatabaseManager = MOD_DBAUTIL,
            APDATABASEMANAGER = MOD_DBAUTIL,
            APDatabaseManagerModule = MOD_DBAUTIL,
            DatabaseManager = MOD_DBAUTIL,
            APMOD_DATABASE_MANAGER = MOD_DBAUTIL,
            APSTDMOD_ModDatabaseManager = MOD_DBAUTIL,
            MOD_CONTACTUTIL = 4,
            APServiceManager = 5,
            APViewManager = 6
        }

        public static APModuleManager ModuleManager { get; } = new APModuleManager();

        public static IWin32Window MainWindow { get; set; }

        public static object GetModule(object parent, ModTYPE type)
        {
            return ModuleManager.GetModule(type);
        }

        public static string ModTypeString(ModTYPE type)
        {
            return type.ToString();
        }

        /// <summary>
        /// Releases host objects that are real COM objects; managed ones need no release.
        /// </summary>
        public static void SafeReleaseObject(object obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
            }
        }
    }

    /// <summary>
    /// The host's module manager: its directories (ending with a separator), its modules and the
    /// messages sent between modules.
    /// </summary>
    public class APModuleManager
    {
        private readonly Dictionary<APModules.ModTYPE, object> _Modules = new Dictionary<APModules.ModTYPE, object>();
        private readonly Dictionary<string, object> _NamedModules = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public string SystemDirectory { get; set; }
        public string UserDirectory { get; set; }
        public string ProgramDirectory { get; set; }
        public List<string> Messages { get; } = new List<string>();

        public void RegisterModule(APModules.ModTYPE type, object module)
        {
            _Modules[type] = module;
        }

        public void RegisterModule(string name, object module)
        {
            _NamedModules[name] = module;
        }

        public object GetModule(APModules.ModTYPE type)
        {
            object module;
            return _Modules.TryGetValue(type, out module) ? module : null;
        }

        /// <summary>
        /// Fails for a module that is not installed.
        /// </summary>
        public object GetModule(string name)
        {
            object module;
            if (!_NamedModules.TryGetValue(name, out module))
            {
                throw new InvalidOperationException("Module not installed: " + name);
            }
            return module;
        }

        public void SendModuleMessage(string module, string message, string parameter)
        {
            Messages.Add(module + ":" + message + ":" + parameter);
        }
    }
}
