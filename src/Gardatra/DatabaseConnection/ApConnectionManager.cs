/*
 * Runs SQL statements against the database that the application's default XPO unit of work is
 * using. The constructor copies that unit of work's connection string, database, server and login
 * into read-only properties and builds one SqlConnection from them. Each ExecuteSqlCommand call
 * opens that connection, runs the statement and closes it again.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Windows.Forms;
using Gardatra.Common;


namespace Gardatra.DatabaseConnection
{
    /// <summary>
    /// Manages connection beetween Database and this application
    /// </summary>
    class ApConnectionManager
    {
        public enum DatabaseType { Sql, Access }

        public System.Data.IDbConnection Connection { get; private set; }

        public String SqlServerName { get; private set; }
        public String SqlDatabase { get; private set; }
        public String SqlUserId { get; private set; }

        public String ConnectionString { get; set; }

        public DatabaseType Type { get; set; }


        /// <summary>
        /// Type is always set to Sql here. Connection is built once from the string read at this
        /// point, so setting ConnectionString later does not change it.
        /// </summary>
        public ApConnectionManager()
        {
            this.ConnectionString = ((DevExpress.Xpo.Session)GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork).ConnectionString;
            this.SqlDatabase = GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork.DatabaseName;
            this.SqlServerName = GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork.ServerName;
            this.SqlUserId = GardatraMain.UnitOfWorkProvider.DefaultUnitOfWork.SqlLogin;
            this.Type = DatabaseType.Sql;
            this.Connection = new SqlConnection(ConnectionString);
        }

        /// <summary>
        /// Function, which executes a sql command
        /// </summary>
        /// <param name="sql">Sql text to execute</param>
        public void ExecuteSqlCommand(String sql)
        {
            // The connection must be closed on entry, because SqlConnection.Open throws if it is
            // already open. The finally block closes it even when the command throws, so the next
            // call can open it again.
            try
            {
                Connection.Open();

                using (System.Data.IDbCommand command = Connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                Connection.Close();
            }
        }

    }

}
