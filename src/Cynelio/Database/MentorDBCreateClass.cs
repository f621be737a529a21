/*
 * Creates provider-specific ADO.NET objects (connections, data adapters and typed parameters) from
 * a type string or from the class of an existing connection. GetType identifies a connection by
 * trying casts to the OleDb, ODBC and SqlClient classes in turn, and the creator methods branch on
 * its result. The SQLSERVER type is served by OleDb classes, so a connection created as SQLSERVER
 * reports OLEDB from GetType. Unrecognized types make every creator return null.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SqlClient;

namespace Cynelio.Database
{
	/// <summary>
	/// Summary description for MentorDBCreateClass.
	/// </summary>
	public class MentorDBCreateClass
	{
        /// <summary>
        /// Retrieves a database type string
        /// </summary>
        /// <returns>OLEDB, ODBC, SQLSERVER or UNKNOWN.</returns>
		public static string GetType(IDbConnection oConn)
		{
            // check if type is OLEDB
			try
			{
                // A failed cast throws InvalidCastException, which is caught below so the next
                // type is tried. A null connection casts without error to null, fails each check
                // and ends as UNKNOWN.
                OleDbConnection oconn1 = (OleDbConnection) oConn;
				if (oconn1 != null)
				{
					return "OLEDB";
				}
			}
			catch(System.Exception e1)
			{
			}

            // check if type is ODBC
			try
			{
				OdbcConnection oconn1=(OdbcConnection)oConn;
				if (oconn1!=null)
				{
					return "ODBC";
				}
			}
			catch(System.Exception e1)
			{
			}

            // check if type is SQL Server
			try
			{
				SqlConnection oconn1=(SqlConnection)oConn;
				if (oconn1!=null)
				{
					return "SQLSERVER";
				}
			}
			catch(System.Exception e1)
			{
			}
            return "UNKNOWN";
		}
        /// <summary>
        /// Creates a date type parameter object
        /// </summary>
		public static object CreateDateTimeParameter(IDbConnection oConn, string strName, System.DateTime dtValue)
		{
			string strType=MentorDBCreateClass.GetType(oConn);
			strType=strType.ToUpper();
			if (strType == "ODBC")
			{
                // ODBC takes a DateTime parameter, while the OleDb branches use DBDate.
                OdbcParameter param1= new OdbcParameter(strName, OdbcType.DateTime);
				param1.Value = dtValue;
				return param1;
			}
			else if (strType == "OLEDB")
			{
				OleDbParameter param1= new OleDbParameter(strName, OleDbType.DBDate);
				param1.Value = dtValue;
				return param1;
			}
			else if (strType == "SQLSERVER")
			{
				OleDbParameter param1= new OleDbParameter(strName, OleDbType.DBDate);
				param1.Value = dtValue;
				return param1;
			}
			// Returns null for UNKNOWN, which includes a null connection.
			return null;
		}

        /// <summary>
        /// Creates a varchar object
        /// </summary>
		public static object CreateVarcharParameter(IDbConnection oConn, string strName, int nLen, string strValue)
		{
			string strType=MentorDBCreateClass.GetType(oConn);
			strType=strType.ToUpper();
			if (strType == "ODBC")
			{
				OdbcParameter param1=new OdbcParameter(strName,OdbcType.VarChar,nLen); 
				param1.Value=strValue;
				return param1;
			}
			else if (strType == "OLEDB")
			{
				OleDbParameter param1=new OleDbParameter(strName,OleDbType.VarChar,nLen);
				param1.Value=strValue;
				return param1;
			}
			else if (strType == "SQLSERVER")
			{
				OleDbParameter param1=new OleDbParameter(strName,OleDbType.VarChar,nLen);
				param1.Value=strValue;
				return param1;
			}
			return null;
		}

		/// <summary>
		/// The SQL may be empty when the caller sets SelectCommand afterwards, as
		/// GetTableForDateRange does. The cast requires the connection to match the detected type.
		/// </summary>
		public static DbDataAdapter CreateDataAdapter(string strSQL, IDbConnection oConn)
		{
			string strType=MentorDBCreateClass.GetType(oConn);
			strType=strType.ToUpper();

			if (strType == "ODBC")
			{
				OdbcDataAdapter DA=new OdbcDataAdapter(strSQL,(OdbcConnection)oConn);
				return DA;
			}
			else if (strType == "OLEDB")
			{
				OleDbDataAdapter DA=new OleDbDataAdapter(strSQL,(OleDbConnection)oConn);
				return DA;
			}
			else if (strType == "SQLSERVER")
			{
				OleDbDataAdapter DA=new OleDbDataAdapter(strSQL,(OleDbConnection)oConn);
				return DA;
			}
			return null;
		}

       
		
        /// <summary>
        /// Creates connection objects from a string
        /// </summary>
		public static IDbConnection CreateConnection(string strConn, string strType)
		{
			// The type is upper-cased, so "odbc" and "ODBC" match alike; the returned connection
			// is not yet open.
			strType=strType.ToUpper();
			if (strType =="ODBC")
			{	
				OdbcConnection oConn=new OdbcConnection(strConn);
				return oConn;
			}
			else if (strType =="OLEDB")
			{
				OleDbConnection oConn=new OleDbConnection(strConn);
				return oConn;
			}
			else if (strType == "SQLSERVER")
			{
				OleDbConnection oConn=new OleDbConnection(strConn);
				return oConn;
			}
			return null;
		}
	}
}
