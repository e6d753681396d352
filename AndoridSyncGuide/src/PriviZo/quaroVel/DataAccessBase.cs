using System;
using System.Data;
using System.Data.Common;
using System.Xml;

namespace PriviZo.quaroVel
{
    /// <summary>
    /// The provider-independent part of IDataAccess over one database file: the short overloads
    /// come down to the full ones that a provider class implements, and every command goes through
    /// PrepareCommand, which reopens the connection when it was closed.
    /// </summary>
    public abstract class DataAccessBase : IDataAccess
    {
        private string dbFileName;
        private DbConnection connection;
        private int commandTimeout = 30;

        protected DataAccessBase(string dbFileName)
        {
            this.dbFileName = dbFileName;
        }

        protected string DbFileName
        {
            get { return dbFileName; }
        }

        #region provider members

        protected abstract string GetConnectionString();

        protected abstract DbConnection DoBuildConnection();

        protected abstract DbDataAdapter DoBuildDbDataAdapter();

        public abstract DbCommand Command { get; }

        public abstract int ExecuteNonQuery(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        public abstract DataSet ExecuteDataset(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        public abstract DataTable ExecuteDataTable(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        public abstract DbDataReader ExecuteReader(string commandText, CommandType commandType, CommandBehavior commandBehavior, params DbParameter[] commandParameters);

        public abstract object ExecuteScalar(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        public abstract XmlReader ExecuteXmlReader(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        public abstract void BeginTransaction();

        public abstract void CommitTransaction();

        public abstract void RollbackTransaction();

        #endregion

        public DbConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = DoBuildConnection();
                }
                return connection;
            }
        }

        public int CommandTimeout
        {
            get { return commandTimeout; }
            set { commandTimeout = value; }
        }

        /// <summary>
        /// Opens a further connection, to the named database file.
        /// </summary>
        public DbConnection GetDbConnection(string databaseName)
        {
            dbFileName = databaseName;
            return DoBuildConnection();
        }

        protected void PrepareCommand(DbCommand command, CommandType commandType, string commandText, DbParameter[] commandParameters)
        {
            if (command.Connection.State != ConnectionState.Open)
            {
                command.Connection.Open();
            }
            command.CommandText = commandText;
            command.CommandType = commandType;
            command.CommandTimeout = commandTimeout;
            command.Parameters.Clear();
            if (commandParameters != null)
            {
                command.Parameters.AddRange(commandParameters);
            }
        }

        public int ExecuteNonQuery(string commandText)
        {
            return ExecuteNonQuery(commandText, CommandType.Text);
        }

        public int ExecuteNonQuery(string commandText, CommandType commandType)
        {
            return ExecuteNonQuery(commandText, commandType, null);
        }

        public DataSet ExecuteDataset(string commandText)
        {
            return ExecuteDataset(commandText, CommandType.Text);
        }

        public DataSet ExecuteDataset(string commandText, CommandType commandType)
        {
            return ExecuteDataset(commandText, commandType, null);
        }

        public DataTable ExecuteDataTable(string commandText)
        {
            return ExecuteDataTable(commandText, CommandType.Text);
        }

        public DataTable ExecuteDataTable(string commandText, CommandType commandType)
        {
            return ExecuteDataTable(commandText, commandType, null);
        }

        public DbDataReader ExecuteReader(string commandText)
        {
            return ExecuteReader(commandText, CommandType.Text, CommandBehavior.Default, null);
        }

        public DbDataReader ExecuteReader(string commandText, CommandBehavior commandBehavior)
        {
            return ExecuteReader(commandText, CommandType.Text, commandBehavior, null);
        }

        public DbDataReader ExecuteReader(string commandText, CommandType commandType, params DbParameter[] commandParameters)
        {
            return ExecuteReader(commandText, commandType, CommandBehavior.Default, commandParameters);
        }

        public DbDataReader ExecuteReader(string commandText, CommandType commandType, CommandBehavior commandBehavior)
        {
            return ExecuteReader(commandText, commandType, commandBehavior, null);
        }

        public object ExecuteScalar(string commandText)
        {
            return ExecuteScalar(commandText, CommandType.Text);
        }

        public object ExecuteScalar(string commandText, CommandType commandType)
        {
            return ExecuteScalar(commandText, commandType, null);
        }

        public XmlReader ExecuteXmlReader(string commandText)
        {
            return ExecuteXmlReader(commandText, CommandType.Text);
        }

        public XmlReader ExecuteXmlReader(string commandText, CommandType commandType)
        {
            return ExecuteXmlReader(commandText, commandType, null);
        }

        public void ExecuteFillData(DataSet dataSet, string commandText)
        {
            DbDataAdapter adapter = DoBuildDbDataAdapter();
            adapter.SelectCommand.CommandText = commandText;
            adapter.Fill(dataSet);
        }

        public void ExecuteFillData(DataSet dataSet, string commandText, CommandBehavior commandBehavior)
        {
            using (DbDataReader reader = ExecuteReader(commandText, commandBehavior))
            {
                new LibDataAdapter().FillFromReader(dataSet, reader);
            }
        }

        public void ExecuteFillData(DataTable dataTable, string commandText)
        {
            DbDataAdapter adapter = DoBuildDbDataAdapter();
            adapter.SelectCommand.CommandText = commandText;
            adapter.Fill(dataTable);
        }

        public void ExecuteFillData(DataTable dataTable, string commandText, CommandBehavior commandBehavior)
        {
            using (DbDataReader reader = ExecuteReader(commandText, commandBehavior))
            {
                new LibDataAdapter().FillFromReader(dataTable, reader);
            }
        }

        /// <summary>
        /// Closes the connection; the next command opens it again.
        /// </summary>
        public void Dispose()
        {
            if (connection != null)
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Makes a value safe inside a quoted SQL literal by doubling its single quotes; it's
        /// becomes it''s. Null stays null.
        /// </summary>
        public static string CheckUnlawful(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static void CheckUnlawful(ref string value)
        {
            value = CheckUnlawful(value);
        }
    }
}
