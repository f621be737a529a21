/*
 * Displays one banner's details for the banner whose id the host sets in lBannerId before Load.
 * Page_Load reads the banner row over one connection and fills the date, weight, exposure, click,
 * ratio and per-day labels. It then adds a live preview built by GetBannerHTML and binds the
 * click-trace grid. The connection is closed right after the trace query, so every database read
 * happens before that point.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace AdMentorNET
{
	public abstract class ucviewbanner : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.Label lblStartDate;
		protected System.Web.UI.WebControls.Label lblEndDate;
		protected System.Web.UI.WebControls.Label lblWeight;
		protected System.Web.UI.WebControls.Label lblExposures;
		protected System.Web.UI.WebControls.Label lblClicks;
		protected System.Web.UI.WebControls.Label lblExpPerDay;
		protected System.Web.UI.WebControls.Label lblRatio;
		protected System.Web.UI.WebControls.DataGrid oDataGrid;
		protected System.Web.UI.WebControls.Label lblDestination;
		protected System.Web.UI.WebControls.HyperLink lblRedirUrl;
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolder1;
		/// <summary>
		/// Banner key used in both queries; it must be set before Load, and the row lookup expects
		/// at least one row back.
		/// </summary>
		public long lBannerId;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			IDbConnection conn = AdMentorDatabase.GetConnection();

			DataTable dt = AdMentorDatabase.GetBannerForEditing(conn,"bannerid=" + lBannerId.ToString());
			DataRow dr = dt.Rows[0];

			DateTime dtStart =  AdMentorGlobals.AdMentorDBDateToDateTime(dr["validfromdate"].ToString());
			lblStartDate.Text = dtStart.ToString("yyyy-MM-dd");

			DateTime dtEnd = AdMentorGlobals.AdMentorDBDateToDateTime(dr["validtodate"].ToString());
			lblEndDate.Text = dtEnd.ToString("yyyy-MM-dd");
			
			lblWeight.Text = dr["weight"].ToString();

			lblExposures.Text = dr["showcount"].ToString();

			lblClicks.Text = dr["clickcount"].ToString();

            // The redirect URL is used both as the link's visible text and as its target.
            lblRedirUrl.Text = dr["redirurl"].ToString();
            lblRedirUrl.NavigateUrl = dr["redirurl"].ToString();
			
			bool fIsHtml = AdMentorDatabase.DBFieldToBool(dr["ishtml"]);
			bool fCanTrack = AdMentorDatabase.DBFieldToBool(dr["cantrackclicks"]);
			
			// When click tracking is off, the clicks label shows N/A instead of the stored count.
			if (!fCanTrack)
				lblClicks.Text = "N/A";
			
			
			string sIsHtmlSt = "FALSE";
			if (fIsHtml)
				sIsHtmlSt = "TRUE";

			
			// ClickRatio receives the displayed label text, so it gets N/A whenever tracking is
			// off.
			lblRatio.Text = AdMentorGlobals.ClickRatio(lblExposures.Text,lblClicks.Text,sIsHtmlSt,
														fCanTrack.ToString());

			// Days since the start date count inclusively, and a future start is clamped to one
			// day. For example, a start nine days ago gives 10 days, and 250 exposures give 25 per
			// day.
			TimeSpan TSpan = System.DateTime.Now  - dtStart;
			int nDiff = TSpan.Days + 1;
			if (nDiff <= 0 )
				nDiff = 1;

			long lCount = Convert.ToInt64(dr["showcount"]);
			double dExpPerDay = Convert.ToDouble(lCount)/Convert.ToDouble(nDiff);
			// The "F" format uses the current culture's default number of decimals.
			lblExpPerDay.Text = dExpPerDay.ToString("F");


		

			
			// create preview and add to place holder
			string sBaseHTML = GetBannerHTML(dr);
			PlaceHolder1.Controls.Add(new LiteralControl(sBaseHTML) );
			
			// create clicks table
			oDataGrid.DataSource = AdMentorDatabase.GetTraceClicks(conn,Convert.ToInt32(lBannerId));
			conn.Close();conn.Dispose();				
			oDataGrid.DataBind();
		}
		
		/// <summary>
		/// HTML banners return their stored markup unchanged. Image banners are wrapped in a link
		/// to admentorserve.aspx carrying the banner id, the encoded referrer and a target that
		/// defaults to _top.
		/// </summary>
		private string GetBannerHTML(DataRow dr)
		{
            string sBaseHTML;
			if (AdMentorDatabase.DBFieldToBool(dr["ishtml"])) //HTML
				sBaseHTML = dr["htmlcode"].ToString();
			else
			{
                sBaseHTML = "<a href=\"";

                string sBaseURL = "http://" + Request["SERVER_NAME"];
                if (Request.ApplicationPath.Length > 1)
                    sBaseURL += Request.ApplicationPath;

                sBaseHTML = sBaseHTML + Server.HtmlEncode(sBaseURL) + "/admentorserve.aspx?type=click&bannerid=" + dr["bbannerid"];

				
				string sFromPage = Server.UrlEncode(Request["HTTP_REFERER"]);
                sBaseHTML = sBaseHTML + "&frompage=" + sFromPage;
				
				
				sBaseHTML += "\"";

				
				if (Request["target"] != null && Request["target"] != "" )
                    sBaseHTML += " target=\"" + Server.HtmlEncode(Request["target"]) + "\"";
				else
					sBaseHTML += " target=_top";

			
				sBaseHTML += ">";
				
				sBaseHTML = sBaseHTML +"<img src=\"" +  dr["gifurl"].ToString()  + "\" border=\"0\">";

				sBaseHTML += "</a>";
			}

			return sBaseHTML;
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so the Load handler is attached before
			// the Load event fires.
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
