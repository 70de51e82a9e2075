/*
 * Holds one database connection, or a marker for a non-database source, together with the key
 * field name and date format that belong to it, and turns select statements into data. One of the
 * Create methods picks the kind: SQL Server, OLE DB, Access over OLE DB, a Jet file or provider
 * string read from the user's settings, an ERP session, a DMS session or an external object.
 * CreateDataSource and CreateSubDataSource then dispatch on that kind, filling a new DataTable
 * through a data adapter or handing the request on. A later Create call overwrites the kind set
 * earlier.
 */
using System;
using System.Data;
using System.Collections;
using APSettingsManagerModuleLib;
using Gardatra.APUtil;
using Gardatra.DataView;
using Gardatra.DatabaseConnection;

namespace Gardatra.DataView
{
    public class ConnectionManager
    {
        #region enum ConnectionType
        
        public enum ConnectionType
        {
            None,
            SqlServer,
            OleDb,
            ErpAssembly,
            Access,
            ExternalDataSource, // if we have a fixed datasource from outside
            DmsAssembly,
        }
        
        #endregion

        /// <summary>
        /// Stays null until a method that builds a connection runs; CreateErpSession,
        /// CreateDmsSession and CreateExternalDataSource do not touch it.
        /// </summary>
        private IDbConnection _Connection = null;

        private ConnectionType _ConnectionType = ConnectionType.None;

        private string _Key = string.Empty;

        /// <summary>
        /// Set to false only by CreateGardatraConnection when it falls back to the ID key; no other
        /// method here changes it.
        /// </summary>
        private bool _IsKeyString = true;

        // some datasources like excel use a fixed datasource. We could send this datasource
        public object ExternalDataSource { get; set; }
        public object ExternalSubDataSource { get; set; }        

        /// <summary>
        /// Maps upper-cased keys to the values parsed from the settings text in
        /// CreateWawiConnection.
        /// </summary>
        private Hashtable _IniFile = new Hashtable();      
        
        /// <summary>
        /// Overwritten by CreateGardatraConnection: dashed order for Access, the compact yyyyMMdd
        /// form for SQL Server.
        /// </summary>
        internal string _DateFormat = @"yyyy-MM-dd";

        public ConnectionManager()
        {
        }

		public ConnectionManager(string dateFormat)
		{
			this._DateFormat = dateFormat;
		}

        public ConnectionType ConectionType
        {
            get
            {
                return _ConnectionType;
            }
        }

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

        

        public bool IsKeyString
        {
            get
            {
                return _IsKeyString;
            }
        }

        public string DateFormat
        {
            get
            {
                return _DateFormat;
            }
        }

        private IDbConnection Connection
        {
            get
            {
                return _Connection;                
            }
        }

        /// <summary>
        /// The timeout is appended only when it is positive and the string has no "TIMEOUT" in any
        /// case; for example "Server=x;Database=y" with 30 gives "Server=x;Database=y;Connection
        /// Timeout=30", while a string already holding "Connect Timeout=15" is kept as is.
        /// </summary>
        public void CreateGardatraConnection(string keyFieldName, int timeOut)
        {
            ApConnectionManager cm = new ApConnectionManager();
            string connectionString = cm.Connection.ConnectionString;
            if (!(string.IsNullOrEmpty(connectionString))
                && !connectionString.ToUpper().Contains("TIMEOUT")
                && (timeOut > 0))
            {
                connectionString = connectionString + string.Format(";Connection Timeout={0}", timeOut);
            }

            // An Access database is read through OLE DB, as CreateDataSource expects for that kind.
            this._Connection = cm.Type == ApConnectionManager.DatabaseType.Access ?
                (IDbConnection)new System.Data.OleDb.OleDbConnection(connectionString) :
                new System.Data.SqlClient.SqlConnection(connectionString);
            
            // Any database type other than Access is treated as SQL Server, which also decides the
            // date format used later.
            if ( cm.Type == ApConnectionManager.DatabaseType.Access)
            {
                this._DateFormat = @"yyyy-MM-dd";
                this._ConnectionType = ConnectionType.Access;
            }
            else
            {
                this._DateFormat = @"yyyyMMdd";
                this._ConnectionType = ConnectionType.SqlServer;
            }
            

            // Without a key field name the key falls back to the ID column and is marked as not a
            // string.
            if (string.IsNullOrEmpty(keyFieldName))
            {
                this._Key = @"ID";
                this._IsKeyString = false;
            }
            else
            {
                this._Key = keyFieldName;
            }

        }
				
        /// <summary>
        /// The connection is only constructed, not opened, so true says nothing about reachability;
        /// a malformed string makes the constructor throw, which is logged and returned as false
        /// with the previous connection and kind unchanged.
        /// </summary>
        public bool CreateSqlServerConnection(string connectionString, string keyFieldName, int timeOut)
        {
            try
            {
                if (!(string.IsNullOrEmpty(connectionString))
                    && !connectionString.ToUpper().Contains("TIMEOUT")
                    && (timeOut > 0))
                {
                    connectionString = connectionString + string.Format(";Connection Timeout={0}", timeOut);
                }
                this._Connection = new System.Data.SqlClient.SqlConnection(connectionString);
                this._ConnectionType = ConnectionType.SqlServer;
                // Unlike CreateGardatraConnection, an empty key name here leaves IsKeyString as it
                // was.
                this._Key = string.IsNullOrEmpty(keyFieldName) ? @"ID" : keyFieldName;
            }
            catch (System.Exception exc)
            {
                Gardatra.Common.GardatraMain.Logger.Error("CreateSqlServerConnection", exc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same timeout rule and failure handling as CreateSqlServerConnection, but for an OLE DB
        /// provider string.
        /// </summary>
        public bool CreateOleDbConnection(string connectionString, string keyFieldName, int timeOut)
        {
            try
            {
                if (!(string.IsNullOrEmpty(connectionString))
                    && !connectionString.ToUpper().Contains("TIMEOUT")
                    && (timeOut > 0))
                {
                    connectionString = connectionString + string.Format(";Connection Timeout={0}", timeOut);
                }
                this._Connection = new System.Data.OleDb.OleDbConnection(connectionString);
                  this._ConnectionType = ConnectionType.OleDb;
                this._Key = string.IsNullOrEmpty(keyFieldName) ? @"ID" : keyFieldName;
            }
            catch (System.Exception exc)
            {
                Gardatra.Common.GardatraMain.Logger.Error("CreateOleDbConnection", exc);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the Config text of the user settings node and parses it line by line as key=value
        /// into _IniFile. A line with no '=' or with more than one is skipped, for example "A=b=c"
        /// splits into three parts. A duplicate key makes Hashtable.Add throw; the catch logs it
        /// and the lines read before are kept.
        /// </summary>
        public string CreateWawiConnection(int timeOut)
        {
            IAPSettingsManager manager = null;
            IAPSettings settings = null;
            IAPSettingsNode node = null;

            string fileContent = "";
            try
            {
                // A repeated call reads the configuration anew.
                _IniFile.Clear();
                manager = (IAPSettingsManager)APModules.GetModule(null, APModules.ModTYPE.ModSETTINGS);
                settings = manager.OpenSettings(APSettingsScope.APS_USER, "");
                node = settings.OpenNode("Warenwirtschaft", false, false);
                fileContent = node.GetString("Config");

                // Normalising CRLF first keeps a trailing carriage return out of each value.
                fileContent = fileContent.Replace("\r\n", "\n");
                char[] delimiter = new char[] { '=' };
                string[] lines = fileContent.Split('\n');

                foreach (string line in lines)
                {
                    string[] keyValue = line.Split(delimiter);
                    if (keyValue.Length == 2)
                    {
                        _IniFile.Add(keyValue[0].ToUpper(), keyValue[1]);
                    }
                }

            }
            catch (System.Exception exception)
            {
                Gardatra.Common.GardatraMain.Logger.Error("CreateWawiConnection: ", exception);
            }
			finally
			{
				// The COM objects are released in reverse order of acquisition whether or not
				// reading failed.
				if (node != null)
				{
					APModules.SafeReleaseObject(node);
				}
				if (settings != null)
				{
					APModules.SafeReleaseObject(settings);
				}
				if (manager != null)
				{
					APModules.SafeReleaseObject(manager);
				}
				node = null;
				settings = null;
				manager = null;
			}
            // Returns the configured program name, or an empty string when PROGRAMM is missing;
            // names are matched in lower case, and an unmatched name is still returned but creates
            // no connection.
            if (_IniFile.ContainsKey("PROGRAMM"))
            {
                _Key = _IniFile["FIELDNAME"].ToString();
                switch (_IniFile["PROGRAMM"].ToString().ToLower())
                {
                    case "lexware faktura plus":
                        // Two of the program names open the WWDATABASE file in the same way,
                        // through Jet.
                        this.CreateJetConnection(_IniFile["WWDATABASE"].ToString(), timeOut);
                        break;
                    case "adress plus faktur datenbank":
                        this.CreateJetConnection(_IniFile["WWDATABASE"].ToString(), timeOut);
                        break;
                    case "lexware professional":
                        this.CreateWawiProConnection(_IniFile["FIRMENNR"].ToString());
                        break;
                }				
                return _IniFile["PROGRAMM"].ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Creates the COM object by ProgID, calls GetParam late-bound to get an ADO connection
        /// string for the company number, and swaps the MSDASQL provider name for ASAProv before
        /// building an OLE DB connection. Any failure resets the kind to None and the connection to
        /// null, so CreateDataSource then returns null.
        /// </summary>
        public void CreateWawiProConnection(string companyNumber)
        {
            try
            {
                Type classType = Type.GetTypeFromProgID("Lexware.LXDBManager");
                object dbManager = Activator.CreateInstance(classType);
                object[] parameters = {@"GetConnectionString;ADO;" + companyNumber};
                object returnValue = classType.InvokeMember("GetParam", System.Reflection.BindingFlags.InvokeMethod, null, dbManager, parameters);
                this._Connection = new System.Data.OleDb.OleDbConnection(returnValue.ToString().Replace("MSDASQL", "ASAProv"));
                this._ConnectionType = ConnectionType.OleDb;
            }
            catch (System.Exception exception)
            {
                Gardatra.Common.GardatraMain.Logger.Error("Kann Lexware Connection nicht öffnen", exception);
                _ConnectionType = ConnectionType.None;
                _Connection = null;
            }
        }

        /// <summary>
        /// Builds a Jet OLE DB string for the file with the admin user and an empty password; since
        /// the string is never empty, a positive timeout is appended unless the file name itself
        /// contains "timeout".
        /// </summary>
        private void CreateJetConnection(string fileName, int timeOut)
        {
            string connectionString = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=\"{0}\";User Id=admin;Password=;", fileName);

            if (!(string.IsNullOrEmpty(connectionString))
                && !connectionString.ToUpper().Contains("TIMEOUT")
                && (timeOut > 0))
            {
                connectionString = connectionString + string.Format(";Connection Timeout={0}", timeOut);
            }

        	this._Connection = new System.Data.OleDb.OleDbConnection(connectionString);
            this._ConnectionType = ConnectionType.OleDb;
        }

        /// <summary>
        /// Only switches the kind; the caller must fill ExternalDataSource and
        /// ExternalSubDataSource, and the key is left as it was.
        /// </summary>
        public void CreateExternalDataSource()
        {
            this._ConnectionType = ConnectionType.ExternalDataSource;
        }

        /// <summary>
        /// Returns the preset external object, a new DataTable filled through an adapter, or the
        /// ERP session's result; None and DmsAssembly give null. Fill opens a closed connection and
        /// closes it afterwards, so Open is not required, but a connection opened through Open
        /// stays open.
        /// </summary>
        internal object CreateDataSource(string selectCommand)
        {
            if ( _ConnectionType == ConnectionType.ExternalDataSource)
            {
                return this.ExternalDataSource;
            }
            if ( _ConnectionType == ConnectionType.OleDb
                 || _ConnectionType == ConnectionType.Access)
            {
                System.Data.OleDb.OleDbDataAdapter tmpAdapter = new System.Data.OleDb.OleDbDataAdapter(selectCommand, this._Connection as System.Data.OleDb.OleDbConnection);
                DataTable tmpDataTable = new DataTable();

                tmpAdapter.Fill(tmpDataTable);
                return tmpDataTable;
            }
			if ( _ConnectionType == ConnectionType.SqlServer)
			{
				System.Data.SqlClient.SqlDataAdapter tmpAdapter = new System.Data.SqlClient.SqlDataAdapter(selectCommand, this._Connection as System.Data.SqlClient.SqlConnection);
				DataTable tmpDataTable = new DataTable();
				
				tmpAdapter.Fill(tmpDataTable);
				return tmpDataTable;
			}

            if ( _ConnectionType == ConnectionType.ErpAssembly)
            {
                return Gardatra.ErpConnectBL.Configuration.Main.CurrentSession.CreateDataSource(selectCommand);
            }
			return null;
        }

        /// <summary>
        /// Same dispatch as CreateDataSource, except that the external kind returns
        /// ExternalSubDataSource and data is passed on only to the ERP session.
        /// </summary>
        internal object CreateSubDataSource(string selectCommand, object data)
        {
			if ( _ConnectionType == ConnectionType.ExternalDataSource)
			{
				return this.ExternalSubDataSource;
			}
            if ( _ConnectionType == ConnectionType.OleDb
                || _ConnectionType == ConnectionType.Access)
            {
                System.Data.OleDb.OleDbDataAdapter tmpAdapter = new System.Data.OleDb.OleDbDataAdapter(selectCommand, this._Connection as System.Data.OleDb.OleDbConnection);
                DataTable tmpDataTable = new DataTable();
                tmpAdapter.Fill(tmpDataTable);

                return tmpDataTable;
            }
			if ( _ConnectionType == ConnectionType.SqlServer)
			{
				System.Data.SqlClient.SqlDataAdapter tmpAdapter = new System.Data.SqlClient.SqlDataAdapter(selectCommand, this._Connection as System.Data.SqlClient.SqlConnection);
				DataTable tmpDataTable = new DataTable();
				tmpAdapter.Fill(tmpDataTable);
				
				return tmpDataTable;
			}
            if ( _ConnectionType == ConnectionType.ErpAssembly)
            {
                return Gardatra.ErpConnectBL.Configuration.Main.CurrentSession.CreateSubDataSource(selectCommand, data);
            }
            if (_ConnectionType == ConnectionType.DmsAssembly)
            {
                Gardatra.Common.GardatraMain.Container.ResolveType<Gardatra.Common.DocumentManagement.Interfaces.IDmsController>();
                return null;
            }
			return null;
        }

        /// <summary>
        /// Takes the key field from the ERP settings; an existing connection object is kept, and
        /// CreateDataSource no longer uses it, though Open and Close still act on it.
        /// </summary>
        internal void CreateErpSession()
        {
            this._ConnectionType = ConnectionType.ErpAssembly;
            this._Key = Gardatra.ErpConnectBL.Configuration.Settings.GetGardatraField();
        }

        internal void CreateDmsSession()
        {
            this._ConnectionType = ConnectionType.DmsAssembly;
            this._Key = @"ID";
        }

        /// <summary>
        /// Opens only when the state is Closed, so a second call does nothing; a connection in any
        /// other state is left alone.
        /// </summary>
        internal void Open()
        {
            if (this.Connection != null)
            {
                if (this.Connection.State == ConnectionState.Closed)
                {
                    this.Connection.Open();
                }
            }
        }

        internal void Close()
        {
            if (this.Connection != null)
            {
                this.Connection.Close();
            }
        }
    }

    /// <summary>
    /// The from and to dates are computed once from the settings at construction, so later changes
    /// to the settings do not reach handlers that already hold these arguments.
    /// </summary>
    public class DateSpanEventArgs : System.EventArgs
    {
        public delegate void TimeSpanChangedEventHandler(object sender, DateSpanEventArgs args);

        private DateTime _From;
        public DateTime From
        {
            get
            {
                return _From;
            }
        }

        private DateTime _To;
        public DateTime To
        {
            get
            {
                return _To;
            }
        }

        private SelectedType _SelectedType;
        public SelectedType SelectedType
        {
            get
            {
                return _SelectedType;
            }
        }

        public DateSpanEventArgs(TimeSpanSettings sett)
        {
            this._From = sett.GetFromDate();
            this._To = sett.GetToDate();
            this._SelectedType = sett.SelectedType;
        }
    }
}
