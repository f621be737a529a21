/*
 * Holds one admin user loaded from the database and checks logins against salted PBKDF2 password
 * hashes. Load fills the public fields from a user id and sets m_fValid. Verify looks a user up by
 * login name and returns its id only when the stored hash matches. The public HashPassword
 * produces the "salt:hash" string that Verify expects to find stored.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;

namespace AdMentorNET
{
	/// <summary>
	/// Summary description for adment_admin_useraccess.
	/// </summary>
	public class AdMentorUser
	{
		/// <summary>
		/// Stays false until Load finds the user; IncnavGetMenu gates every item except the heading
		/// and Support on it.
		/// </summary>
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
	
		/// <summary>
		/// Returns false and leaves the fields untouched when no row exists for nFldAuto.
		/// </summary>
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

		/// <summary>
		/// Returns the user's fldAuto on success, or -1 in any of four cases: no row, a name that
		/// differs in letter case, a stored value with nothing before its first colon, or a hash
		/// that differs. The password is rehashed with the stored salt, and the whole "salt:hash"
		/// text is compared.
		/// </summary>
		public int Verify(string strLogin, string strPwd)
		{
			System.Data.DataTable dt = AdMentorDatabase.GetUser2(null, strLogin);

			if (dt.Rows.Count > 0)
			{
				System.Data.DataRow dr = dt.Rows[0];
				Int32 nFldAuto = Convert.ToInt32(dr["fldAuto"]);
				string strName = dr["name"].ToString();
				string strStoredPwd = dr["pwd"].ToString();
				int nSaltEnd = strStoredPwd.IndexOf(':');
				if (strName == strLogin && nSaltEnd > 0 && strStoredPwd == HashPassword(strPwd, strStoredPwd.Substring(0, nSaltEnd)) )
				{
					return nFldAuto;
				}
			}
			return -1;
		}

		/// <summary>
		/// The form a password is stored in: "salt:hash", a new random salt and the PBKDF2 hash of
		/// the password with it, both in Base64.
		/// </summary>
		public static string HashPassword(string strPwd)
		{
			byte[] abSalt = new byte[12];
			new RNGCryptoServiceProvider().GetBytes(abSalt);
			return HashPassword(strPwd, Convert.ToBase64String(abSalt));
		}

		private static string HashPassword(string strPwd, string strSalt)
		{
			// Uses 10000 iterations and a 20-byte key; changing either makes every stored hash
			// stop matching.
			Rfc2898DeriveBytes oHash = new Rfc2898DeriveBytes(strPwd, Convert.FromBase64String(strSalt), 10000);
			return strSalt + ":" + Convert.ToBase64String(oHash.GetBytes(20));
		}
	}
}
