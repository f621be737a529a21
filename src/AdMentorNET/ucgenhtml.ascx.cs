/*
 * Lets an admin pick zones and one ad position, then writes three HTML snippets for that choice:
 * an image inside a click link, an iframe, and a script tag. All three point at admentorserve.aspx
 * on this host. The lists are filled from the database on the first request only, and the snippets
 * are built on the button's click.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AdMentorNET
{
	/// <summary>
	/// Generates the HTML that shows banners of the chosen zones and ad position on a web page.
	/// </summary>
	public abstract class ucgenhtml : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.ListBox lbZones;
		protected System.Web.UI.WebControls.DropDownList ddlAdPos;
		protected System.Web.UI.WebControls.Button btnGenerate;
		protected System.Web.UI.WebControls.TextBox txtImage;
		protected System.Web.UI.WebControls.TextBox txtIFrame;
		protected System.Web.UI.WebControls.TextBox txtJS;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Filling only on the first request keeps the posted selections on postback.
			if (!IsPostBack)
			{
				lbZones.DataSource = AdMentorDatabase.GetZones(null);
				lbZones.DataValueField = "zoneid";
				lbZones.DataTextField = "zonename";
				lbZones.DataBind();
				ddlAdPos.DataSource = AdMentorDatabase.GetAdPositions(null);
				ddlAdPos.DataValueField = "adposid";
				ddlAdPos.DataTextField = "name";
				ddlAdPos.DataBind();
			}
		}

		private void btnGenerate_Click(object sender, System.EventArgs e)
		{
			string strZones = "";
			foreach (ListItem li in lbZones.Items)
			{
				if (li.Selected)
				{
					// Selected zone values are joined with commas. Example: zones 3 and 5 selected
					// give "3,5". No selection gives an empty z.
					if (strZones != "") strZones += ",";
					strZones += li.Value;
				}
			}
			string strBaseURL = "http://" + Request["SERVER_NAME"];
			// At the site root ApplicationPath is "/" (length 1) and is left out, so no double
			// slash appears.
			if (Request.ApplicationPath.Length > 1)
				strBaseURL += Request.ApplicationPath;
			strBaseURL += "/admentorserve.aspx";
			// n is a random number from 0 to 99999, drawn once so that all three snippets carry
			// the same arguments.
			string strArgs = "z=" + strZones + "&a=" + ddlAdPos.SelectedValue + "&n=" + new Random().Next(100000).ToString();

			// The image and its click link use identical arguments and differ only in type=click.
			txtImage.Text = "<a href=\"" + strBaseURL + "?type=click&" + strArgs + "\" target=\"_top\"><img src=\"" + strBaseURL + "?" + strArgs + "\" border=\"0\"></a>";
			txtIFrame.Text = "<iframe src=\"" + strBaseURL + "?type=iframe&" + strArgs + "\" frameborder=\"0\" scrolling=\"no\"></iframe>";
			txtJS.Text = "<script type=\"text/javascript\" src=\"" + strBaseURL + "?type=js&" + strArgs + "\"></script>";
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
