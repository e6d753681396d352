/*
 * Implements DataAccessBase for SQLite version 3 files using System.Data.SQLite. Every statement
 * goes through a single lazily created DbCommand on the base class's Connection. Each Execute
 * method prepares that command with PrepareCommand and runs it, and the DataSet, DataTable and XML
 * variants are built on ExecuteReader. Transactions are counted, so nested Begin and Commit pairs
 * share one real transaction bound to that command. RegisterFunction adds custom SQLite function
 * types.
 */
using System;
using System.Data;
using System.Data.Common;
using SQLite = System.Data.SQLite;
using System.Xml;

namespace PriviZo.quaroVel
{
    public class SQLiteDataAccess : DataAccessBase
    {
        /// <summary>
        /// The command is created on first use of Command rather than here.
        /// </summary>
        public SQLiteDataAccess(string dbFileName) : base(dbFileName) { _command = null; }

        #region Private protected Methods

        protected override string GetConnectionString()
        {
            return string.Format("Data Source={0};Version=3", DbFileName);
        }

        /// <summary>
        /// Returns an already open connection; open errors propagate to the caller.
        /// </summary>
        protected override DbConnection DoBuildConnection()
        {
            SQLite.SQLiteConnection conn = null;
            try
            {
                conn = new SQLite.SQLiteConnection(this.GetConnectionString());
                conn.Open();
            }
            catch (System.Exception)
            {
                throw;
            }
            return conn;
        }

        protected override DbDataAdapter DoBuildDbDataAdapter()
        {
            // The adapter starts with empty select text and uses the class's Connection.
            SQLite.SQLiteDataAdapter adp = new SQLite.SQLiteDataAdapter("", (SQLite.SQLiteConnection)Connection);
            // The builder is not stored; constructing it attaches it to the adapter, which lets
            // the adapter derive insert, update and delete commands from its select statement.
            new SQLite.SQLiteCommandBuilder(adp);
            return adp;
        }

        /// <summary>
        /// Runs on the shared command, so it takes part in any open transaction.
        /// </summary>
        public override int ExecuteNonQuery(string commandText, CommandType commandType, params DbParameter[] commandParameters)
        {
            this.PrepareCommand(this.Command, commandType, commandText, commandParameters);
            return this.Command.ExecuteNonQuery();
        }

        public override DataSet ExecuteDataset(string commandText, CommandType commandType, params DbParameter[] commandParameters)
        {
            // The reader is closed in finally, so a failed fill does not leave it open.
            DbDataReader rdr = this.ExecuteReader(commandText, commandType, commandParameters);
            DataSet ds;
            LibDataAdapter da;
            try
            {
                ds = new DataSet();
                da = new LibDataAdapter();
                da.FillFromReader(ds, rdr);
            }
            finally
            {
                rdr.Close();
            }
            return ds;
        }

        public override DataTable ExecuteDataTable(string commandText, CommandType commandType, params DbParameter[] commandParameters)
        {
            DbDataReader rdr = this.ExecuteReader(commandText, commandType, commandParameters);
            DataTable dt;
            LibDataAdapter da;
            try
            {
                dt = new DataTable();
                da = new LibDataAdapter();
                da.FillFromReader(dt, rdr);
            }
            finally
            {
                rdr.Close();
            }
            return dt;
        }

        public override DbDataReader ExecuteReader(string commandText, CommandType commandType, CommandBehavior commandBehavior, params DbParameter[] commandParameters)
        {
            this.PrepareCommand(this.Command, commandType, commandText, commandParameters);
            return this.Command.ExecuteReader(commandBehavior);
        }

        public override object ExecuteScalar(string commandText, CommandType commandType, params DbParameter[] commandParameters)
        {
            this.PrepareCommand(this.Command, commandType, commandText, commandParameters);
            return this.Command.ExecuteScalar();
        }

        public override XmlReader ExecuteXmlReader(string commandText, CommandType commandType, params DbParameter[] commandParameters)
        {
            // The whole result is loaded into a DataSet and turned into an XML string before the
            // reader is created, so memory use grows with the size of the result.
            return XmlReader.Create(new System.IO.StringReader(this.ExecuteDataset(commandText, commandType, commandParameters).GetXml()));
        }

        /// <summary>
        /// Nesting depth: only the Begin that raises it from 0 to 1 opens a real transaction, and
        /// only the Commit or Rollback that brings it back to 0 ends it; Begin, Begin, Commit,
        /// Commit commits once, at the last call.
        /// </summary>
        private int transactionLock = 0;
        private DbTransaction transaction;
        public override void BeginTransaction()
        {
            transactionLock++;
            if (this.transactionLock == 1)
            {
                this.transaction = this.Connection.BeginTransaction();
                // Binding the transaction to the shared command puts every later Execute call
                // inside it.
                this.Command.Transaction = this.transaction;
            }
        }
        public override void CommitTransaction()
        {
            // Calling Commit or Rollback more times than Begin throws instead of letting the count
            // go negative.
            if (transactionLock == 0)
                throw new Exception( "尚未开始事务");
            transactionLock--;

            if (this.transactionLock == 0 && this.transaction != null)
            {
                this.transaction.Commit();
                // The command is unbound before disposal so later calls run outside any
                // transaction.
                this.Command.Transaction = null;
                this.transaction.Dispose();
                this.transaction = null;
            }
        }
        public override void RollbackTransaction()
        {
            if (transactionLock == 0)
                throw new Exception("尚未开始事务");
            transactionLock--;

            if (this.transactionLock == 0 && this.transaction != null)
            {
                this.transaction.Rollback();
                this.Command.Transaction = null;
                this.transaction.Dispose();
                this.transaction = null;
            }
        }

        /// <summary>
        /// 注册用户自定义方法
        /// </summary>
        /// <param name="functionType"></param>
        public void RegisterFunction(Type functionType)
        {
            // Types not derived from SQLiteFunction are ignored without an error.
            if (typeof(SQLite.SQLiteFunction).IsAssignableFrom(functionType))
            {
                SQLite.SQLiteFunction.RegisterFunction(functionType);
            }
        }

        /// <summary>
        /// 注册用户自定义方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void RegisterFunction<T>() where T : SQLite.SQLiteFunction
        {
            // The constraint checks the type at compile time, and the check in the non-generic
            // overload still applies.
            this.RegisterFunction(typeof(T));
        }

        #endregion

        #region Properties

        private DbCommand _command;
        public override DbCommand Command
        {
            get
            {
                // Created from Connection on first access, then reused for every statement.
                if (_command == null)
                {
                    _command = this.Connection.CreateCommand();
                }
                return _command;
            }
        }

        #endregion
    }
}
