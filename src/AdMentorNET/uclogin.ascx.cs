/*
 * Checks the posted login name and password. On success it stores the user id in the session and
 * sends the browser back to admin.aspx. On failure it shows a message on the form.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AdMentorNET
{
	/// <summary>
	/// Login form that admin.aspx shows while nobody is signed in.
	/// </summary>
	public abstract class uclogin : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.TextBox txtLogin;
		protected System.Web.UI.WebControls.TextBox txtPassword;
		protected System.Web.UI.WebControls.Button btnLogin;
		protected System.Web.UI.WebControls.Label lblMessage;

		private void btnLogin_Click(object sender, System.EventArgs e)
		{
			AdMentorUser oUser = new AdMentorUser();
			int nUserId = oUser.Verify(txtLogin.Text, txtPassword.Text);
			// Verify returns -1 when the name or password does not match.
			if (nUserId == -1)
			{
				lblMessage.Text = "Wrong login name or password.";
				return;
			}
			// admin.aspx and the other screens read the signed-in user from this session key.
			Session["admentor_currentuser"] = nUserId;
			// Passing true ends the current response right after the redirect.
			Response.Redirect("admin.aspx", true);
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
		}
		#endregion
	}
}
