using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AdMentorNET
{
	/// <summary>
	/// Lists the traced clicks: all of them for an admin, the own banners' for an advertiser.
	/// </summary>
	public abstract class ucClicksLog : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.DataGrid oDataGrid;
		public AdMentorUser m_oUser;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (m_oUser.m_fAdmin)
			{
				oDataGrid.DataSource = AdMentorDatabase.GetTraceClicks(null, -1);
			}
			else
			{
				oDataGrid.DataSource = AdMentorDatabase.GetTraceClicksForUser(null, -1, m_oUser.m_fldAuto);
			}
			oDataGrid.DataBind();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
