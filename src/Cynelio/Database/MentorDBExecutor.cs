using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.Common;

namespace Cynelio.Database
{
	/// <summary>
	/// Summary description for MentorDBExecutor.
	/// </summary>
	public class MentorDBExecutor
	{
        /// <summary>
        /// Create a dataset
        /// </summary>
		public static DataSet GetDataSet(IDbConnection oConn, string strSQL, string strTableName)
		{
			DataSet dsData=new DataSet(strTableName);
			// Fill opens a closed connection and closes it again afterwards. An open connection is
			// left open.
			DbDataAdapter da = MentorDBCreateClass.CreateDataAdapter(strSQL, oConn); 
			da.Fill(dsData, strTableName);
			return dsData;

		}
		/// <summary>
		/// Retrieves a table specified by the SQL statement passed as input parameter.
		/// </summary>
		/// <param name="oConn">The connection to use</param>
		/// <param name="strSQL">The SQL which will return a resultset</param>
		/// <returns>The table with the result</returns>
        public static DataTable GetTable(IDbConnection oConn, string strSQL)
		{
            // Rows land in a table named "table1", which is the one returned.
            return GetDataSet(oConn, strSQL, "table1").Tables["table1"];
		}


        public static DataTable GetTable1VarCharParam(IDbConnection Conn, string strSQL, string strValue, int nColumnLen)
        {
            DataSet dsData=new DataSet("temp");
            IDbCommand cmd1 = Conn.CreateCommand();

            cmd1.CommandText = strSQL;
            // The name "@param1" is only a label: OLE DB and ODBC bind by position, so strSQL
            // takes one "?" placeholder. nColumnLen sets the parameter size.
            cmd1.Parameters.Add(MentorDBCreateClass.CreateVarcharParameter(Conn, "@param1", nColumnLen, strValue));
            // The adapter gets empty SQL because its SelectCommand is replaced by the
            // parameterised command.
            DbDataAdapter da = MentorDBCreateClass.CreateDataAdapter("", Conn); 
            IDbDataAdapter idbda = (IDbDataAdapter)da;
            idbda.SelectCommand = cmd1;
            da.Fill(dsData, "temp");
            cmd1.Dispose();
            return dsData.Tables["temp"];
        }
		/// <summary>
		/// Runs an SQL command without a resultset. A timeout of 3600 seconds (1 hour is set).
		/// </summary>
        /// <param name="Conn">The connection to use</param>
		/// <param name="strSQL">The SQL to run</param>
		public static void RunCommand(IDbConnection Conn, string strSQL)
		{
			IDbCommand sqlCmd1=Conn.CreateCommand();
			sqlCmd1.CommandTimeout=3600; // one hour
			sqlCmd1.CommandText = strSQL;
			sqlCmd1.ExecuteNonQuery();
			sqlCmd1.Dispose();
		}
		/// <summary>
		/// Retrieves a scalar value from the SQL statement. A database null, such as an aggregate
		/// over no rows, gives 0.
		/// </summary>
        public static long GetScalar(IDbConnection Conn, string strSQL)
        {
            IDbCommand cmd1 = Conn.CreateCommand();
            cmd1.CommandText = strSQL;
            object oVal = cmd1.ExecuteScalar();
            cmd1.Dispose();
            // ExecuteScalar gives null when the query returns no rows, and Convert.ToInt64(null)
            // also gives 0.
            long val = Convert.IsDBNull(oVal) ? 0 : Convert.ToInt64(oVal);
            return val;
        }
	}
}
