/*
 * Runs the ad positions screen through a MentorGridExt over a_adposition, with no filter or order.
 * adpos_MentorGridHandler saves each position's name and default banner. It refuses to delete a
 * position while any active or non-active banner uses it. The methods on the control give per-row
 * banner counts and the default banner choices with their selected index.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace AdMentorNET
{
	public abstract class ucadpositions : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderBefore;
		protected System.Web.UI.WebControls.DataGrid oDataGrid;
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderAfter;
		private DataTable m_dtDefaultBanners = null;

		public string GetInformation(string strActive, string sFldAuto)
		{
			// The id comes in as text and is parsed here.
			Int32 n = Convert.ToInt32(sFldAuto);
			return adpos_MentorGridHandler.GetBannerCount(strActive, n).ToString();
		}

		/// <summary>
		/// The banners a position can show when none of its own is active, after a first entry for
		/// none, value 0.
		/// </summary>
		public DataTable GetDefaultBanners()
		{
			// The table is built once per control instance and reused on every later call in that
			// request.
			if (m_dtDefaultBanners != null)
			{
				return m_dtDefaultBanners;
			}
			m_dtDefaultBanners = AdMentorDatabase.GetDefaultBanners(null);
			DataRow drNone = m_dtDefaultBanners.NewRow();
			drNone["bannerid"] = 0;
			drNone["name"] = "(none)";
			m_dtDefaultBanners.Rows.InsertAt(drNone, 0);
			return m_dtDefaultBanners;
		}

		/// <summary>
		/// The index of the banner with this id in GetDefaultBanners, or 0 (none) when it is not there.
		/// </summary>
		public int GetSelectedDefaultBanner(string nId)
		{
			// The comparison is on text. Example: for id "12", the row whose bannerid prints as
			// "12" is chosen. An unknown or empty id gives index 0, the "(none)" entry.
			DataTable dt = GetDefaultBanners();
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				if (dt.Rows[i]["bannerid"].ToString() == nId)
				{
					return i;
				}
			}
			return 0;
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// The grid object is not kept in a field. Its event handlers on oDataGrid keep it
			// alive for the request.
			MentorGridExt g1 = new MentorGridExt(oDataGrid, new adpos_MentorGridHandler(),
				"a_adposition", "adposid", "Name", "ad position", "", "", true, true);
		}
		#endregion
	}

	public class adpos_MentorGridHandler : MentorGridHandlerBase
	{
		public override void OnEditControlsToRow(System.Data.DataRow row,
			System.Web.UI.WebControls.DataGrid oGrid,
			System.Web.UI.WebControls.DataGridItem e, bool fIsInsert)
		{
			TextBox oName = (TextBox)e.FindControl("txtEditName");
			DropDownList oDefault = (DropDownList)e.FindControl("ddlEditDefaultBanner");
			row["name"] = oName.Text;
			// SelectedValue is "0" when "(none)" is picked, which stores no default banner.
			row["defaultbanner"] = oDefault.SelectedValue;
		}

		public override void OnDeleteRowEvent(int nFldAuto)
		{
		}

		public override void OnNewRow(System.Data.DataRow row)
		{
		}

		public override bool OnCanDeleteRow(System.Web.UI.WebControls.DataGrid oGrid, System.Web.UI.WebControls.DataGridItem e)
		{
			Int32 nFldAuto = Convert.ToInt32(oGrid.DataKeys[e.ItemIndex]);
			// Active and non-active banners are both counted, so a position whose only banner has
			// expired still cannot be deleted.
			if (GetBannerCount("active", nFldAuto) > 0)
				return false;
			if (GetBannerCount("nonactive", nFldAuto) > 0)
				return false;
			return true;
		}

		public static long GetBannerCount(string strActive, int nFldAuto)
		{
			// Any text other than "active" counts the non-active banners.
			if (strActive == "active")
			{
				return AdMentorDatabase.GetBannerCountForAdpos(null, nFldAuto, true, false);
			}
			return AdMentorDatabase.GetBannerCountForAdpos(null, nFldAuto, false, true);
		}
	}
}
