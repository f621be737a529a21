/*
 * Captures the identity value the database assigns to a newly inserted row when a data adapter
 * saves it. The constructor subscribes a RowUpdated handler on the adapter, choosing OleDb or ODBC
 * from the InsertCommand's connection, so InsertCommand must be set first. After each insert the
 * handler runs SELECT @@IDENTITY on that connection and writes the value into the named column of
 * the row and into m_nNewID. m_nNewID stays -1 until an insert occurs and holds the last value
 * after several.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.Common;


namespace Cynelio.Database
{
	/// <summary>
	/// Summary description for IdentityHook.
	/// </summary>
	public class IdentityHook
	{
		private string m_strAutoNumberFieldName;
		public int m_nNewID;
		public IdentityHook(DbDataAdapter oAdapter, string strAutoNumberFieldName)
		{
			IDbDataAdapter idbAd = (IDbDataAdapter)oAdapter;
			string strType = MentorDBCreateClass.GetType(idbAd.InsertCommand.Connection);
			if(strType == "OLEDB")
			{
				OleDbDataAdapter oleAdapter = (OleDbDataAdapter)oAdapter;
				oleAdapter.RowUpdated += new OleDbRowUpdatedEventHandler(RowUpdatedOledb);
			}
			else
			{
				// Any type other than OLEDB is treated as ODBC, and the cast throws for any other
				// adapter class.
				OdbcDataAdapter odbcAdapter = (OdbcDataAdapter)oAdapter;
				odbcAdapter.RowUpdated += new OdbcRowUpdatedEventHandler(RowUpdatedOdbc);
			}
			m_strAutoNumberFieldName = strAutoNumberFieldName;
			m_nNewID = -1;
		}

		protected  void RowUpdatedOdbc(object sender, OdbcRowUpdatedEventArgs args )
		{
			OdbcDataAdapter adapter = (OdbcDataAdapter)sender;
			int newID = 0;

			if(args.StatementType == System.Data.StatementType.Insert)
			{
				OdbcCommand cmd = new OdbcCommand("SELECT @@IDENTITY", adapter.InsertCommand.Connection);
				try 
				{
					newID = Convert.ToInt32(cmd.ExecuteScalar());
				}
				catch(System.Exception e1)
				{
					cmd.Dispose();
					throw;
				}
				cmd.Dispose();
        		args.Row[this.m_strAutoNumberFieldName] = newID;
				m_nNewID = newID;
			}
		}
		protected  void RowUpdatedOledb(object sender, OleDbRowUpdatedEventArgs args )
		{
			OleDbDataAdapter adapter = (OleDbDataAdapter)sender;
			int newID = 0;

			if(args.StatementType == System.Data.StatementType.Insert)
			{
				OleDbCommand cmd = new OleDbCommand("SELECT @@IDENTITY", adapter.InsertCommand.Connection);
				try 
				{
					newID = Convert.ToInt32(cmd.ExecuteScalar());
				}
				catch(System.Exception e1)
				{
					cmd.Dispose();
					throw;
				}
				cmd.Dispose();
				args.Row[this.m_strAutoNumberFieldName] = newID;
				m_nNewID = newID;
			}
		}
	}
}
