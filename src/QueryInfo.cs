/*
 * Counts the addresses in the current query result, and those among them whose given address field
 * is filled in. On first use it reads the address table's standard WHERE filter and query table
 * name from the database manager. Both counts start at -1 and are filled lazily by Refresh.
 * Refresh reads Con first, because that first read is what sets the table name and filter used by
 * the SQL.
 */
using System;
using Gardatra.DatabaseConnection;

namespace Gardatra.DataView
{
    public class QueryInfo
    {
        private string _WawiFieldName;
        private bool _IsNumeric;
        /// <summary>
        /// -1 means "not yet counted". It stays -1 after a failed Refresh, so the next read of the
        /// count retries.
        /// </summary>
        private int _QueryWawiCount=-1;
        private int _QueryCount = -1;
        
        private string _StandardFilter;
        private string _QueryTableName;
        private ApConnectionManager _Con;
        /// <summary>
        /// Created once on first access. The same access also stores _StandardFilter and
        /// _QueryTableName and releases the module, engine and recordset objects it used to get
        /// them.
        /// </summary>
        internal ApConnectionManager Con
        {
            get 
            {
                if (_Con == null)
                {
                    _Con = new ApConnectionManager();
                    APDatabaseManagerModuleLib.APDatabaseManager dbm = (APDatabaseManagerModuleLib.APDatabaseManager)Gardatra.APUtil.APModules.GetModule(null, Gardatra.APUtil.APModules.ModTYPE.APDATABASEMANAGER);
                    APDatabaseLib.APDatabaseEngine dbe = dbm.GetDatabaseEngine();
                    Gardatra.APUtil.APModules.SafeReleaseObject(dbm);
                    APDatabaseLib.IAPRecordset rs = dbe.CreateRecordset(APDatabaseLib.APTable.ADDRESSES);
                    _StandardFilter = rs.GetWhereSQL(false, false);
                    // An empty filter becomes "1=1" so that "WHERE {filter}" and "WHERE {filter}
                    // AND ..." stay valid SQL.
                    if (_StandardFilter == "")
                        _StandardFilter = "1=1";
                    _QueryTableName = rs.QueryObject.QueryTableName;
                    Gardatra.APUtil.APModules.SafeReleaseObject(rs);
                    Gardatra.APUtil.APModules.SafeReleaseObject(dbe);
                }

                return _Con;
            }
        }
        

        /// <summary>
        /// Reading either count before any Refresh triggers one Refresh that sets both values.
        /// </summary>
        public int QueryCount
        {
            get
            {
                if (_QueryCount == -1)
                    Refresh();
                return _QueryCount;
            }
        }
        public int QueryWawiCount
        {
            get
            {
                if (_QueryWawiCount == -1)
                    Refresh();
                return _QueryWawiCount;
            }
        }
        public QueryInfo(string wawiFieldName, bool IsNumeric)
        {
            _WawiFieldName = wawiFieldName;
            _IsNumeric = IsNumeric;
        }

        public void Refresh()
        {
            System.Data.IDbConnection con = null;
            System.Data.IDbCommand com = null;

            try
            {
                
                // This first Con access must run before the string.Format calls below, since it
                // fills in the table name and filter they use.
                con = Con.Connection;
                con.Open();    

                com = con.CreateCommand();
                com.CommandText = string.Format("SELECT COUNT(*) FROM {0} INNER JOIN ADDRESSES ON {0}.QUERIED_ID = ADDRESSES.ID WHERE {1}", this._QueryTableName, this._StandardFilter);
                _QueryCount = Convert.ToInt32(com.ExecuteScalar());

                // Counts only rows whose named address field is neither NULL nor an empty string.
                // If this query fails after the first one succeeds, _QueryCount keeps its new
                // value and _QueryWawiCount stays as it was.
                com.CommandText = string.Format("SELECT COUNT(*) FROM {0} INNER JOIN ADDRESSES ON {0}.QUERIED_ID = ADDRESSES.ID WHERE {1} AND (ADDRESSES.{2} IS NOT NULL AND ADDRESSES.{2} <> '')", this._QueryTableName, this._StandardFilter, this._WawiFieldName);
                _QueryWawiCount = Convert.ToInt32(com.ExecuteScalar());
                
            }
            catch (Exception ex)
            {
                Gardatra.Common.GardatraMain.Logger.Error("QueryInfo.Refresh", ex);
            }
            finally
            {
                // The command is disposed and the connection closed even on failure. The
                // connection manager itself is kept for later refreshes.
                if (com != null)
                    com.Dispose();
                if (con != null)
                    con.Close();
            }
        }
        
    }
}
