using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace AdMentorNET
{
	/// <summary>
	/// Summary description for adment_admin_useraccess.
	/// </summary>
	public class AdMentorUser
	{
		public bool m_fValid = false;
		public int m_fldAuto;
		public string m_strName;
		public string m_strPwd;
		public bool m_fAdmin;
		public string m_strEmailAddress;
		public string m_strFullName;
		
		public AdMentorUser()
		{
		}
	
		public bool Load(int nFldAuto)
		{
			System.Data.DataTable dt = AdMentorDatabase.GetUser(null, nFldAuto);
			if (dt.Rows.Count > 0)
			{
				System.Data.DataRow dr = dt.Rows[0];
				this.m_fldAuto = Convert.ToInt32( dr["fldAuto"]);
				this.m_strName = dr["name"].ToString();
				this.m_strPwd = dr["pwd"].ToString();
				this.m_fAdmin = AdMentorDatabase.DBFieldToBool(dr["admin"]);
				this.m_strEmailAddress = dr["emailaddress"].ToString();
				this.m_strFullName = dr["fullname"].ToString();
				
				this.m_fValid = true;
				return true;
			}
			return false;
		}

		public int Verify(string strLogin, string strPwd)
		{
			System.Data.DataTable dt = AdMentorDatabase.GetUser2(null, strLogin);

			if (dt.Rows.Count > 0)
			{
				System.Data.DataRow dr = dt.Rows[0];
				Int32 old_fldAuto = Convert.ToInt32(dr["fldAuto"]);
				string old_name = dr["name"].ToString();
				string old_pwd = dr["pwd"].ToString();
				if (old_name == strLogin && old_pwd == strPwd )
				{
					return old_fldAuto;
				}
			}
			return -1;
		}

	}
}
