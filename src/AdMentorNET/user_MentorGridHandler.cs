namespace AdMentorNET 
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

    // extension of Mentorgrid
    
    public class user_MentorGridHandler : MentorGridHandlerBase
	{

        /// <summary>
        /// Called when the user has clicked save and it's time to save the values in this 
        /// datagriditem into a datarow.
        /// </summary>
		public override void OnEditControlsToRow(DataRow row, DataGrid oGrid , DataGridItem e, bool fIsInsert)
		{
			TextBox txtEditName = (TextBox) e.FindControl("txtEditName");
			TextBox txtEditPwd = (TextBox) e.FindControl("txtEditPwd");
			TextBox editFullName = (TextBox) e.FindControl("txtEditFullName");	
			CheckBox cbEditAdmin = (CheckBox) e.FindControl("cbEditAdmin");		
			TextBox txtEmailAddress = (TextBox) e.FindControl("txtEditEmailAddress");		

			row["name"]= txtEditName.Text;
			row["fullname"]= editFullName.Text;
			// The password is stored hashed. An empty box keeps an existing user's password.
			if (fIsInsert || txtEditPwd.Text != "")
			{
				row["pwd"]= AdMentorUser.HashPassword(txtEditPwd.Text);
			}
			row["admin"]= cbEditAdmin.Checked;
			row["emailaddress"]= txtEmailAddress.Text;
		}

        /// <summary>
        /// Called after the row has been deleted from database.
        /// <param name="nFldAuto">fldAuto of deleted row</param>
        /// </summary>
		public override void OnDeleteRowEvent(int nFldAuto)
		{
		}



        /// <summary>
        /// Called on new rows, can be used to initialize default values.
        /// </summary>
		public override void OnNewRow(DataRow row)
		{
		}

        /// <summary>
        /// Called on when the delete button is pressed.
        /// Return false if you can't delete this row.
        /// </summary>
		public override bool OnCanDeleteRow(DataGrid oGrid , DataGridItem e)
		{
			// A user who still owns banners, active or not, cannot be deleted. The grid's data key
			// is the user's fldAuto.
			int fldAuto = System.Convert.ToInt32(oGrid.DataKeys[e.ItemIndex]);
			long lBanner;
			lBanner = GetBannerCount( "active" , fldAuto  );
			if (lBanner > 0)
			{
				return false; 
			}
			lBanner = GetBannerCount( "nonactive" , fldAuto  );
			if (lBanner > 0)
			{
				return false;
			}
			return true; 
		}

		/// <summary>
		/// Any value other than "active" counts non-active banners. The two boolean flags choose
		/// which kind the database counts.
		/// </summary>
		public static long GetBannerCount(string strActive, int nFldAuto)
		{
			long nVal = 0;
			if (strActive == "active")
			{
				nVal = AdMentorDatabase.GetBannerCountForAdvertiser(null, nFldAuto, true, false);
			}
			else
			{
				nVal = AdMentorDatabase.GetBannerCountForAdvertiser(null, nFldAuto, false, true);
			}
			return nVal;
		}
	}
}
