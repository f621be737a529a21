/*
 * Shows the ad zones in a grid driven by MentorGridExt over the a_zone table keyed by zoneid. It
 * also supplies a handler that copies edited name and description into the data row. The handler
 * refuses deletion of any zone that still has active or non-active banners, and GetInformation
 * exposes the same banner counts as text for display.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace AdMentorNET
{
	public abstract class uczones : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderBefore;
		protected System.Web.UI.WebControls.DataGrid oDataGrid;
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderAfter;
	
		public uczones()
		{
		
		}
		

		private void Page_Load(object sender, System.EventArgs e)
		{
			
			
		}
		
	
		/// <summary>
		/// The row key arrives as a string, is converted to an int, and the banner count is
		/// returned as text.
		/// </summary>
		public string GetInformation(string strActive,string sFldAuto)
		{
			Int32 n = Convert.ToInt32(sFldAuto);
			return zone_MentorGridHandler.GetBannerCount(strActive,n).ToString();
		}
	

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
			// The grid extension is built during init after base.OnInit on every request, pairing
			// oDataGrid with the zone handler.
			MentorGridExt g1 = new MentorGridExt(oDataGrid,new zone_MentorGridHandler(),
				"a_zone","zoneid","Name","zone","","",true,true);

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




	public class zone_MentorGridHandler:MentorGridHandlerBase
	{
		public override void OnEditControlsToRow(System.Data.DataRow row, 
													System.Web.UI.WebControls.DataGrid oGrid, 
													System.Web.UI.WebControls.DataGridItem e,bool fIsInsert)
		{//copying Web Form editable values to DataSet
			TextBox oName =  (TextBox)e.FindControl("txtEditName");
			TextBox oDescr =  (TextBox)e.FindControl("txtEditDescr");
			// The edit row's txtEditName and txtEditDescr text boxes map to the zonename and descr
			// columns.
			row["zonename"] =  oName.Text;
			row["descr"] = oDescr.Text;
		}
		
		public override void OnDeleteRowEvent(int nFldAuto)
		{
				
		}
		public override void OnNewRow(System.Data.DataRow row)
		{
			
		}
		
		public override bool OnCanDeleteRow(System.Web.UI.WebControls.DataGrid oGrid, System.Web.UI.WebControls.DataGridItem e )
		{
			// The zone key is read from the grid's DataKeys at the row being deleted. A count
			// above zero in either the active or non-active set blocks the delete.
			Int32 nFldAuto = Convert.ToInt32(oGrid.DataKeys[e.ItemIndex]);
			if (GetBannerCount("active",nFldAuto)  > 0 )
				return false;
			if (GetBannerCount("nonactive",nFldAuto) > 0 )
				return false;

			return true;
		}

		
		public static long GetBannerCount(string strActive,int nFldAuto)
		{
			long lZoneId = nFldAuto;
			long lReturn =  0;
			// Only the exact string "active" selects the active count; any other value, including
			// null, selects the non-active count.
			if (strActive == "active")
			{
				lReturn = AdMentorDatabase.GetBannerCountForZone(null,lZoneId,true,false);
			}				
			else
			{	
				lReturn = AdMentorDatabase.GetBannerCountForZone(null,lZoneId,false,true);
			}

			return lReturn;

		}
	}
}
