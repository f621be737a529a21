/*
 * Lists users in a grid whose rows are handled by a MentorGridExt, keyed on fldAuto. Grid
 * expressions can call the helpers to turn flag text into a bool and to show each user's banner
 * count.
 */
namespace AdMentorNET 
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;



	public abstract class ucusers : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderBefore;
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderAfter;
		protected System.Web.UI.WebControls.DataGrid oDataGrid;


		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Returns true for "TRUE", "YES" or "1" in any case, and false for anything else.
		/// </summary>
		public bool FixBool2( string sVal )
		{
			sVal = sVal.ToUpper();
			if (sVal == "TRUE" || sVal == "YES" || sVal == "1" )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// sFldAuto must be numeric. Convert.ToInt32 throws otherwise.
		/// </summary>
		public string GetInformation(string strActive, string sFldAuto)
		{
			long lBanner;
			lBanner = user_MentorGridHandler.GetBannerCount(strActive , System.Convert.ToInt32(sFldAuto) );
			return lBanner.ToString();
		}


		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);

			// The grid helper is created only after InitializeComponent and base.OnInit have run.
			MentorGridExt pGrid = new MentorGridExt( oDataGrid , new user_MentorGridHandler(), "a_users" , "fldAuto", "Full name" , "user", "" , "", true , true ); 
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
