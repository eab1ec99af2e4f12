/*
 * Runs ADO.NET operations against SQL Server using one stored connection string. Each operation
 * opens its own SqlConnection from that string, runs a text statement or a stored procedure, and
 * disposes the connection. TDelete, TRowExists and the table-and-where overloads of GetAllData and
 * GetDataTable build SQL text with String.Format and pass it to ExecuteNonQuery, ExecuteScaler or
 * the text GetAllData. Most methods signal failure by returning false or null and leave the error
 * text in strLastError, so it must be read right after the failing call on the same instance.
 * ExecuteScaler does not catch exceptions, so they propagate.
 */
using System;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Configuration;



namespace SqlConnLib
{
    public class GenSql
    {
        public System.Data.SqlClient.SqlConnection Conn;
        /// <summary>
        /// This is the only source of connections for the operations below and is set once by
        /// whichever constructor ran.
        /// </summary>
        String strConnString = "";
        /// <summary>
        /// TDelete and TRowExists write this shared field; the query builders further down declare
        /// locals with the same name that hide it.
        /// </summary>
        String strSql = String.Empty;
        /// <summary>
        /// ExecuteNonQuery and ExecuteQuery store exc.ToString(), which includes the stack trace,
        /// while the DataSet and DataTable readers store only exc.Message.
        /// </summary>
        public String strLastError = String.Empty;

        /// <summary>
        /// Parameterless constructor, created the database connection with default parameters,
        /// which need to be changed if requirement modifies
        /// </summary>
        public GenSql()
        {
            // If the config has no entry with this name, the indexer returns null and reading
            // .ConnectionString throws.
            var strConnString = System.Configuration.ConfigurationManager.ConnectionStrings["FenriliaConnString"].ConnectionString;
            this.strConnString = strConnString;
            this.Conn = new System.Data.SqlClient.SqlConnection(strConnString);
        }
        /// <summary>
        /// Parametrized constructor, created the database connection with connection string as parameter
        /// </summary>
        /// <param name="strConnectionString"></param>
        public GenSql(String strConnectionString)
        {
            this.strConnString = strConnectionString;
            this.Conn = new SqlConnection(strConnectionString);


        }

        /// <summary>
        /// Parametrized constructor, created the database connection with the second connection string of the config file
        /// </summary>
        /// <param name="bReadFromConfigFile"></param>
        public GenSql(bool bReadFromConfigFile)
        {
            // Index 1 is the second entry of the merged connection-string collection, which can
            // include entries inherited from higher-level config files; the value of the bool
            // argument is not read.
            this.strConnString = ConfigurationManager.ConnectionStrings[1].ConnectionString;
            this.Conn = new System.Data.SqlClient.SqlConnection(ConfigurationManager.ConnectionStrings[1].ConnectionString);
        }

        /// <summary>
        /// returns connection object based on connection string
        /// </summary>
        /// <returns></returns>
        private SqlConnection GetConnection()
        {
            // Returns a new, unopened connection on each call; the caller opens and disposes it.
            return new SqlConnection(strConnString);
        }


        #region database operation 

        /// <summary>
        /// This method deletes the data form database
        /// </summary> 
        /// <param name="cTableName">Name of table to be deleted</param>
        /// <param name="cWhereClause">Where clause</param>
        /// <returns>true if success full else return false</returns>
        public Boolean TDelete(String strTableName, String strWhere,out String strMessage)
        {
            strSql = string.Empty;
            strMessage = string.Empty;
            // A delete runs only when both the table and the where text are non-empty; otherwise
            // the method returns false with an empty message and never touches the database.
            if ((!string.IsNullOrEmpty(strTableName)) && (!string.IsNullOrEmpty(strWhere)))
            {
                // For example, ("Member", "iId = 5") becomes "delete from Member where iId = 5";
                // both pieces go into the SQL verbatim.
                strSql = String.Format("delete from {0} where {1}", strTableName, strWhere);

                bool tRetval = ExecuteNonQuery(strSql);
                // ExecuteNonQuery resets strLastError, so this is empty on success and the full
                // exception text on failure.
                strMessage = this.strLastError ;
                return tRetval ;
            }

            return false;
        }


        /// <summary>
        /// This method checks existence of data in database
        /// </summary> 
        /// <param name="cTableName">Name of table to be checked</param>
        /// <param name="cWhereClause">Where clause</param>
        /// <returns>true if data exists return false</returns>
        public Boolean TRowExists(String strTableName, String strWhere, out String strMessage)
        {
            strMessage = string.Empty;
                
            if ((!string.IsNullOrEmpty(strTableName)) && (!string.IsNullOrEmpty(strWhere)))
            {
                strSql = String.Format("select count(*) from {0} where {1}", strTableName, strWhere);

                // The call is not in a try block, so connection or SQL errors reach the caller
                // instead of producing false.
                Object oRetVal= ExecuteScaler(strSql);

                // count(*) returns one integer, so a count of 3 gives true and 0 gives false.
                if(Convert.ToInt32(oRetVal.ToString())>0)
                {
                    return true;
                }
            }
            
            return false;
        }


        /// <summary>
        /// Executes a scalar statement or stored proc with passed parameter
        /// </summary>
        public object ExecuteScaler(string strQueryOrSpName)
        {
            // The public overload always runs the statement as plain text; only the private one
            // takes a command type.
            return ExecuteScaler(strQueryOrSpName, CommandType.Text);
        }

        private object ExecuteScaler(string strQueryOrSpName, CommandType commandType)
        {
            using (SqlConnection oConn = GetConnection())
            {
                // GetConnection always returns a closed connection, so this opens it every time;
                // the same check recurs in each method below.
                if (oConn.State != ConnectionState.Open)
                {
                    oConn.Open();
                
                }
                using (SqlCommand oSqlCommand = new SqlCommand(strQueryOrSpName, oConn))
                {
                    oSqlCommand.CommandType = commandType;
                    // Returns the first column of the first row; returning from inside both using
                    // blocks still disposes the command and the connection.
                    return oSqlCommand.ExecuteScalar();
                }
            }
            
        }


        /// <summary>
        /// Execute a non query
        /// </summary>
        public Boolean ExecuteNonQuery(String strQuery)
        {
            // Cleared so that a true result leaves no error text from an earlier call.
            strLastError = "";
            try
            {
                using SqlConnection oConn = GetConnection();
                if (oConn.State != ConnectionState.Open)
                {
                    oConn.Open();
                }
                using (SqlCommand oSqlCommand = new SqlCommand(strQuery, oConn))
                {
                    oSqlCommand.ExecuteNonQuery();
                    oConn.Close();
                }
                return true;
            }
            catch (Exception exc)
            {
                // The full exception text is kept so TDelete can pass it back through its out
                // message.
                strLastError = exc.ToString();

                String strMethodName = GetType().Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
                // The failure is also written to the API error log under a name such as
                // "GenSql.ExecuteNonQuery".
                SocietyManagementApi.BL.ErrorLog.AddErrorLog(strMethodName, exc, null, null);

            }
            return false;
        }


        /// <summary>
        /// Execute a non query
        /// </summary>
        public Boolean ExecuteNonQuery(String strProcedureName, SqlParameter[] para)
        {
            strLastError = "";
            try
            {
                using SqlConnection oConn = GetConnection();
                if (oConn.State != ConnectionState.Open)
                {
                    oConn.Open();
                }
                using (SqlCommand oSqlCommand = new SqlCommand(strProcedureName, oConn))
                {
                    oSqlCommand.CommandType = CommandType.StoredProcedure;
                    // A null array means the procedure is called with no parameters.
                    if (para != null)
                    {
                        oSqlCommand.Parameters.AddRange(para);
                    }

                    oSqlCommand.ExecuteNonQuery();
                    oConn.Close();
                }
                return true;
            }
            catch (Exception exc)
            {
                // The failure is recorded only in strLastError; unlike the text overload, this
                // overload logs nothing.
                strLastError = exc.ToString();
            }
            return false;
        }

        /// <summary>
        /// It returns DataSet against supplied sql statement
        /// </summary>
        /// <param name="cSQL"></param>
        /// <returns></returns>
        public DataSet GetAllData(String strSql)
        {
            strLastError = "";
            // The using block calls Dispose on this DataSet before the caller receives it.
            using (DataSet oDataSet = new DataSet())
            {
                try
                {
                    using SqlConnection oConn = GetConnection();
                    if (oConn.State != System.Data.ConnectionState.Open)
                    {
                        oConn.Open();
                    }

                    // Each result set of the statement becomes one table, so the batch that
                    // Consultants builds yields Tables[0] and Tables[1].
                    SqlDataAdapter oDataAdapter = new SqlDataAdapter(strSql, oConn);
                    oDataAdapter.Fill(oDataSet);
                    oConn.Close();
                }
                catch (Exception oException)
                {
                    strLastError = oException.Message;
                    // Null, not an empty DataSet, signals failure.
                    return null;
                }

                return oDataSet;
            }
        }

        public DataSet GetAllDataStoredProcedure(String strSPName, List<SqlParameter> para)
        {
            strLastError = "";
            using (DataSet oDataSet = new DataSet())
            {
                try
                {
                    using SqlConnection oConn = GetConnection();
                    if (oConn.State != System.Data.ConnectionState.Open)
                    {
                        oConn.Open();
                    }

                    using (SqlCommand oCommand = new SqlCommand(strSPName, oConn))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        // para must not be null: reading Count on null throws inside the try, so
                        // the method returns null.
                        if (para.Count > 0)
                        {
                            oCommand.Parameters.AddRange(para.ToArray());
                        }
                        // The adapter uses oCommand as its select command, so the parameters added
                        // above go into the procedure call.
                        SqlDataAdapter oDataAdapter = new SqlDataAdapter(oCommand);
                        oDataAdapter.Fill(oDataSet);
                    }

                    oConn.Close();
                }
                catch (Exception exc)
                {
                    strLastError = exc.Message;
                    return null;
                }

                return oDataSet;
            }
        }

        public DataSet GetAllDataStoredProcedure(String strSPName, List<SqlParameter> para, String strOutParaName, out Int32 iTotalRecord)
        {
            strLastError = "";
            iTotalRecord = 0;
            using (DataSet oDataSet = new DataSet())
            {
                try
                {
                    using SqlConnection oConn = GetConnection();
                    if (oConn.State != System.Data.ConnectionState.Open)
                    {
                        oConn.Open();
                    }
                    using (SqlCommand oCommand = new SqlCommand(strSPName, oConn))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        if (para.Count > 0)
                        {
                            oCommand.Parameters.AddRange(para.ToArray());
                        }
                        SqlDataAdapter oDataAdapter = new SqlDataAdapter(oCommand);
                        oDataAdapter.Fill(oDataSet);

                        // The parameter is read after Fill has consumed every result set. An empty
                        // name skips this step and leaves iTotalRecord at 0, and a name not found
                        // in para throws, so the method returns null.
                        if (strOutParaName.Length>0)
                        {
                            iTotalRecord =  Convert.ToInt32(oCommand.Parameters[strOutParaName].Value);
                        }

                    }
                    oConn.Close();
                }
                catch (Exception exc)
                {
                    strLastError = exc.Message;
                    return null;
                }

                return oDataSet;
            }
        }

        public DataSet GetAllDataStoredProcedure(String strSPName, SqlParameter[] para, out Int32 iTotalRecord)
        {
            strLastError = "";
            iTotalRecord = 0;
            using (DataSet oDataSet = new DataSet())
            {
                try
                {
                    using SqlConnection oConn = GetConnection();
                    if (oConn.State != System.Data.ConnectionState.Open)
                    {
                        oConn.Open();
                    }
                    using (SqlCommand oCommand = new SqlCommand(strSPName, oConn))
                    {
                        oCommand.CommandType = CommandType.StoredProcedure;
                        if (para != null)
                        {
                            oCommand.Parameters.AddRange(para);
                        }

                        SqlDataAdapter oDataAdapter = new SqlDataAdapter(oCommand);
                        oDataAdapter.Fill(oDataSet);

                        // The total comes from the first cell of the first table, e.g. a procedure
                        // whose first select returns 250 gives 250; a value that does not parse as
                        // an integer leaves 0.
                        if (( oDataSet!=null)&&(oDataSet.Tables.Count > 0) && (oDataSet.Tables[0].Rows.Count > 0))
                        {
                            String strValue = oDataSet.Tables[0].Rows[0][0].ToString();
                            Int32.TryParse(strValue, out iTotalRecord);
                        }
                    }

                    oConn.Close();
                }
                catch (Exception exc)
                {
                    strLastError = exc.Message;
                    return null;
                }

                return oDataSet;
            }
        }

        /// <summary>
        /// It returns all rows present in table against supplied table name and where clause
        /// </summary>
        /// <param name="cTableName"></param>
        /// <param name="cWhereClause"></param>
        /// <returns></returns>
        public DataSet GetAllData(String strTablename, String strWhereClause)
        {
            String strSql = String.Empty;
            // A null or empty where clause selects the whole table.
            if (string.IsNullOrEmpty(strWhereClause))
            {
                strSql = String.Format("select * from {0}", strTablename);
            }
            else
            {
                strSql = String.Format("select * from {0} where {1} ", strTablename, strWhereClause);
            }

            return GetAllData(strSql);
        }

        /// <summary>
        /// It returns all rows present in table against supplied table name and where clause
        /// </summary>
        /// <param name="cTableName"></param>
        /// <param name="cWhereClause"></param>
        /// <returns></returns>
        public DataSet GetAllData(String strColumnName, String strTablename, String strWhereClause)
        {
            String strSql = String.Empty;
            if (string.IsNullOrEmpty(strWhereClause))
            {
                strSql = String.Format("select {0} from {1}",  strColumnName, strTablename);
            }
            else
            {
                strSql = String.Format("select {0} from {1} where {2} ",  strColumnName, strTablename, strWhereClause);
            }

            return GetAllData(strSql);
        }
        /// <summary>
        /// This method returns all data whether cWhereClause is empty or cWhereClause contains some data it executes 
        /// accordingly.
        /// </summary>
        /// <param name="cTablename">table name</param>
        /// <param name="cWhereClause">Where clause</param>
        /// <returns>It also return data if cWhereClause is empty</returns>
        public DataTable GetDataTable(String strTablename, String strWhereClause)
        {
            // The null-conditional operator turns a failed query into null instead of an
            // exception; on success only the first result table is returned.
            return GetAllData(strTablename, strWhereClause)?.Tables[0];
        }

        /// <summary>
        /// executes a sql against the connection and returns the data in a datatable
        /// </summary>
        /// <param name="cQuery"></param>
        /// <returns></returns>
        public DataTable GetDataTable(String cQuery)
        {
            // Unlike the other readers, this one does not reset strLastError, so text from an
            // earlier failure survives a successful call.
            using (DataTable dtbl = new DataTable())
            {
                try
                {
                    using SqlConnection oConn = GetConnection();
                    if (oConn.State != System.Data.ConnectionState.Open)
                    {
                        oConn.Open();
                    }

                    SqlDataAdapter oDataAdapter = new SqlDataAdapter(cQuery, oConn);
                    oDataAdapter.Fill(dtbl);
                    oConn.Close();
                }
                catch (Exception exc)
                {
                    // The error is also written to the console, besides being stored.
                    Console.WriteLine("Error : " + exc.Message);
                    strLastError = exc.Message;
                    return null;
                }
                return dtbl;
            }
            
        }


       /// <summary>
       /// The caller builds the command, as text or as a procedure, with its parameters; this
       /// method only attaches a new connection and fills a table.
       /// </summary>
       public DataTable ExecuteQuery(SqlCommand oCommand)
        {
            DataTable oDataTable = new DataTable();

            try
            {
                using SqlConnection oConn = GetConnection();
                if (oConn.State != System.Data.ConnectionState.Open)
                {
                    oConn.Open();
                }
                // This replaces any connection already set on the command; that connection is
                // disposed when the method returns.
                oCommand.Connection = oConn;
                using (SqlDataAdapter myDataAdapter = new SqlDataAdapter(oCommand))
                {
                    myDataAdapter.Fill(oDataTable);
                }
                oConn.Close();
                return oDataTable;
            }
            catch (Exception exc)
            {
                // The table created above is discarded and null is returned.
                strLastError = exc.ToString();
            }

            return null;
        }

        /// <summary>
        /// This method gets all data for specific columns
        /// </summary>
        /// <param name="strColumnName">Columns name comma separated</param>
        /// <param name="strTablename"></param>
        /// <param name="cWhereClause">conditional clause</param>
        /// <returns></returns>
        public DataTable GetDataTable(String strColumnName, String strTablename, String strWhereClause)
        {
            String strSql = String.Empty;
            if (string.IsNullOrEmpty(strWhereClause))
            {
                // strColumnName is concatenated into the format text rather than passed as an
                // argument, so it must not contain braces, which String.Format would parse as
                // placeholders.
                strSql = String.Format("select "+ strColumnName + " from {0}", strTablename);
            }
            else
            {
                strSql = String.Format("select " + strColumnName + " from {0} where {1} ", strTablename, strWhereClause);
            }
            // Running through the text GetAllData resets strLastError, and a failure gives null
            // rather than an exception.
            return GetAllData(strSql)?.Tables[0];
        }

        #endregion
    }
}
