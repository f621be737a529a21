/*
 * The admin page. On each request it reloads the logged-in user from the id kept in session under
 * admentor_currentuser. It then renders the menu and loads one user control into the content area,
 * chosen by the what parameter. Users who aren't logged in always get the login control. The
 * chosen function is kept in ViewState, so a postback rebuilds the same control instead of
 * rereading what.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace AdMentorNET
{
	/// <summary>
	/// Summary description for admin.
	/// </summary>
	public class admin : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label lblHeader;
		protected System.Web.UI.WebControls.PlaceHolder m_Menu;
		protected System.Web.UI.WebControls.PlaceHolder m_Content;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.HyperLink HyperLink1;

		/// <summary>
		/// Created fresh on each request and filled by ValidateUser. The menu reads it even when
		/// login failed, and then m_fValid is false.
		/// </summary>
		private AdMentorUser m_oUser;
		
		private bool ValidateUser()
		{
			// No id in session and an id with no matching user both count as not logged in.
			if (Session["admentor_currentuser"] == null)
			{
				return false;
			}
			int nUserId = Convert.ToInt32(Session["admentor_currentuser"]);
			bool bretval =  m_oUser.Load(nUserId);
			if (bretval == false)
			{
				return false;
			}
			return true;
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			m_oUser = new AdMentorUser();
			
			// Validate user
			if (!this.ValidateUser( ))
			{
				this.ViewState["CurrentFunc"] = "login";
			}
			else
			if (!IsPostBack) 
			{ 
				// Set only on first load; a postback keeps the function from ViewState so the same
				// control is rebuilt to handle its events.
				this.ViewState["CurrentFunc"] = Request["what"]; 
			}

			// Display control
			string strFunc = "start";
			if ( this.ViewState["CurrentFunc"] == null)
			{
				strFunc = "";
			}
			else
			{
				strFunc = this.ViewState["CurrentFunc"].ToString();
			}
			// A missing or empty what shows the start page.
			if (strFunc == "") strFunc="start";

			LoadControls(strFunc);
		}
	
		private void LoadControls(String strFunc)
		{
			this.m_Menu.Controls.Add(new LiteralControl( AdMentorGlobals.IncnavGetMenu(m_oUser) ) );

			// Matching ignores letter case. An unknown function adds only the menu, with no header
			// text and no content.
			switch (strFunc.ToLower())
			{
				case "login":
					lblHeader.Text="AdMentor login";
					this.m_Content.Controls.Add(LoadControl("uclogin.ascx"));
					return;
				case "logout":
					// Clearing the session drops admentor_currentuser, so the redirect lands on
					// the login form.
					Session.Clear();
					Response.Redirect("admin.aspx");
					return;
				case "start":
					lblHeader.Text="AdMentor admin interface";
					return;
				case "zone":
					// Admin-only functions redirect non-admins to admin.aspx; endResponse true
					// aborts the request before the control below is loaded.
					if (!m_oUser.m_fAdmin) { Response.Redirect("admin.aspx", true); }
					lblHeader.Text="Zone admin";
					this.m_Content.Controls.Add(LoadControl("uczones.ascx"));
					return;
				case "adpos":
					if (!m_oUser.m_fAdmin) { Response.Redirect("admin.aspx", true); }
					lblHeader.Text="Ad position admin";
					this.m_Content.Controls.Add(LoadControl("ucadpositions.ascx"));				
					return;
				case "banner":
					lblHeader.Text="Banner admin";
					ucbanners ucbanners = (ucbanners) LoadControl("ucbanners.ascx");
					// The control gets the loaded user through its m_oUser field.
					ucbanners.m_oUser = m_oUser;
					this.m_Content.Controls.Add(ucbanners);
					return;
				case "clickslog":
					lblHeader.Text="Clicks log";
					ucClicksLog ucClicksLog = (ucClicksLog) LoadControl("ucClicksLog.ascx");
					ucClicksLog.m_oUser = m_oUser;
					this.m_Content.Controls.Add(ucClicksLog);
					return;
				case "stats":
					lblHeader.Text="Stats";
					ucstats ucstats = (ucstats) LoadControl("ucstats.ascx");
					ucstats.m_oUser = m_oUser;
					this.m_Content.Controls.Add(ucstats);
					return;
				case "viewbanner":
					lblHeader.Text="View banner";
					ucviewbanner ucviewbanner = (ucviewbanner) LoadControl("ucviewbanner.ascx");
					// A missing bid converts to 0; non-numeric text throws.
					ucviewbanner.lBannerId = Convert.ToInt32(Request["bid"]);
					this.m_Content.Controls.Add(ucviewbanner);
					break;
				case "genhtml":
					if (!m_oUser.m_fAdmin) { Response.Redirect("admin.aspx", true); }
					lblHeader.Text="Generate HTML";
					ucgenhtml ucgenhtml = (ucgenhtml) LoadControl("ucgenhtml.ascx");
					this.m_Content.Controls.Add(ucgenhtml);
					break;
				case "user":
					if (!m_oUser.m_fAdmin) 
					{
						Response.Redirect("admin.aspx", true); 
					}
					lblHeader.Text="User admin";
					this.m_Content.Controls.Add(LoadControl("ucusers.ascx"));
					return;
				case "myaccount":
					lblHeader.Text="My account";
					ucmyaccount  ucmyaccount = (ucmyaccount) LoadControl("ucmyaccount.ascx");
					this.m_Content.Controls.Add(ucmyaccount);
					break;
			}
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
