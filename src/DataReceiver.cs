/*
 * Builds and runs the SQL of a configurable data view from a template full of angle-bracket
 * tokens. Init stores the template, rewrites accepted token spellings to one uppercase form and
 * records which tokens occur, and RecomposeCommand later replaces each of them with the current
 * key, subkeys, date ranges, scope list or condition, user values, group-right conditions and
 * prepared SQL fragments. FillTable, FillSubTable and CreateNewDataSource run the composed text
 * through the ConnectionManager, opening it before and closing it after each call. The
 * ExecuteQuerySql overloads turn key values or the composed query's rows into a query on the
 * address table and reload the address grid. Init must run before composing, because every flag
 * RecomposeCommand reads is set there; ApplyFilter supplies the dates and scope mode.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Gardatra.Common;
using System.Text;
using System.Data.OleDb;
using System.Data.Odbc;
using APDatabaseUILib;
using APDatabaseLib;
using APDatabaseManagerModuleLib;
using System.ComponentModel;
using Gardatra.APUtil;
using System.Linq;
using log4net;
using System.Data;
using System.Globalization;
using Gardatra.Common.GridControls.Interfaces;
using Database = Gardatra.Common.Database;

namespace Gardatra.DataView
{
    /// <summary>
    /// Instance state ties the calls together: the constructor reads the group-right conditions
    /// once, Init sets the token flags, the setters and ApplyFilter set the values, and
    /// RecomposeCommand combines all of them each time a result is filled.
    /// </summary>
    public class DataReceiver
    {

        /// <summary>
        /// Chooses which addresses a scope token covers; RecomposeCommand handles CurrentAddress,
        /// QueryAddresses and Hierarchie explicitly, and any other value, AllAddresses included,
        /// goes to the default branch, which is "1=1" for &lt;ADRSCOPEFILTER&gt; and the list of
        /// every visible key for &lt;SCOPE&gt;.
        /// </summary>
        public enum ScopeMode
        {
            CurrentAddress,
            QueryAddresses,
            Hierarchie,
            AllAddresses
        }

        #region Filds
        /// <summary>
        /// Current address key as text; it replaces &lt;KDNR&gt; and &lt;SUBKEY&gt; with single
        /// quotes doubled and feeds the CurrentAddress and Hierarchie scopes, where an empty or
        /// non-numeric value makes RecomposeCommand return null for numeric keys.
        /// </summary>
        string _Key = string.Empty;

        /// <summary>
        /// Each subkey replaces its &lt;SUBKEYn&gt; token with quotes doubled; an empty or null
        /// subkey becomes the SQL literal '' instead.
        /// </summary>
        string _SubKey1 = string.Empty;
        string _SubKey2 = string.Empty;
        string _SubKey3 = string.Empty;
        string _SubKey4 = string.Empty;

        /// <summary>
        /// Handed unchanged to CreateSubDataSource by FillSubTable as the data the sub result
        /// belongs to.
        /// </summary>
        object _Data;

        /// <summary>
        /// Template text; Init overwrites it with the caller's SQL after normalising token
        /// spellings, and RecomposeCommand always starts from this normalised form and never
        /// changes it.
        /// </summary>
        string _Sql = "SELECT * FROM BELEG WHERE Kundennr = '<KDNR>'";
        /// <summary>
        /// Set by Init when &lt;KNRLISTE&gt; occurs; the token is then filled with the key list of
        /// the queried addresses, and &lt;KDNR&gt; is no longer replaced.
        /// </summary>
        bool _QuerySupported;
        /// <summary>
        /// Cache for GetQueryTableName; Init does not clear it, so the name is looked up at most
        /// once for each instance unless the first lookup throws.
        /// </summary>
        string _QueryTableName;   
        /// <summary>
        /// Set by Init when the period tokens &lt;VON&gt;/&lt;BIS&gt; occur, and for the comparison
        /// period when &lt;VONVERGL&gt;/&lt;BISVERGL&gt; occur; only then are the date replacements
        /// done.
        /// </summary>
        bool _PeriodSupported;
        bool _RelationPeriodSupported;
        /// <summary>
        /// Set by Init when &lt;KDNR&gt; occurs; it makes an empty Key stop composition, unless a
        /// key list is used instead.
        /// </summary>
        bool _KeyChangeEventNeeded;
        /// <summary>
        /// Set by Init when the template holds &lt;ADRSCOPEFILTER&gt; or &lt;SCOPE&gt;; the first
        /// receives an SQL condition on ADDRESSES.ID, the second a comma-separated key list.
        /// </summary>
        bool _AdrScopeExists;
        bool _ScopeExists;
        /// <summary>
        /// User values stay null unless Init found their token, and RecomposeCommand only replaces
        /// a token whose value is non-null; Init does not reset them to null.
        /// </summary>
        string _UserShortName;
        string _UserLongName;
        string _UserGroups;
        /// <summary>
        /// Filled by the constructor from the address and contact recordsets; after a read failure
        /// both become "1=0", and an empty clause makes RecomposeCommand use "1=1".
        /// </summary>
        string _GroupAdrWhereClause = string.Empty;
        string _GroupContactWhereClause = string.Empty;
        bool _FillTableWasCalled;

        /// <summary>
        /// Replaced by the connection passed to Init; the fill methods open and close it around
        /// each call.
        /// </summary>
        ConnectionManager _ConnManager = new ConnectionManager();

        /// <summary>
        /// Default periods, used until ApplyFilter or the date setters supply values; the
        /// comparison period is used only when its tokens occur.
        /// </summary>
        DateTime _ToVglDate = new DateTime(2020, 1, 1);
        DateTime _FromDate = new DateTime(1920, 1, 1);
        DateTime _ToDate = new DateTime(2020, 1, 1);
        DateTime _FromVglDate = new DateTime(1920, 1, 1);

        /// <summary>
        /// SQL fragments that Init builds only when their token occurs; while a fragment is empty,
        /// RecomposeCommand leaves its token in the text.
        /// </summary>
        string _AddressDisplay = String.Empty;
        string _ContactFreeFields = String.Empty;
        string _ContactTimeFields = String.Empty;
        string _ContactArtField = String.Empty;

        public ConnectionManager ConnectionManager => _ConnManager;

        public string Key
        {
            get
            {
                return _Key;
            }
            set
            {
                _Key = value;
            }
        }

        public string SubKey1
        {
            get
            {
                return _SubKey1;
            }
            set
            {
                _SubKey1 = value;
            }
        }

        public string SubKey2
        {
            get
            {
                return _SubKey2;
            }
            set
            {
                _SubKey2 = value;
            }
        }

        /// <summary>
        /// The header filter last passed to ApplyFilter, kept for callers; RecomposeCommand reads
        /// only the values ApplyFilter copied out of it.
        /// </summary>
        public Gardatra.DataView.Header.Filter Filter { get; set; }

        public string SubKey3
        {
            get
            {
                return _SubKey3;
            }
            set
            {
                _SubKey3 = value;
            }
        }

        public string SubKey4
        {
            get
            {
                return _SubKey4;
            }
            set
            {
                _SubKey4 = value;
            }
        }

        public object Data
        {
            get
            {
                return _Data;
            }

            set
            {
                _Data = value;
            }
        }

        public DateTime FromDate
        {
            get
            {
                return _FromDate;
            }

            set
            {
                _FromDate = value;
            }
        }

        public DateTime ToDate
        {
            get
            {
                return _ToDate;
            }

            set
            {
                _ToDate = value;
            }
        }

        public DateTime FromVglDate
        {
            get
            {
                return _FromVglDate;
            }

            set
            {
                _FromVglDate = value;
            }
        }

        public DateTime ToVglDate
        {
            get
            {
                return _ToVglDate;
            }

            set
            {
                _ToVglDate = value;
            }
        }

        /// <summary>
        /// Name taken from a &lt;FILTER:name&gt; token by Init; RecomposeCommand replaces the whole
        /// token with FilterExpresseion, or with "1=1" when that is empty.
        /// </summary>
        public String FilterTableName { get; set; }

        public String FilterExpresseion { get; set; }            


        /// <summary>
        /// Init sets this from the presence of &lt;SCOPE&gt; or &lt;ADRSCOPEFILTER&gt;, so a caller
        /// can tell whether ScopeFilter affects the result.
        /// </summary>
        public bool SupportScope { get; set; }

        public ScopeMode ScopeFilter { get; set; }

        public bool QuerySupported => _QuerySupported;

        /// <summary>
        /// Set by Init when &lt;QUERY_TABLENAME&gt; occurs after the first character; the token is
        /// then replaced with the name from GetQueryTableName.
        /// </summary>
        public bool QueryTableSupported { get; set; }

        public bool PeriodSupported => _PeriodSupported;

        public bool RelationPeriodSupported => _RelationPeriodSupported;

        /// <summary>
        /// True when the template uses &lt;KDNR&gt;, or when a scope token depends on the current
        /// address; for example, a template with only &lt;SCOPE&gt; in Hierarchie mode still needs
        /// a refill when the key changes.
        /// </summary>
        public bool KeyChangeEventNeeded => _KeyChangeEventNeeded || (SupportScope && (ScopeFilter == ScopeMode.CurrentAddress || ScopeFilter == ScopeMode.Hierarchie));

        /// <summary>
        /// Set to true by FillTable once a command was composed, before the query runs, so it stays
        /// true even when the query then fails; Init resets it.
        /// </summary>
        public bool FillTableWasCalled
        {
            get
            {
                return _FillTableWasCalled;
            }

            set
            {
                _FillTableWasCalled = value;
            }
        }

        /// <summary>
        /// When the assembly name is non-empty, RecomposeCommand runs the template through the
        /// loaded handler before the internal replacements and runs the result through it again
        /// after them; class name and location go to the activator.
        /// </summary>
        public string SQLParseEventsProviderAssembly { get; set; }
        public string SQLParseEventsProviderClass { get; set; }
        public External.AssemblyLocation SQLParseEventsProviderLocation { get; set; }

        /// <summary>
        /// Name of Stategy/Classname
        /// </summary>
        public string CurrentItemName { get; set; }

        #region New items
        /// <summary>
        /// Tokens for the query table name and for the prepared contact and address SQL fragments.
        /// </summary>
        const string STR_QUERY_TABLENAME = "<QUERY_TABLENAME>";
        const string STR_CONTACT_TIME_FIELDS = "<CONTACT_TIME_FIELDS>";
        const string STR_CONTACT_FREE_FIELDS = "<CONTACT_FREE_FIELDS>";
        const string STR_CONTACT_ART = "<CONTACT_ART_FIELDS>";
        const string STR_ADDRESS_DISPLAY = "<ADDRESS_DISPLAY>";
        
        /// <summary>
        /// Returns the cached name, or else asks the query object of a new address recordset for
        /// its table name and caches it; any exception reaches the caller, and RecomposeCommand
        /// passes it on to the fill methods, which log it. The module objects are released in
        /// reverse order of creation in all cases.
        /// </summary>
        string GetQueryTableName()
        {
            if (!string.IsNullOrEmpty(_QueryTableName))
            {
                return _QueryTableName;
            }
            IAPDatabaseManager APDBManager = null;
            IAPDatabaseEngine APDBEngine = null;
            IAPRecordset recordsetQuery = null;
            try
            {
                Gardatra.DatabaseConnection.ApConnectionManager connectionMgr = new Gardatra.DatabaseConnection.ApConnectionManager();
                APDBManager = APModules.GetModule(null, APModules.ModTYPE.MOD_DBAUTIL) as IAPDatabaseManager;
                APDBEngine = APDBManager.GetDatabaseEngine();
                recordsetQuery = APDBEngine.CreateRecordset(APTable.apTblAddresses);
                _QueryTableName = recordsetQuery.QueryObject.QueryTableName;
                return _QueryTableName;
            }
            catch
            {
                throw;
            }
            finally
            {
                APModules.SafeReleaseObject(recordsetQuery);
                APModules.SafeReleaseObject(APDBEngine);
                APModules.SafeReleaseObject(APDBManager);
            }
        }
        #endregion
        /// <summary>
        /// Resets the per-item state, stores the connection and the template, rewrites token
        /// spellings and then derives every flag and prepared fragment from the rewritten text; it
        /// must run before any fill or ExecuteQuerySql call for the template to take effect.
        /// </summary>
        public void Init(ConnectionManager con, String sql, bool check)
        {
            FillTableWasCalled = false;
            _ConnManager = con;
            _ExternalParseSQLEventHandler = null;
            _Sql = sql;
            // An item without SQL (a DMS search) keeps no placeholder of the item shown before.
            _KeyChangeEventNeeded = _PeriodSupported = _RelationPeriodSupported = false;
            SupportScope = false;
            FilterTableName = null;
            if (String.IsNullOrEmpty(sql))
            {
                // With check set, an empty template becomes a one-row SELECT whose single column
                // reports the missing configuration; without it the template stays empty, so
                // composition yields empty text and the fill methods return null.
                if (check)
                {
                _Sql = "SELECT 'Nicht konfiguriert' as 'Fehler'";
                }
                return;
            }
            // Maps each accepted spelling onto the uppercase token the later checks look for, so
            // every test below needs only one form; <selyear> is not a token afterwards but turns
            // into the fixed condition text ">=1980".
            _Sql = _Sql.ReplaceExt("<Von>", "<VON>")
                .ReplaceExt("<Bis>", "<BIS>")
                .ReplaceExt("<knr>", "<KDNR>")
                .ReplaceExt("<VonVergl>", "<VONVERGL>")
                .ReplaceExt("<BisVergl>", "<BISVERGL>")
                .ReplaceExt("<knrListe>", "<KNRLISTE>")
                .ReplaceExt("<selyear>", ">=1980")
                .ReplaceExt("<subkey>", "<SUBKEY>")
                .ReplaceExt("<subkey1>", "<SUBKEY1>")
                .ReplaceExt("<subkey2>", "<SUBKEY2>")
                .ReplaceExt("<subkey3>", "<SUBKEY3>")
                .ReplaceExt("<subkey4>", "<SUBKEY4>")
                .ReplaceExt("<groupadr>", "<GROUPADR>")
                .ReplaceExt("<groupcon>", "<GROUPCON>")
                .ReplaceExt("<AdrScopeFilter>", STR_ADRSCOPEFILTER);
            // The flags are read from the rewritten text, so a template written with <knr> still
            // sets _KeyChangeEventNeeded.
            _KeyChangeEventNeeded = _Sql.Contains("<KDNR>");
            _AdrScopeExists = _Sql.Contains(STR_ADRSCOPEFILTER);
            _ScopeExists = _Sql.Contains(STR_SCOPE);
            SupportScope = _ScopeExists || _AdrScopeExists;
            // User values are fetched only when their token occurs, so templates without them cost
            // no lookup.
            if (_Sql.Contains(STR_USERSHORTNAME))
            {
                _UserShortName = GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName;
            }
            if (_Sql.Contains(STR_USERLONGNAME))
            {
                _UserLongName = Status.UserLongName;
            }
            // Builds a comma-separated list of quoted group names with embedded quotes doubled;
            // groups A and O'B give 'A','O''B', and a user with no groups gives an empty string.
            if (_Sql.Contains(STR_USERGROUPS))
            {
                _UserGroups = string.Empty;
                bool anyGroup = false;
                foreach (string groupName in GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserGroupShortNames)
                {
                    if (anyGroup)
                    {
                        _UserGroups += ",";
                    }
                    else
                    {
                        anyGroup = true;
                    }
                    _UserGroups += string.Format("'{0}'", groupName.Replace("'", "''"));
                }
            }

            // IndexOf greater than zero counts a token only after the first character; either end
            // of a period enables it, so a template with only <BIS> still gets its date replaced.
            _PeriodSupported = _Sql.IndexOf("<VON>") > 0;
            _RelationPeriodSupported = _Sql.IndexOf("<VONVERGL>") > 0;

            if (!_PeriodSupported)
                _PeriodSupported = _Sql.IndexOf("<BIS>") > 0;
            if (!_RelationPeriodSupported)
                _RelationPeriodSupported = _Sql.IndexOf("<BISVERGL>") > 0;

            // The key-list mode depends only on <KNRLISTE>; in this mode RecomposeCommand needs a
            // non-empty key list instead of a key.
            _QuerySupported = _Sql.IndexOf("<KNRLISTE>") > 0;


            if (_Sql.IndexOf(STR_QUERY_TABLENAME) > 0)
            {
                QueryTableSupported = true;
            }
            else
            {
                QueryTableSupported = false;
            }

            // Extracts the name between "<FILTER:" (eight characters) and the next '>'; for "WHERE
            // <FILTER:Orders> AND x" the name is Orders, and a token without a closing '>' leaves
            // FilterTableName null.
            int startFilter = _Sql.IndexOf("<FILTER:");
            if (startFilter != -1)
            {
                startFilter += 8;
                int endFilter = _Sql.IndexOf(">", startFilter);
                if (endFilter != -1)
                {
                    FilterTableName = _Sql.Substring(startFilter, endFilter - startFilter);
                }
            }

            // The address display expression gets a column alias taken from the resources and is
            // stored complete, ready to replace <ADDRESS_DISPLAY>.
            if (_Sql.IndexOf(STR_ADDRESS_DISPLAY) >= 0)
            {
                _AddressDisplay = string.Format(
                    "{0} AS [{1}]",
                    Database.Data.Address.GetAddressDisplaySql(),
                    Properties.Resources.AdressColumn);
            }

            if (_Sql.IndexOf(STR_CONTACT_ART) >= 0)
            {
                _ContactArtField = ContactsSqlBuilder.GetSqlForContactArt();
            }

            if (_Sql.IndexOf(STR_CONTACT_FREE_FIELDS) >= 0)
            {
                _ContactFreeFields = ContactsSqlBuilder.GetSqlForContactFree();
            }

            if (_Sql.IndexOf(STR_CONTACT_TIME_FIELDS) >= 0)
            {
                _ContactTimeFields = ContactsSqlBuilder.GetSqlForContactTime();
            }
        }

        #endregion

        /// <summary>
        /// Each new instance reads the group-right conditions once, through the database module,
        /// before any template is set.
        /// </summary>
        public DataReceiver()
        {
            GetGardatraGroupPermissionStrings();
        }

        /// <summary>
        /// Asks new address and contact recordsets for their where-SQL and stores it for
        /// &lt;GROUPADR&gt; and &lt;GROUPCON&gt;; all four module objects are released whether or
        /// not the reads succeed.
        /// </summary>
        private void GetGardatraGroupPermissionStrings()
        {
            IAPDatabaseEngine database = null;
            IAPDatabaseManager manager = null;
            IAPRecordset recordsetForAdr = null;
            IAPRecordset recordsetForContact = null;
            try
            {
                manager = APModules.GetModule(null, APModules.ModTYPE.MOD_DBAUTIL) as IAPDatabaseManager;
                database = manager.GetDatabaseEngine();
                recordsetForAdr = database.CreateRecordset(APTable.apTblAddresses);
                _GroupAdrWhereClause = recordsetForAdr.GetWhereSQL(false, false);
                recordsetForContact = database.CreateRecordset(APTable.apTblContacts);
                _GroupContactWhereClause = recordsetForContact.GetWhereSQL(false, false);
            }
            catch (Exception ex)
            {
                // Group rights that could not be read let the group placeholders show no rows.
                GardatraMain.Logger.Error(this, ex);
                _GroupAdrWhereClause = _GroupContactWhereClause = "1=0";
            }
            finally
            {
                APModules.SafeReleaseObject(recordsetForAdr);
                APModules.SafeReleaseObject(recordsetForContact);
                APModules.SafeReleaseObject(database);
                APModules.SafeReleaseObject(manager);
            }
        }

        const string STR_ADRSCOPEFILTER = "<ADRSCOPEFILTER>";
        const string STR_SCOPE = "<SCOPE>";
        const string STR_USERSHORTNAME = "<USERSHORTNAME>";
        const string STR_USERLONGNAME = "<USERLONGNAME>";
        const string STR_USERGROUPS = "<USERGROUPS>";

        /// <summary>
        /// Parses with invariant culture and float style and writes the number back, so only a
        /// plain number reaches the SQL text: " 42 " gives "42", "1e3" gives "1000", "12.50" stays
        /// "12.50", while "1,000", "A1", empty or null fail and make the callers return null.
        /// </summary>
        private static bool TryFormatNumericKey(string key, out string formatted)
        {
            decimal number;
            if (decimal.TryParse(key, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                formatted = number.ToString(CultureInfo.InvariantCulture);
                return true;
            }
            formatted = null;
            return false;
        }

        /// <summary>
        /// Returns the executable SQL, or null when a value a token needs is missing, so callers
        /// treat null or empty as nothing to run. Replacements happen in a fixed order on one
        /// builder, and the external handler, when one is configured, sees the raw template first
        /// and the fully replaced text last.
        /// </summary>
        private string RecomposeCommand()
        {
            StringBuilder sb = new StringBuilder(_Sql);
            if (!string.IsNullOrEmpty(SQLParseEventsProviderAssembly))
            {
                // The handler's text replaces the template completely, so every replacement below
                // works on what it returned.
                sb = new StringBuilder(GetExternalParseSQLAssembly().BeforeInternalParse(_Sql, CurrentItemName));
            }

            // An empty group condition means no restriction, so "1=1" keeps the surrounding WHERE
            // or AND valid.
            if (_GroupAdrWhereClause != "")
            {
                sb.Replace("<GROUPADR>", _GroupAdrWhereClause);
            }
            else
            {
                sb.Replace("<GROUPADR>", "1=1");
            }
            if (_GroupContactWhereClause != "")
            {
                sb.Replace("<GROUPCON>", _GroupContactWhereClause);
            }
            else
            {
                sb.Replace("<GROUPCON>", "1=1");
            }

            // <ADRSCOPEFILTER> takes a complete condition on ADDRESSES.ID, unlike <SCOPE> further
            // down, which takes a bare list of keys.
            if (_AdrScopeExists)
            {
                switch (ScopeFilter)
                {
                    case ScopeMode.CurrentAddress:
                        {
                            // Without a current key there is no address to filter on, so
                            // composition stops instead of running an unrestricted query.
                            if (_Key == null || _Key.Length == 0)
                            {
                                return null;
                            }
                            string numericKey;
                            if (!TryFormatNumericKey(_Key, out numericKey))
                            {
                                return null;
                            }
                            sb.Replace(STR_ADRSCOPEFILTER, string.Format("ADDRESSES.ID = {0}", numericKey));
                        }
                        break;
                    case ScopeMode.QueryAddresses:
                        {
                            // Restricts to the addresses held in the query table; the name comes
                            // from GetQueryTableName, which can throw.
                            sb.Replace(STR_ADRSCOPEFILTER, string.Format("ADDRESSES.ID IN (SELECT QUERIED_ID FROM {0})", GetQueryTableName()));
                        }
                        break;
                    // The current ID plus every address sharing its MAINID, where MAINID 0 means
                    // no group; with Key 17 and addresses 17, 18 and 19 all on MAINID 5, the
                    // condition selects 17, 18 and 19. A null or non-numeric key fails
                    // TryFormatNumericKey and returns null.
                    case ScopeMode.Hierarchie:
                        {
                            string numericKey;
                            if (!TryFormatNumericKey(_Key, out numericKey))
                            {
                                return null;
                            }
                            sb.Replace(STR_ADRSCOPEFILTER,
                                string.Format(@"ADDRESSES.ID IN (SELECT {0}
UNION
SELECT N.ID FROM [ADDRESSES] 
INNER JOIN [ADDRESSES] N ON ADDRESSES.[MAINID] = N.[MAINID]
WHERE ADDRESSES.ID = {0} AND N.[MAINID] <> 0)",
                                numericKey));
                        }
                        break;
                    default:
                        {
                            // AllAddresses and any other mode do not restrict here; the group
                            // conditions still apply through <GROUPADR>.
                            sb.Replace(STR_ADRSCOPEFILTER, "1=1");
                        }
                        break;
                }
            }

            // The user values are replaced as they are, without added quotes, so the template
            // supplies any quoting; the group list is already quoted.
            if (_UserShortName != null)
            {
                sb.Replace(STR_USERSHORTNAME, _UserShortName);
            }

            if (_UserLongName != null)
            {
                sb.Replace(STR_USERLONGNAME, _UserLongName);
            }
            if (_UserGroups != null)
            {
                sb.Replace(STR_USERGROUPS, _UserGroups);
            }

            // <SCOPE> gets a comma-separated list of key values, built from the key type that
            // ConnectionManager.IsKeyString reports.
            if (_ScopeExists)
            {
                switch (ScopeFilter)
                {
                    case ScopeMode.CurrentAddress:
                        {
                            if (_Key == null || _Key.Length == 0)
                            {
                                GardatraMain.Logger.Error("No Key set!");
                                return null;
                            }
                            // String keys are quoted with embedded quotes doubled, so O'B becomes
                            // 'O''B'; numeric keys go through TryFormatNumericKey and stop
                            // composition when they do not parse.
                            if (ConnectionManager.IsKeyString)
                                sb.Replace(STR_SCOPE, string.Format("'{0}'", _Key.Replace("'", "''")));
                            else
                            {
                                string numericKey;
                                if (!TryFormatNumericKey(_Key, out numericKey))
                                {
                                    GardatraMain.Logger.Error("No Key set!");
                                    return null;
                                }
                                sb.Replace(STR_SCOPE, numericKey);
                            }
                            break;
                        }
                    case ScopeMode.QueryAddresses:
                        {
                            // Keys of the addresses in the current query; GetQueryIds returns a
                            // fixed placeholder value instead of an empty list, so null here comes
                            // from a failed read.
                            string sIds = GetQueryIds(false);
                            if (string.IsNullOrEmpty(sIds))
                            {
                                GardatraMain.Logger.Warn("No Query exists");
                                return null;
                            }
                            sb.Replace(STR_SCOPE, sIds);
                            break;
                        }
                    case ScopeMode.Hierarchie:
                        {
                            // Uses the current address as the database module's permanent bookmark
                            // reports it, plus Key itself; see GetHierarchyKundeNr.
                            string sIds = this.GetHierarchyKundeNr();
                            if (string.IsNullOrEmpty(sIds))
                            {
                                GardatraMain.Logger.Warn("No Addresses exists");
                                return null;
                            }
                            sb.Replace(STR_SCOPE, sIds);
                            break;
                        }
                    default:
                        {
                            // Every non-null key of the addresses visible under the group-right
                            // condition.
                            string sIds = GetQueryIds(true);
                            if (string.IsNullOrEmpty(sIds))
                            {
                                GardatraMain.Logger.Warn("No Addresses exists");
                                return null;
                            }

                            sb.Replace(STR_SCOPE, sIds);
                            break;
                        }
                }
            }

            if (!string.IsNullOrEmpty(FilterTableName))
            {
                // Rebuilds the exact token text from the name Init extracted, so only the token
                // written in the template is replaced.
                string sFilter = string.Format("<FILTER:{0}>", FilterTableName);
                string sFilterExp = "1=1";

                if (!string.IsNullOrEmpty(FilterExpresseion))
                {
                    sFilterExp = FilterExpresseion;
                }
                sb.Replace(sFilter, sFilterExp);
            }

            // Prepared fragments replace their tokens only when Init built them for this template.
            if (!string.IsNullOrEmpty(_AddressDisplay))
            {
                sb.Replace(STR_ADDRESS_DISPLAY, _AddressDisplay);
            }

            if (!string.IsNullOrEmpty(_ContactArtField))
            {
                sb.Replace(STR_CONTACT_ART, _ContactArtField);
            }

            if (!string.IsNullOrEmpty(_ContactFreeFields))
            {
                sb.Replace(STR_CONTACT_FREE_FIELDS, _ContactFreeFields);
            }

            if (!string.IsNullOrEmpty(_ContactTimeFields))
            {
                sb.Replace(STR_CONTACT_TIME_FIELDS, _ContactTimeFields);
            }

            // In key-list mode <KDNR> is left in the text; otherwise an empty key stops
            // composition. Quotes are doubled because the template normally wraps <KDNR> in
            // quotes.
            if (_KeyChangeEventNeeded && !_QuerySupported)
            {
                if (_Key == null || _Key.Length == 0)
                    return null;
                sb.Replace("<KDNR>", _Key.Replace("'", "''"));
            }

            if (_QuerySupported)
            {
                string sKnrListe = this.GetQueryIds(false);

                if (string.IsNullOrEmpty(sKnrListe))
                    return null;

                // A quoted token is unquoted first, because the list brings its own quotes for
                // string keys: IN ('<KNRLISTE>') with the keys A and B becomes IN ('A','B'), not
                // IN (''A','B'').
                sb.Replace("'<KNRLISTE>'", "<KNRLISTE>");
                sb.Replace("<KNRLISTE>", sKnrListe);
            }

            if (QueryTableSupported)
            {
                sb.Replace(STR_QUERY_TABLENAME, GetQueryTableName());
            }

            // On SQL Server the start becomes a style-120 convert at midnight and the end one at
            // 23:59:59 of the end day. The longest forms, quoted and with a time attached, are
            // replaced first, so a template written as '<BIS> 23:59:59' loses its own time and
            // quotes instead of keeping a stray time beside the converted value.
            if (_PeriodSupported)
            {
                string isoVon;
                string isoBis;

                if (this.ConnectionManager.ConectionType == ConnectionManager.ConnectionType.SqlServer)
                {
                    isoVon = string.Format("convert(datetime,'{0}-{1}-{2}',120)", _FromDate.ToString("yyyy"), _FromDate.ToString("MM"), _FromDate.ToString("dd"));
                    isoBis = string.Format("convert(datetime,'{0}-{1}-{2} 23:59:59',120)", _ToDate.ToString("yyyy"), _ToDate.ToString("MM"), _ToDate.ToString("dd"));

                    //first try to find with string brackets and time added
                    sb.Replace("'<VON>23:59:59'", isoVon);
                    sb.Replace("'<BIS>23:59:59'", isoBis);
                    sb.Replace("'<VON> 23:59:59'", isoVon);
                    sb.Replace("'<BIS> 23:59:59'", isoBis);

                    //then remove possible time added
                    sb.Replace("<VON>23:59:59", isoVon);
                    sb.Replace("<BIS>23:59:59", isoBis);
                    sb.Replace("<VON> 23:59:59", isoVon);
                    sb.Replace("<BIS> 23:59:59", isoBis);

                    //try to find with string brackets
                    sb.Replace("'<VON>'", isoVon);
                    sb.Replace("'<BIS>'", isoBis);

                    //now what's left
                    sb.Replace("<VON>", isoVon);
                    sb.Replace("<BIS>", isoBis);
                }
                else
                {
                    // Other connection types get the dates formatted with the connection's
                    // DateFormat and only the bare tokens replaced, so any quotes stay in the
                    // template and no end-of-day time is added.
                    isoVon = _FromDate.ToString(this.ConnectionManager.DateFormat);
                    isoBis = _ToDate.ToString(this.ConnectionManager.DateFormat);

                    sb.Replace("<VON>", isoVon);
                    sb.Replace("<BIS>", isoBis);
                }

            }

            // Same scheme as the main period, with the comparison dates and the VERGL tokens.
            if (_RelationPeriodSupported)
            {
                string isoVon;
                string isoBis;

                if (this.ConnectionManager.ConectionType == ConnectionManager.ConnectionType.SqlServer)
                {
                    isoVon = string.Format("convert(datetime,'{0}-{1}-{2}',120)", _FromVglDate.ToString("yyyy"), _FromVglDate.ToString("MM"), _FromVglDate.ToString("dd"));
                    isoBis = string.Format("convert(datetime,'{0}-{1}-{2} 23:59:59',120)", _ToVglDate.ToString("yyyy"), _ToVglDate.ToString("MM"), _ToVglDate.ToString("dd"));

                    //first try to find with string brackets and time added
                    sb.Replace("'<VONVERGL>23:59:59'", isoVon);
                    sb.Replace("'<BISVERGL>23:59:59'", isoBis);
                    sb.Replace("'<VONVERGL> 23:59:59'", isoVon);
                    sb.Replace("'<BISVERGL> 23:59:59'", isoBis);

                    //to remove time added
                    sb.Replace("<VONVERGL>23:59:59", isoVon);
                    sb.Replace("<BISVERGL>23:59:59", isoBis);
                    sb.Replace("<VONVERGL> 23:59:59", isoVon);
                    sb.Replace("<BISVERGL> 23:59:59", isoBis);

                    //try to find with string brackets
                    sb.Replace("'<VONVERGL>'", isoVon);
                    sb.Replace("'<BISVERGL>'", isoBis);

                    //now what's left
                    sb.Replace("<VONVERGL>", isoVon);
                    sb.Replace("<BISVERGL>", isoBis);
                }
                else
                {
                    isoVon = _FromVglDate.ToString(this.ConnectionManager.DateFormat);
                    isoBis = _ToVglDate.ToString(this.ConnectionManager.DateFormat);

                    sb.Replace("<VONVERGL>", isoVon);
                    sb.Replace("<BISVERGL>", isoBis);
                }


            }

            // Subkey tokens are filled on every call, whatever Init found; an empty value becomes
            // '' so a comparison such as x = <SUBKEY> stays valid SQL.
            if (!string.IsNullOrEmpty(_Key))
            {
                sb.Replace("<SUBKEY>", _Key.Replace("'", "''"));
            }
            else
            {
                sb.Replace("<SUBKEY>", "''");
            }

            if (!string.IsNullOrEmpty(_SubKey1))
            {
                sb.Replace("<SUBKEY1>", _SubKey1.Replace("'", "''"));
            }
            else
            {
                sb.Replace("<SUBKEY1>", "''");
            }

            if (!string.IsNullOrEmpty(_SubKey2))
            {
                sb.Replace("<SUBKEY2>", _SubKey2.Replace("'", "''"));
            }
            else
            {
                sb.Replace("<SUBKEY2>", "''");
            }

            if (!string.IsNullOrEmpty(_SubKey3))
            {
                sb.Replace("<SUBKEY3>", _SubKey3.Replace("'", "''"));
            }
            else
            {
                sb.Replace("<SUBKEY3>", "''");
            }

            if (!string.IsNullOrEmpty(_SubKey4))
            {
                sb.Replace("<SUBKEY4>", _SubKey4.Replace("'", "''"));
            }
            else
            {
                sb.Replace("<SUBKEY4>", "''");
            }

            // The second handler call gets the fully replaced text and returns the final command.
            if(!string.IsNullOrEmpty(SQLParseEventsProviderAssembly))
            {
                sb = new StringBuilder(GetExternalParseSQLAssembly().AfterInternalParse(sb.ToString(), CurrentItemName));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Composes and runs a sub result for _Data through CreateSubDataSource; a null command or
        /// any error gives null, with errors logged, and Close runs in every case, with its own
        /// errors ignored.
        /// </summary>
        public object FillSubTable()
        {
            try
            {
                string sqlCmd = RecomposeCommand();
                if (string.IsNullOrEmpty(sqlCmd))
                    return null;
                ConnectionManager.Open();
                return ConnectionManager.CreateSubDataSource(sqlCmd, _Data);
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Error(this, ex);
                return null;
            }
            finally
            {
                try
                {
                    ConnectionManager.Close();
                }
                catch
                { }
            }
        }
#region Selected Addresses as Query

        /// <summary>
        /// Makes the given key values the current address query; a null or empty list does nothing.
        /// The logical name of the key field is looked up from the "{,Key}" definition name, the
        /// values are quoted for string keys, and an ID subselect is run through the query manager.
        /// </summary>
        public void ExecuteQuerySql(List<object> values)
        {
            if (values == null || values.Count == 0) return;
            IAPDatabaseManager APDBManager = null;
            IAPRecordset recordsetQuery = null;
            IAPDatabaseEngine APDBEngine = null;
            APDatabaseUILib.IAPQueryManager queryManagerObj = null;
            try
            {
                APDBManager = APModules.GetModule(null, APModules.ModTYPE.MOD_DBAUTIL) as IAPDatabaseManager;
                APDBEngine = APDBManager.GetDatabaseEngine();
                recordsetQuery = APDBEngine.CreateRecordset(APTable.apTblAddresses);
                string fieldID = "{," + this.ConnectionManager.Key + "}";

                string fieldShortName = APDBEngine.TableDefinitions.GetTableDefByName(",ADDRESSES").FieldDefinions.GetFieldDefByName(fieldID).LogicalName;

                Int32 tableIndex = APDBManager.GetTableIndex(",ADDRESSES");
                queryManagerObj = new APQueryManagerClass();
                queryManagerObj.QueryRecordset = recordsetQuery;

                StringBuilder sbIds = new StringBuilder();
                for (int i = 0; i < values.Count; i++)
                {
                    // Writes quote, value, quote and a comma except after the last item: numeric 5
                    // and 7 give "5,7", string A and O'B give "'A','O''B'".
                    sbIds.AppendFormat("{0}{1}{0}{2}", this.ConnectionManager.IsKeyString ? "'" : "", values[i].ToString().Replace("'", "''"), i == (values.Count - 1) ? "" : ",");
                }

                string WhereClause = String.Format("ID IN (SELECT DISTINCT ID FROM ADDRESSES WHERE {0} IN ({1}))", fieldShortName, sbIds.ToString());
                queryManagerObj.DoQueryBySQL(WhereClause);

                // The scope is switched only when the query found rows; the two messages to the
                // contact module and the grid reload then happen in both cases.
                if (recordsetQuery.QueryObject.Count > 0)
                {
                    APDBManager.set_Scope(tableIndex, APRecordScope.apScopeNoBookmark);
                }
                APModules.ModuleManager.SendModuleMessage(APModules.ModTypeString(APModules.ModTYPE.MOD_CONTACTUTIL), "$SYS_MODMSG_QUERYONOFF", "false,false,false");
                APModules.ModuleManager.SendModuleMessage(APModules.ModTypeString(APModules.ModTYPE.MOD_CONTACTUTIL), "$SYS_MODMSG_QUERYONOFF", "false,true,true");

                IGridController gridController = GardatraMain.Container.ResolveType<IGridController>();
                gridController.ReloadTableDataSources(Database.Schema.TableInfo.Addresses.LogicalName, true);
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Error(this, ex);
            }
            finally
            {
                APModules.SafeReleaseObject(queryManagerObj);
                APModules.SafeReleaseObject(APDBManager);
                APModules.SafeReleaseObject(recordsetQuery);
                APModules.SafeReleaseObject(APDBEngine);
            }
        }

        /// <summary>
        /// Makes the addresses in the rows of the composed view query the current address query;
        /// AdressIdColumn names the column that holds the address ID, and additionalWhere, when
        /// given, filters those rows further. Nothing happens when composition returns null.
        /// </summary>
        public void ExecuteQuerySql(string AdressIdColumn, string additionalWhere)
        {
            string sql = RecomposeCommand();
            if (string.IsNullOrEmpty(sql))
                return;

            //cut ORDER BY statement
            int orderByStart = sql.ToUpper().IndexOf("ORDER BY");

            if (orderByStart > 0)
            {
                sql = sql.Substring(0, orderByStart);
            }

            IAPDatabaseManager APDBManager = null;
            IAPRecordset recordsetQuery = null;
            IAPDatabaseEngine APDBEngine = null;
            APDatabaseUILib.IAPQueryManager queryManagerObj = null;
            try
            {
                APDBManager = APModules.GetModule(null, APModules.ModTYPE.MOD_DBAUTIL) as IAPDatabaseManager;
                APDBEngine = APDBManager.GetDatabaseEngine();
                recordsetQuery = APDBEngine.CreateRecordset(APTable.apTblAddresses);

                Int32 tableIndex = APDBManager.GetTableIndex(",ADDRESSES");
                queryManagerObj = new APQueryManagerClass();
                queryManagerObj.QueryRecordset = recordsetQuery;
                // For example, column AdrId and additionalWhere "Umsatz > 0" give ID IN (SELECT
                // AdrId FROM (composed) A WHERE Umsatz > 0).
                if (!string.IsNullOrEmpty(additionalWhere))
                    sql = string.Format("ID IN (SELECT {0} FROM ({1}) A WHERE {2})", AdressIdColumn, sql, additionalWhere);
                else
                    sql = string.Format("ID IN (SELECT {0} FROM ({1}) A )", AdressIdColumn, sql);
                queryManagerObj.DoQueryBySQL(sql);


                if (recordsetQuery.QueryObject.Count > 0)
                {
                    APDBManager.set_Scope(tableIndex, APRecordScope.apScopeNoBookmark);
                }
                APModules.ModuleManager.SendModuleMessage(APModules.ModTypeString(APModules.ModTYPE.MOD_CONTACTUTIL), "$SYS_MODMSG_QUERYONOFF", "false,false,false");
                APModules.ModuleManager.SendModuleMessage(APModules.ModTypeString(APModules.ModTYPE.MOD_CONTACTUTIL), "$SYS_MODMSG_QUERYONOFF", "false,true,true");

                IGridController gridController = GardatraMain.Container.ResolveType<IGridController>();
                gridController.ReloadTableDataSources(Database.Schema.TableInfo.Addresses.LogicalName, true);
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Error(this, ex);
            }
            finally
            {
                APModules.SafeReleaseObject(queryManagerObj);
                APModules.SafeReleaseObject(APDBManager);
                APModules.SafeReleaseObject(recordsetQuery);
                APModules.SafeReleaseObject(APDBEngine);
            }
        }
        #endregion

        /// <summary>
        /// Runs the composed query with an extra condition: sql is a WHERE expression on the view's
        /// columns, applied around the text after the ORDER BY is cut, as in SELECT *
        /// FROM(composed) A WHERE Umsatz &gt; 0. It does not set FillTableWasCalled.
        /// </summary>
        internal object CreateNewDataSource(string sql)
        {
            try
            {
                string sqlCmd = RecomposeCommand();
                if (string.IsNullOrEmpty(sqlCmd))
                    return null;

                //cut ORDER BY statement
                int orderByStart = sqlCmd.ToUpper().IndexOf("ORDER BY");

                if (orderByStart > 0)
                {
                    sqlCmd = sqlCmd.Substring(0, orderByStart);
                }
                
                sqlCmd = string.Format("SELECT * FROM({0}) A WHERE {1}", sqlCmd, sql);

                ConnectionManager.Open();
                return ConnectionManager.CreateDataSource(sqlCmd);
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Error(this, ex);
                return null;
            }
            finally
            {
                try
                {
                    ConnectionManager.Close();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Main fill path: composes, marks FillTableWasCalled, opens the connection and returns its
        /// data source; a null command returns null before Open, and errors are logged and give
        /// null.
        /// </summary>
        public object FillTable()
        {
            try
            {
                string sqlCmd = RecomposeCommand();
                if (string.IsNullOrEmpty(sqlCmd))
                {
                    return null;
                }
                FillTableWasCalled = true;
                ConnectionManager.Open();
                return ConnectionManager.CreateDataSource(sqlCmd);
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Error(this, ex);
                return null;
            }
            finally
            {
                try
                {
                    ConnectionManager.Close();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Builds the &lt;SCOPE&gt; list for Hierarchie: Key itself joined by UNION with the keys
        /// of every address sharing MAINID with the current address ID from the permanent bookmark.
        /// It returns null on any error or on a non-numeric numeric key.
        /// </summary>
        private string GetHierarchyKundeNr()
        {
            IAPDatabaseManager APDBManager = null;
            IAPDatabaseEngine APDBEngine = null;
            IAPRecordset recordsetQuery = null;
            string sReturn = null;
            try
            {
                // A separate connection object is used for this read, not the instance's
                // ConnectionManager, so the fill methods' open and close cycle does not affect it.
                Gardatra.DatabaseConnection.ApConnectionManager connectionMgr = new Gardatra.DatabaseConnection.ApConnectionManager();
                APDBManager = APModules.GetModule(null, APModules.ModTYPE.MOD_DBAUTIL) as IAPDatabaseManager;
                int currentAddressId = APDBManager.GetPermanentBookmark(APDBManager.GetTableIndex(",ADDRESSES"));
                APDBEngine = APDBManager.GetDatabaseEngine();

                string key = string.Format("{{,{0}}}", ConnectionManager.Key);

                string keyColumn = APDBEngine.TableDefinitions.GetTableDefByName(",ADDRESSES").FieldDefinions.GetFieldDefByName(key).LogicalName;

                recordsetQuery = APDBEngine.CreateRecordset(APTable.apTblAddresses);
                string sSql;
                // Without a key only the MAINID part is selected; with one, it is added as a
                // literal first row of the UNION.
                if (!string.IsNullOrEmpty(_Key))
                {
                    if (ConnectionManager.IsKeyString)
                        sSql = string.Format("SELECT '{0}' AS KDNR UNION ", _Key.Replace("'", "''"));
                    else
                    {
                        string numericKey;
                        if (!TryFormatNumericKey(_Key, out numericKey))
                        {
                            return null;
                        }
                        sSql = string.Format("SELECT {0} AS KDNR UNION ", numericKey);
                    }
                }
                else
                {
                    sSql = string.Empty;
                }
                sSql += string.Format("SELECT N.{0} FROM [ADDRESSES] INNER JOIN [ADDRESSES] N ON ADDRESSES.[MAINID] = N.[MAINID] WHERE ADDRESSES.ID = {1} AND N.[MAINID] <> 0", keyColumn, currentAddressId);


                // The group condition and the non-empty check follow the second SELECT, so by
                // UNION precedence they restrict only the related addresses and not the literal
                // Key row.
                string sWhere = recordsetQuery.GetWhereSQL(false, false);
                if (!string.IsNullOrEmpty(sWhere))
                {
                    sSql += string.Format(" AND ({0}) ", sWhere);
                }
                if (ConnectionManager.IsKeyString)
                {
                    sSql += string.Format(" AND N.{0} <> ''", keyColumn);
                }

                using (var conn = connectionMgr.Connection)
                {
                    conn.Open();
                    IDbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = sSql;
                    IDataReader reader = cmd.ExecuteReader();
                    StringBuilder sbKndNr = new StringBuilder();
                    // Rows with null or empty values are skipped; each value is quoted for string
                    // keys without doubling inner quotes and followed by a comma.
                    while (reader.Read())
                    {
                        object value = reader.GetValue(0);
                        if (value != null && !string.IsNullOrEmpty(value.ToString()))
                        {
                            if (ConnectionManager.IsKeyString)
                                sbKndNr.AppendFormat("'{0}',", value);
                            else
                                sbKndNr.AppendFormat("{0},", value);
                        }
                    }
                    // Removes the trailing commas: "1,2," becomes "1,2". An empty result becomes a
                    // fixed value of the key's type, so the IN list in the template is never
                    // empty.
                    sReturn = sbKndNr.ToString().TrimEnd(char.Parse(","));
                    if (sReturn.Length == 0)
                    {
                        sReturn = ConnectionManager.IsKeyString ? "'XuüsduecmoQ!#'" : "-1";
                    }
                }
            }
            catch (Exception)
            {
                sReturn = null;
            }
            finally
            {
                APModules.SafeReleaseObject(APDBManager);
                APModules.SafeReleaseObject(APDBEngine);
                APModules.SafeReleaseObject(recordsetQuery);
            }
            return sReturn;
        }

        /// <summary>
        /// Reads distinct key values as a comma-separated list: with useAllAdresses false those of
        /// the addresses in the query table, with true those of all addresses passing the
        /// group-right condition. Empty rows give a fixed value instead of an empty list, and any
        /// error gives null.
        /// </summary>
        private string GetQueryIds(bool useAllAdresses)
        {
            IAPDatabaseManager APDBManager = null;
            IAPDatabaseEngine APDBEngine = null;
            IAPRecordset recordsetQuery = null;
            string sReturn = null;
            try
            {
                Gardatra.DatabaseConnection.ApConnectionManager connectionMgr = new Gardatra.DatabaseConnection.ApConnectionManager();
                APDBManager = APModules.GetModule(null, APModules.ModTYPE.MOD_DBAUTIL) as IAPDatabaseManager;
                APDBEngine = APDBManager.GetDatabaseEngine();

                string key = string.Format("{{,{0}}}", ConnectionManager.Key);

                string keyColumn = APDBEngine.TableDefinitions.GetTableDefByName(",ADDRESSES").FieldDefinions.GetFieldDefByName(key).LogicalName;

                recordsetQuery = APDBEngine.CreateRecordset(APTable.apTblAddresses);
                string sQueryTable = recordsetQuery.QueryObject.QueryTableName;
                string sSql;
                if (!useAllAdresses)
                {
                    sSql = string.Format("SELECT DISTINCT {0} FROM ADDRESSES INNER JOIN {1} ON ADDRESSES.ID = {1}.QUERIED_ID WHERE {0} IS NOT NULL", keyColumn, sQueryTable);
                }
                else
                {
                    sSql = string.Format("SELECT DISTINCT {0} FROM ADDRESSES WHERE {0} IS NOT NULL ", keyColumn);
                    string sWhere = recordsetQuery.GetWhereSQL(false, false);
                    if (!string.IsNullOrEmpty(sWhere))
                    {
                        sSql += string.Format(" AND ({0}) ", sWhere);
                    }
                }
                // For string keys, empty strings are excluded as well as nulls.
                if (ConnectionManager.IsKeyString)
                {
                    sSql += string.Format(" AND {0} <> ''", keyColumn);
                }

                using (var conn = connectionMgr.Connection)
                {
                    conn.Open();
                    IDbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = sSql;
                    IDataReader reader = cmd.ExecuteReader();
                    StringBuilder sbKndNr = new StringBuilder();
                    while (reader.Read())
                    {
                        object value = reader.GetValue(0);
                        if (value != null && !string.IsNullOrEmpty(value.ToString()))
                        {
                            if (ConnectionManager.IsKeyString)
                                sbKndNr.AppendFormat("'{0}',", value);
                            else
                                sbKndNr.AppendFormat("{0},", value);
                        }
                    }
                    sReturn = sbKndNr.ToString().TrimEnd(char.Parse(","));
                    if (sReturn.Length == 0)
                    {
                        sReturn = ConnectionManager.IsKeyString ? "'XuüsduecmoQ!#'" : "-1";
                    }
                }
            }
            catch (Exception)
            {
                sReturn = null;
            }
            finally
            {
                APModules.SafeReleaseObject(APDBManager);
                APModules.SafeReleaseObject(APDBEngine);
                APModules.SafeReleaseObject(recordsetQuery);
            }
            return sReturn;
        }

        /// <summary>
        /// Set only through ApplyFilter; kept for callers, while composition uses the plain date
        /// properties.
        /// </summary>
        public TimeSpanSettings DateSpan { get; private set; }
        public TimeSpanSettings DateSpanCompare { get; private set; }

        /// <summary>
        /// Copies the header filter's dates, comparison dates, scope mode and filter expression
        /// into this instance; nothing is queried here, and the next fill or compose call uses the
        /// new values. A null filter throws after Filter has already been set.
        /// </summary>
        internal void ApplyFilter(Header.Filter filter)
        {
            Filter = filter;
            
            DateSpan = filter.DateSpan;
            DateSpanCompare = filter.DateSpanCompare;
            FromDate = filter.From;
            ToDate = filter.To;
            FromVglDate = filter.FromCompare;
            ToVglDate = filter.ToCompare;

            ScopeFilter = filter.Mode;
            FilterExpresseion = filter.FilterExpression;
        }

        /// <summary>
        /// External parse handler; Init clears it so the next template loads it again from the
        /// current assembly settings.
        /// </summary>
        IParseSQLEvents _ExternalParseSQLEventHandler;

        /// <summary>
        /// Creates the handler through the assembly activator on first use and caches it; a null
        /// result is not kept, so the next call tries again.
        /// </summary>
        private IParseSQLEvents GetExternalParseSQLAssembly()
        {
            if (_ExternalParseSQLEventHandler != null)
            {
                return _ExternalParseSQLEventHandler;
            }

            External.AssemblyActivator<IParseSQLEvents> assemblyActivator = new External.AssemblyActivator<IParseSQLEvents>();
            assemblyActivator.AssemblyName = SQLParseEventsProviderAssembly;
            assemblyActivator.ClassName = SQLParseEventsProviderClass;
            assemblyActivator.Location = SQLParseEventsProviderLocation;
            _ExternalParseSQLEventHandler = assemblyActivator.CreateObject();

            return _ExternalParseSQLEventHandler;
        }

        /// <summary>
        /// Returns the ID of the first address whose key field equals Value, quoted for string
        /// keys; a null value gives 0 without a query. Any result that is not an int, no row or an
        /// error gives 0, with errors logged.
        /// </summary>
        internal int GetIDFromValue(object Value)
        {
            if (Value == null)
                return 0;
            IAPDatabaseManager APDBManager = null;
            IAPDatabaseEngine APDBEngine = null;
            try
            {
                Gardatra.DatabaseConnection.ApConnectionManager connectionMgr = new Gardatra.DatabaseConnection.ApConnectionManager();
                APDBManager = APModules.GetModule(null, APModules.ModTYPE.MOD_DBAUTIL) as IAPDatabaseManager;
                APDBEngine = APDBManager.GetDatabaseEngine();

                string key = "{," + ConnectionManager.Key + "}";

                string keyColumn = APDBEngine.TableDefinitions.GetTableDefByName(",ADDRESSES").FieldDefinions.GetFieldDefByName(key).LogicalName;

                string sSql = string.Format("SELECT TOP 1 ID FROM ADDRESSES WHERE {0} = {1}{2}{1}", keyColumn, ConnectionManager.IsKeyString ? "'" : "", Value.ToString().Replace("'", "''"));

                using (var conn = connectionMgr.Connection)
                {
                    conn.Open();
                    IDbCommand cmd = conn.CreateCommand();
                    cmd.CommandText = sSql;
                    object id = cmd.ExecuteScalar();
                    if (id is int)
                    {
                        return (int)id;
                    }
                }
            }
            catch (Exception ex)
            {
                GardatraMain.Logger.Error(this, ex);
            }
            finally
            {
                APModules.SafeReleaseObject(APDBManager);
                APModules.SafeReleaseObject(APDBEngine);
            }

            return 0;
        }
    }
}
