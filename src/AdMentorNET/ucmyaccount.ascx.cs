/*
 * Loads the signed-in user on each request, from the id that the login stored in the session. On
 * the first request it fills the form with the user's name and e-mail address. Save then writes
 * the name, e-mail address and password back to a_users by the user's key.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Cynelio.Database;

namespace AdMentorNET
{
	/// <summary>
	/// Lets the signed-in user change their own full name, e-mail address and password.
	/// </summary>
	public abstract class ucmyaccount : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.Label lblName;
		protected System.Web.UI.WebControls.TextBox txtFullName;
		protected System.Web.UI.WebControls.TextBox txtEmailAddress;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.Button btnSave;
		protected System.Web.UI.WebControls.Label lblMessage;
		private AdMentorUser m_oUser = new AdMentorUser();

		private void Page_Load(object sender, System.EventArgs e)
		{
			// The user is loaded on postbacks too, because btnSave_Click needs the key and the
			// stored password hash.
			m_oUser.Load(Convert.ToInt32(Session["admentor_currentuser"]));
			lblName.Text = m_oUser.m_strName;
			// Filling the boxes only on the first request keeps the edited text from being
			// overwritten before Save reads it.
			if (!IsPostBack)
			{
				txtFullName.Text = m_oUser.m_strFullName;
				txtEmailAddress.Text = m_oUser.m_strEmailAddress;
			}
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// An empty password box keeps the stored hash. Anything else is hashed before it is
			// saved.
			string strPwd = (txtPassword.Text == "") ? m_oUser.m_strPwd : AdMentorUser.HashPassword(txtPassword.Text);
			IDbConnection oConn = AdMentorDatabase.GetConnection();
			IDbCommand cmd = oConn.CreateCommand();
			// The ? placeholders are positional, so the parameters must be added in this order.
			cmd.CommandText = "update a_users set fullname=?, emailaddress=?, pwd=? where fldAuto=?";
			cmd.Parameters.Add(MentorDBCreateClass.CreateVarcharParameter(oConn, "@fullname", 100, txtFullName.Text));
			cmd.Parameters.Add(MentorDBCreateClass.CreateVarcharParameter(oConn, "@emailaddress", 100, txtEmailAddress.Text));
			cmd.Parameters.Add(MentorDBCreateClass.CreateVarcharParameter(oConn, "@pwd", 50, strPwd));
			cmd.Parameters.Add(MentorDBCreateClass.CreateVarcharParameter(oConn, "@fldauto", 11, m_oUser.m_fldAuto.ToString()));
			cmd.ExecuteNonQuery();
			oConn.Close();
			oConn.Dispose();
			lblMessage.Text = "Saved.";
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
