using System;
using System.Data;
using System.Data.Common;
using System.Xml;

namespace PriviZo.quaroVel
{
    /// <summary>
    /// Extends IDisposable, so callers should dispose it once they are done with it.
    /// </summary>
    public interface IDataAccess : IDisposable
    {
        #region 获得访问数据源的连接对象
        /// <summary>
        /// Returns a connection for the named database.
        /// </summary>
        DbConnection GetDbConnection(string databaseName);
        #endregion

        #region 获得一个超时值，这个值告诉DbCommand对象在终止执行和生成一个错误前需要等待指定的命令执行时间
        /// <summary>
        /// Time in seconds a command may run before it stops and raises an error.
        /// </summary>
        int CommandTimeout { get; set; }
        #endregion

        #region 返回连接对象
        /// <summary>
        /// The connection the Execute methods run against.
        /// </summary>
        DbConnection Connection { get; }
        #endregion

        #region ExecuteNonQuery
       
        /// <summary>
        ///对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <returns>该命令的返回值 int </returns>
        int ExecuteNonQuery(string commandText);

        /// <summary>
        /// 对连接对象执行sql语句
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <returns>该命令的返回值 int </returns>
        int ExecuteNonQuery(string commandText, CommandType commandType);

        /// <summary>
        /// 对连接对象执行sql语句
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandParameters">sql参数</param>
        /// <returns>该命令的返回值 int </returns>
        int ExecuteNonQuery(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        #endregion

        #region  ExecuteAdapter
        /// <summary>
        ///对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <returns>返回用查询返回的结果集填充DataSet 放回数量</returns>
        DataSet ExecuteDataset(string commandText);

        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <returns>返回用查询返回的结果集填充DataSet 放回数量</returns>
        DataSet ExecuteDataset(string commandText, CommandType commandType);

        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandParameters">sql参数</param>
        /// <returns>返回用查询返回的结果集填充DataSet 放回数量</returns>
        DataSet ExecuteDataset(string commandText, CommandType commandType, params DbParameter[] commandParameters);

        /// <summary>
        /// Returns a single table in place of a whole DataSet.
        /// </summary>
        DataTable ExecuteDataTable(string commandText);

        /// <summary>
        /// commandType chooses whether the text is SQL or a stored procedure name.
        /// </summary>
        DataTable ExecuteDataTable(string commandText, CommandType commandType);

        /// <summary>
        /// Parameters are passed as DbParameter so any provider can be used.
        /// </summary>
        DataTable ExecuteDataTable(string commandText,
            CommandType commandType, params DbParameter[] commandParameters);

        #endregion

        #region ExecuteReader
        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <returns>返回当前连接的设置下执行的 SelectCommandText</returns>
        DbDataReader ExecuteReader(string commandText);

        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandBehavior">描述查询结果和对数据库的影响的说明</param>
        /// <returns>返回当前连接的设置下执行的 SelectCommandText</returns>
        DbDataReader ExecuteReader(string commandText, CommandBehavior commandBehavior);

        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandParameters">sql参数</param>
        /// <returns>返回当前连接的设置下执行的 SelectCommandText</returns>
        DbDataReader ExecuteReader(string commandText,
            CommandType commandType, params DbParameter[] commandParameters);

        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandBehavior">描述查询结果和对数据库的影响的说明</param>
        /// <returns>返回当前连接的设置下执行的 SelectCommandText</returns>
        DbDataReader ExecuteReader(string commandText,
            CommandType commandType, CommandBehavior commandBehavior);

        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandParameters">sql参数</param>
        /// <param name="commandBehavior">描述查询结果和对数据库的影响的说明</param>
        /// <returns>返回当前连接的设置下执行的 SelectCommandText</returns>
        DbDataReader ExecuteReader(string commandText, CommandType commandType,
            CommandBehavior commandBehavior, params DbParameter[] commandParameters);
        #endregion

        #region ExecuteScalar
        /// <summary>
        ///对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <returns>返回结果集中的第一行的第一列。忽略其他列或行</returns>
        object ExecuteScalar(string commandText);

        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <returns>返回结果集中的第一行的第一列。忽略其他列或行</returns>
        object ExecuteScalar(string commandText, CommandType commandType);

        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandParameters">sql参数</param>
        /// <returns>返回结果集中的第一行的第一列。忽略其他列或行</returns>
        object ExecuteScalar(string commandText,
            CommandType commandType, params DbParameter[] commandParameters);
        #endregion

        #region ExecuteXmlReader
        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <returns>返回一个xmlReader</returns>
        XmlReader ExecuteXmlReader(string commandText);

        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <returns>返回一个xmlReader</returns>
        XmlReader ExecuteXmlReader(string commandText, CommandType commandType);


        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandParameters">sql参数</param>
        /// <returns>返回一个xmlReader</returns>
        XmlReader ExecuteXmlReader(string commandText,
            CommandType commandType, params DbParameter[] commandParameters);
        #endregion

        #region  ExecuteFillData
        /// <summary>
        /// 填充指定的 Dataset
        /// </summary>
        /// <param name="dataSet">Dataset 名称</param>
        /// <param name="commandText">sql语句</param>
        void ExecuteFillData(DataSet dataSet, string commandText);

        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="dataSet">Dataset 名称</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandBehavior">描述查询结果和对数据库的影响的说明</param>
        void ExecuteFillData(DataSet dataSet, string commandText, CommandBehavior commandBehavior);

        /// <summary>
        /// 填充指定的 Dataset
        /// </summary>
        /// <param name="dataTable">DataTable 名称</param>
        /// <param name="commandText">sql语句</param>
        void ExecuteFillData(DataTable dataTable, string commandText);

        /// <summary>
        /// 对链接对象执行SQL命令
        /// </summary>
        /// <param name="dataTable">DataTable 名称</param>
        /// <param name="commandText">sql语句</param>
        /// <param name="commandBehavior">描述查询结果和对数据库的影响的说明</param>
        void ExecuteFillData(DataTable dataTable, string commandText, CommandBehavior commandBehavior);
        #endregion

        #region 关于事务的控制

        /// <summary>
        /// 相当于  conn.open + beginTransaction
        /// </summary>
        void BeginTransaction();

        /// <summary>
        /// 提交事务
        /// </summary>
        void CommitTransaction(); 

        /// <summary>
        /// 回滚事务
        /// </summary>
        void RollbackTransaction();
        #endregion
    }
}
