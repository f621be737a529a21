using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.Common;


namespace Cynelio.Database
{
	/// <summary>
	/// Summary description for MentorDBUpdate
	/// </summary>
	public class MentorDBUpdater
	{
		private string m_strType;
		private string m_strSQL;
		private DbDataAdapter m_oDA;
		private DataSet m_oDs;
		private DataRow m_oDR;
		IDbConnection m_oConn=null;
		bool m_fNew=false;
		long m_lNewID=-1;

        /// <summary>
        /// -1 until SaveAndRetrieveID inserts a row.
        /// </summary>
        public long NewID
        {
            get
            {
                return m_lNewID;
            }
        }
        
        public bool IsNewRecord
        {
            get
            {
                return m_fNew;
            }
        }

        /// <summary>
        /// For a new record this row stays detached from the table until the first save.
        /// </summary>
        public DataRow Row
        {
            get
            {
                return m_oDR;
            }
        }
		/// <summary>
		/// The constructor MentorDBUpdate 
		/// </summary>
		/// <param name="oConn">The connection to use</param>
		/// <param name="strSQL">The SQL to use by the data adapter</param>
		public MentorDBUpdater(IDbConnection oConn, string strSQL)
		{
			// The constructor runs strSQL at once. The first row found becomes Row; otherwise a
			// new detached row is prepared for the caller to fill.
			m_oConn=oConn;
			m_strType=MentorDBCreateClass.GetType(oConn);
			m_strSQL=strSQL;
			Setup();
		}

		/// <summary>
		/// Saves and updates the autoincrement field that is retrievable by the 
		/// NewID property.
		/// </summary>
		/// <param name="strAutoNumberFieldName">The name of the underlayning autoincrement field</param>
		/// <returns>True on success.</returns>
		public bool SaveAndRetrieveID(string strAutoNumberFieldName)
		{
			// The command builders derive UPDATE and INSERT from strSQL. It must select from a
			// single table and include a key column, otherwise GetUpdateCommand throws.
			if (m_strType == "OLEDB")
			{
				OleDbDataAdapter da=(OleDbDataAdapter)m_oDA;
				OleDbCommandBuilder cb = new OleDbCommandBuilder(da);
				da.UpdateCommand = cb.GetUpdateCommand();
				da.InsertCommand = cb.GetInsertCommand();
			}
			else if (m_strType =="ODBC")
			{
				OdbcDataAdapter da=(OdbcDataAdapter)m_oDA;
				OdbcCommandBuilder cb = new OdbcCommandBuilder(da);
				da.UpdateCommand = cb.GetUpdateCommand();
				da.InsertCommand = cb.GetInsertCommand();
			}
			else if (m_strType =="SQLSERVER")
			{
				OleDbDataAdapter da=(OleDbDataAdapter)m_oDA;
				OleDbCommandBuilder cb = new OleDbCommandBuilder(da);
				da.UpdateCommand = cb.GetUpdateCommand();
				da.InsertCommand = cb.GetInsertCommand();
			}
			
			// The hook is created after InsertCommand is set, because its constructor reads the
			// connection from it.
			IdentityHook hook= new IdentityHook(m_oDA, strAutoNumberFieldName);
			if (m_fNew == true)
			{
				// The new row joins the table only on the first save. Clearing m_fNew makes a
				// later save update the row instead of adding it again.
				m_oDs.Tables["hej"].Rows.Add(m_oDR);
				m_fNew = false;
			}
			m_oDA.Update(m_oDs, "hej");
			// Stays -1 when the save only updated an existing row.
			m_lNewID = hook.m_nNewID;
			return true;
		}
		/// <summary>
		/// Saves without retrieval of autoincrement field 
		/// </summary>
		public bool Save()
		{
			if (m_strType == "OLEDB")
			{
				OleDbDataAdapter da=(OleDbDataAdapter)m_oDA;
				OleDbCommandBuilder cb = new OleDbCommandBuilder(da);
				da.UpdateCommand = cb.GetUpdateCommand();
				da.InsertCommand = cb.GetInsertCommand();
			}
			else if (m_strType =="ODBC")
			{
				OdbcDataAdapter da=(OdbcDataAdapter)m_oDA;
				OdbcCommandBuilder cb = new OdbcCommandBuilder(da);
				da.UpdateCommand = cb.GetUpdateCommand();
				da.InsertCommand = cb.GetInsertCommand();
			}
			else if (m_strType =="SQLSERVER")
			{
				OleDbDataAdapter da=(OleDbDataAdapter)m_oDA;
				OleDbCommandBuilder cb = new OleDbCommandBuilder(da);
				da.UpdateCommand = cb.GetUpdateCommand();
				da.InsertCommand = cb.GetInsertCommand();
			}
			
			if (m_fNew == true)
			{
				m_oDs.Tables["hej"].Rows.Add(m_oDR);
				m_fNew = false;
			}
			m_oDA.Update(m_oDs, "hej");
			return true;
		}

		/// <summary>
		/// The setup function, creates the data adapter and the row
		/// </summary>
		void Setup()
		{
			// creating the correct type of data adapter
			if (m_strType == "OLEDB")
			{
				// The SQLSERVER type is served by OleDb here as well. An unknown type leaves m_oDA
				// null and Fill throws.
				m_oDA = new OleDbDataAdapter(m_strSQL,(OleDbConnection)m_oConn);
			}
			else if (m_strType == "ODBC")
			{
				m_oDA = new OdbcDataAdapter(m_strSQL,(OdbcConnection)m_oConn);
			}
			else if (m_strType == "SQLSERVER")
			{
				m_oDA = new OleDbDataAdapter(m_strSQL,(OleDbConnection)m_oConn);
			}
			m_oDs = new DataSet();
			m_oDA.Fill(m_oDs,"hej");
			// Only the first row is edited; any further rows returned by strSQL are left
			// untouched.
			if (m_oDs.Tables["hej"].Rows.Count == 0)
			{
				m_oDR = m_oDs.Tables["hej"].NewRow();
				m_fNew = true;
			}
			else
			{
				m_oDR = m_oDs.Tables["hej"].Rows[0];
			}
		}
	}
}
