using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Cynelio.Database;

namespace AdMentorNET
{
	/// <summary>
	/// Summary description for ucbanners.
	/// </summary>
	public abstract class ucbanners : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.DataGrid oDataGrid;
		public AdMentorUser m_oUser;
		private System.Data.DataTable m_dtAdvertisers=null;
		private string[] m_oStringListYears=null;
		private string[] m_oStringListMonths=null;
		private string[] m_oStringListDays=null;
		private System.Data.DataTable m_dtAdpositions=null;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.ListBox lbFilterZones;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.ListBox lblAdvertisers;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.ListBox lblAdPositions;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.ListBox lblActiveStatus;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderBefore;
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderAfter;
		private System.Data.DataTable m_dtZones=null;
		private bool m_fAllowDelete=true;
		private bool m_fAllowNew=true;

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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.oDataGrid.ItemCreated += new System.Web.UI.WebControls.DataGridItemEventHandler(this.oDataGrid_ItemCreated);
			this.oDataGrid.SortCommand += new System.Web.UI.WebControls.DataGridSortCommandEventHandler(this.oDataGrid_SortCommand_1);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// A missing flag counts as a regular banner. Only the exact value "yes" means HTML.
		/// </summary>
		private bool IsHtml()
		{
			if(ViewState["ishtml"]==null)
			{
				return false;
			}
			if(ViewState["ishtml"].ToString()=="yes")
			{
				return true;
			}
			return false;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// On the first load ViewState holds no operation. It is set from the grid's edit state
			// before BindGrid, because BindGrid and FixColumns call ToString on it and would throw
			// on null.
			if(ViewState["Operation"]==null)
			{
				if(oDataGrid.EditItemIndex==-1)
				{
					ViewState["Operation"]="List";
				}
				else
				{
					ViewState["Operation"]="Edit";
				}
				BindGrid();
				return;
			}
			else
			{
				// An empty operation is treated like a missing one. This case falls through to the
				// IsPostBack check below, so a first request here binds twice.
				if(ViewState["Operation"].ToString()=="")
				{
					if(oDataGrid.EditItemIndex==-1)
					{
						ViewState["Operation"]="List";
					}
					else
					{
						ViewState["Operation"]="Edit";
					}
					BindGrid();
				}
			}

			// Postbacks are not rebound here. The event handlers (add, edit, update, sort, filter
			// button) each call BindGrid themselves.
			if(!IsPostBack)
			{
				BindGrid();
			}
		}

		/// <summary>
		/// This function returns a datatable with zones.
		/// </summary>
		public DataTable GetZones()
		{
			// The table is cached for the lifetime of this control instance.
			if(m_dtZones!=null)
			{
				return m_dtZones;
			}
			m_dtZones=AdMentorDatabase.GetZones(null);
			return m_dtZones;
		}

		/// <summary>
		/// This function returns adpositions datatable
		/// </summary>
		public DataTable GetAdpos()
		{
			if(m_dtAdpositions!=null)
			{
				return m_dtAdpositions;
			}
			m_dtAdpositions=AdMentorDatabase.GetAdPositions(null);
			return m_dtAdpositions;
		}

		/// <summary>
		/// This function returns a datatable with advertisers.
		/// </summary>
		public DataTable GetAdvertisers()
		{
			if(m_dtAdvertisers!=null)
			{
				return m_dtAdvertisers;
			}
			m_dtAdvertisers=AdMentorDatabase.GetAdvertisers(null,-1);
			return m_dtAdvertisers;
		}
		
		/// <summary>
		/// This function returns the index of the adposition with the given id.
		/// </summary>
		public int GetSelectedAdpos(string sId)
		{
			if(m_dtAdpositions==null)
			{
				GetAdpos();
			}

			// loop through all
			for(int i=0;i<m_dtAdpositions.DefaultView.Count;i++)
			{
				// Ids are compared as strings against the DefaultView order. An id that is not
				// found returns 0, which selects the first row rather than signalling a miss.
				if(m_dtAdpositions.DefaultView[i]["adposid"].ToString()==sId)
				{
					return i;
				}
			}
			return 0;
		}

		/// <summary>
		/// This function returns the index of the advertiser with the given id.
		/// </summary>
		public int GetSelectedAdvertiser(string sId)
		{
			if(m_dtAdvertisers==null)
			{
				GetAdvertisers();
			}

			// loop through all
			for(int i=0;i<m_dtAdvertisers.DefaultView.Count;i++)
			{
				if(m_dtAdvertisers.DefaultView[i]["fldauto"].ToString()==sId)
				{
					return i;
				}
			}
			return 0;
		}

		public int Cal_GetYear(string strDat, string strStartEnd)
		{
			Cal_GetYears();
			if(strDat=="")
			{
				DateTime dt = System.DateTime.Now;
				if(strStartEnd=="end") // if "end" one year in adval
				{
					dt = dt.AddYears(1);
				}
				strDat = dt.ToString("yyyy-MM-dd");
			}
			// strDat must start with "yyyy-MM-dd". A year outside the list falls back to
			// index 0, so it shows as the first year. An empty date means today, or one year ahead
			// for "end".
			string sYear = strDat.Substring(0,4);
			for(int i=0;i<=(m_oStringListYears.GetUpperBound(0));i++)
			{
				if(sYear==m_oStringListYears.GetValue(i).ToString())
				{
					return i;
				}
			}
			return 0;
		}

		public int Cal_GetDay(string strDat, string strStartEnd)
		{
			Cal_GetDays();
			if(strDat=="")
			{
				DateTime dt = System.DateTime.Now;
				if(strStartEnd=="end") // if "end" one year in adval
				{
					dt = dt.AddYears(1);
				}
				strDat = dt.ToString("yyyy-MM-dd");
			}
			// The day at characters 8-9 maps to a zero-based index into the 1..31 list. For
			// example "2005-03-07" gives 7, which is index 6.
			int nDay = Convert.ToInt32(strDat.Substring(8,2));

			return nDay-1;
		}

		public int Cal_GetMonth(string strDat, string strStartEnd)
		{
			Cal_GetMonths();
			if(strDat=="")
			{
				DateTime dt = System.DateTime.Now;
				if(strStartEnd=="end") // if "end" one year in adval
				{
					dt = dt.AddYears(1);
				}
				strDat = dt.ToString("yyyy-MM-dd");
			}
			// The month at characters 5-6 becomes a zero-based index into the month-name list. For
			// example "2005-03-07" gives index 2, "March".
			int nMonth = Convert.ToInt32(strDat.Substring(5,2));

			return nMonth-1;
		}


		/// <summary>
		/// This function returns a list with months in string format.
		/// </summary>
		public System.Collections.ICollection Cal_GetMonths()
		{
			if(m_oStringListMonths!=null)
			{
				return m_oStringListMonths;
			}
			m_oStringListMonths=new string[12];
			m_oStringListMonths.SetValue("January",0);
			m_oStringListMonths.SetValue("February",1);
			m_oStringListMonths.SetValue("March",2);
			m_oStringListMonths.SetValue("April",3);
			m_oStringListMonths.SetValue("May",4);
			m_oStringListMonths.SetValue("June",5);
			m_oStringListMonths.SetValue("July",6);
			m_oStringListMonths.SetValue("August",7);
			m_oStringListMonths.SetValue("September",8);
			m_oStringListMonths.SetValue("October",9);
			m_oStringListMonths.SetValue("November",10);
			m_oStringListMonths.SetValue("December",11);
			return m_oStringListMonths;
		}

		/// <summary>
		/// This function returns a list with days 1-31 in string format
		/// </summary>
		public System.Collections.ICollection Cal_GetDays()
		{
			if(m_oStringListDays!=null)
			{
				return m_oStringListDays;
			}
			// The list always has 31 days, whatever the month, so a day past the month's end can
			// be chosen. MakeDate saves it as the month's last day.
			m_oStringListDays=new string[31];
			for(int i=1;i<=31;i++)
			{
				m_oStringListDays.SetValue(i.ToString(),i-1);
			}
			return m_oStringListDays;
		}

		/// <summary>
		/// This function returns a list with years in string format.
		/// </summary>
		public System.Collections.ICollection Cal_GetYears()
		{
			if(m_oStringListYears!=null)
			{
				return m_oStringListYears;
			}
			// Ten years up to next year, the end year of a new banner. Years outside them cannot be
			// chosen, and Cal_GetYear maps them to index 0.
			m_oStringListYears=new string[10];
			for(int i=0;i<10;i++)
			{
				m_oStringListYears.SetValue((DateTime.Now.Year-8+i).ToString(),i);
			}
			return m_oStringListYears;
		}
		
		private System.Collections.ICollection GetActiveStatus()
		{
			string[] s = new string[2];
			s.SetValue("Active",0);
			s.SetValue("Non-active",1);
			return s;
		} 

		private void BindGrid()
		{
			// get the current database connection
			IDbConnection oConnection = AdMentorDatabase.GetConnection();

			// The filter list boxes are filled only on the first request so that postbacks keep
			// the user's selections from view state.
			if(!IsPostBack)
			{
				// bind the zones to the zone list
				lbFilterZones.DataSource = AdMentorDatabase.GetZones(oConnection);
				lbFilterZones.DataValueField = "zoneid";
				lbFilterZones.DataTextField = "zonename";
				lbFilterZones.DataBind();

				// bind the adposition to the adposition dropdown
				lblAdPositions.DataSource = AdMentorDatabase.GetAdPositions(oConnection);
				lblAdPositions.DataValueField = "adposid"; 
				lblAdPositions.DataTextField = "name"; 
				lblAdPositions.DataBind();
			}
			// the current logged on this advertiser if Creator logged on.
			int nAdvID;
			if(m_oUser.m_fAdmin==true)
			{
				nAdvID=-1;
			}
			else
			{
				nAdvID = m_oUser.m_fldAuto;
			}

			
			if(!IsPostBack)
			{
				// bind the advertisers to the list
				lblAdvertisers.DataSource = AdMentorDatabase.GetAdvertisers(oConnection,nAdvID);
				
				lblAdvertisers.DataValueField = "fldAuto";
				lblAdvertisers.DataTextField = "fullname"; 
				lblAdvertisers.DataBind();
				// bind list for active and nonactive
				lblActiveStatus.DataSource = GetActiveStatus();
				lblActiveStatus.DataBind();

			}

			if(!IsPostBack)
			{
				// clear those selections
				lblActiveStatus.ClearSelection();
				// A missing or unknown "status" query value selects only "Active". "both" selects
				// both entries.
				if(Request["status"]==null)
				{
					lblActiveStatus.Items[0].Selected=true;
				}
				else
				{
					if(Request["status"]=="both")
					{
						lblActiveStatus.Items[0].Selected=true;
						lblActiveStatus.Items[1].Selected=true;
					}
					else
					{
						if(Request["status"]=="active")
						{
							lblActiveStatus.Items[0].Selected=true;
						}
						else
						{
							if(Request["status"]=="nonactive")
							{
								lblActiveStatus.Items[1].Selected=true;
							}	
							else
							{
								lblActiveStatus.Items[0].Selected=true;
							}
						}
					}
				}

				// mark adposition
				lblAdPositions.ClearSelection();
				// With no "adpos" query value every position is selected, so the list starts
				// unfiltered.
				for(int i=0;i<lblAdPositions.Items.Count;i++)
				{
					if(Request["adpos"]!=null)
					{
						if(lblAdPositions.Items[i].Value==Request["adpos"])
						{
							lblAdPositions.Items[i].Selected=true;
						}
					}
					else
					{
						lblAdPositions.Items[i].Selected=true;
					}
				}

				lbFilterZones.ClearSelection();
				// sZoneList is replaced by the split list when "zones" is present. Otherwise every
				// zone is selected.
				string[] sZoneList = new string[1];
				if(Request["zones"]!=null)
				{
					string s = Request["zones"];
					sZoneList = s.Split(',');
				}
				for(int j=0;j<lbFilterZones.Items.Count;j++)
				{
					if(Request["zones"]!=null)
					{
						bool fFound=false;
						for(int i=0;i<sZoneList.GetLength(0);i++)
						{
							if(sZoneList.GetValue(i).ToString()==lbFilterZones.Items[j].Value)
							{
								fFound=true;
								break;
							}
						}
						lbFilterZones.Items[j].Selected=fFound;
					}
					else
					{
						lbFilterZones.Items[j].Selected=true;
					}
				}
				// mark advertisers
				lblAdvertisers.ClearSelection();
				for(int i=0;i<lblAdvertisers.Items.Count;i++)
				{
					// Only admins can narrow the list to one advertiser through the query string.
					// Everyone else starts with every listed advertiser selected.
					if(m_oUser.m_fAdmin && Request["advertiser"]!=null)
					{
						if(lblAdvertisers.Items[i].Value==Request["advertiser"])
						{
							lblAdvertisers.Items[i].Selected=true;
						}
					}
					else
					{
						lblAdvertisers.Items[i].Selected=true;
					}
				}
			}
			// need to decide if we are to sort ascending or descending.
			// we do this by fetching the current sort direction from the web form
			// by looking at what is stored in the attributes collection
			string sSortDirection;
			if(Attributes["sortdirection-z"]==null)   // the first time is no sortdirection so set the default value ASC
			{
				sSortDirection="ASC";
			}
			else   // get the sortdirection stored in the collection.
			{
				sSortDirection=Attributes["sortdirection-z"].ToString();
			}
			string sSortField;   // this is what we sort after.
			if(Attributes["sortfield-z"]==null)  // set the default value
			{
				sSortField = "a_banner.bannerid";
			}
			else // get the current sort field from the collection
			{
				sSortField=Attributes["sortfield-z"].ToString();
			}

			// if sortfield is empty the sql fails, so just set it to 1
			if(sSortField=="")
			{
				sSortField="1";
			}

			// sets the filter depending on adv logged on
			string sFilter;
			if(m_oUser.m_fAdmin)
			{
				sFilter = "";  // no filter, all
			}
			else
			{
				sFilter = " a_banner.advid=" + m_oUser.m_fldAuto.ToString(); // use filter to show only belonging ads
			}

			// now do the zone filter
			string sZones="";
			for(int i=0;i<lbFilterZones.Items.Count;i++)
			{
				if(lbFilterZones.Items[i].Selected)
				{
					if(sZones!="")
					{
						sZones = sZones + ",";
					}
					// Each selected value goes through Int64, so a value that is not a number
					// throws here instead of being put into the SQL list. The same applies to the
					// advertiser and position lists.
					sZones = sZones + Convert.ToInt64(lbFilterZones.Items[i].Value).ToString();
				}
			}
			// An empty selection adds no condition, so selecting nothing matches the same rows as
			// selecting everything.
			if(sZones!="")
			{
				if(sFilter!="")
				{
					sFilter = sFilter + " AND ";
				}
				sFilter = sFilter + " a_zone.zoneid in(" + sZones + ")" ;
			}

			// now do also the advertiser filter.

			string sAdvertisers="";
			for(int i=0;i<lblAdvertisers.Items.Count;i++)
			{
				if(lblAdvertisers.Items[i].Selected)
				{
					if(sAdvertisers!="")
					{
						sAdvertisers = sAdvertisers + ",";
					}
					sAdvertisers = sAdvertisers + Convert.ToInt64(lblAdvertisers.Items[i].Value).ToString();
				}
			}

			if(sAdvertisers!="")
			{
				if(sFilter!="")
				{
					sFilter = sFilter + " AND ";
				}
				sFilter = sFilter + " a_banner.advid in(" + sAdvertisers + ")";
			}

			// now do the adposition filter

			string sAdPositions="";
			for(int i=0;i<lblAdPositions.Items.Count;i++)
			{
				if(lblAdPositions.Items[i].Selected)
				{
					if(sAdPositions!="")
					{
						sAdPositions = sAdPositions + ",";
					}
					sAdPositions = sAdPositions + Convert.ToInt64(lblAdPositions.Items[i].Value).ToString();
				}
			}
			if(sAdPositions!="")
			{
				if(sFilter!="")
				{
					sFilter = sFilter + " AND ";
				}
				sFilter = sFilter + " a_banner.adpos_id in(" + sAdPositions + ")";
			}
			
			// now do the status filter
			bool fActive = lblActiveStatus.Items[0].Selected;
			bool fNonActive = lblActiveStatus.Items[1].Selected;

			// Any operation other than "List" discards the zone, advertiser, position and status
			// filters built above and loads only the banner whose key sits at EditItemIndex. With
			// no row in edit ("Add"), the key -1 is used so the loaded table comes back with the
			// columns but no existing banner.
			DataTable dtBanners;
			if(ViewState["Operation"].ToString()!="List")
			{
				sFilter = "bannerid=";
				if(oDataGrid.EditItemIndex==-1)
				{
					sFilter = sFilter + "-1";
				}
				else
				{
					sFilter = sFilter + Convert.ToInt32(oDataGrid.DataKeys[oDataGrid.EditItemIndex]).ToString();
				}
				dtBanners=AdMentorDatabase.GetBannerForEditing(oConnection,sFilter);
			}
			else
			{
				dtBanners=AdMentorDatabase.GetBanners(oConnection,sSortField,sSortDirection,sFilter,fActive,fNonActive);
			}

			// close connection
			oConnection.Close();
			oConnection.Dispose();

			// If we are to add a new record, create a new row for it
			if(ViewState["Operation"].ToString()=="Add")
			{
				DataRow drNew = dtBanners.NewRow();
				drNew["bannerid"]=-1;
				drNew["bbannerid"]=-1;
				drNew["maxclicks"]=0;
				drNew["maximpressions"]=0;
				drNew["weight"]=1;
				// add the new row to the datatable
				dtBanners.Rows.InsertAt(drNew,0);
			}

			if(ViewState["Operation"].ToString()=="Edit")
			{
				// Edit mode loads exactly one banner, so row 0 is that banner. Its ishtml flag is
				// copied into ViewState so ItemCreated picks the HTML or regular panel and
				// btnUpdate_Click saves the right fields.
				DataRow drEditing = dtBanners.Rows[0];
				if(AdMentorDatabase.DBFieldToBool(drEditing["ishtml"])==true)
				{
					ViewState["ishtml"]="yes";
				}
				else
				{
					ViewState["ishtml"]="no";
				}				
			}

			
			// Bind the datagrid
			FixColumns();
			oDataGrid.DataSource=dtBanners;
			oDataGrid.DataBind();
		}

		
		/// <summary>
		/// Marks the zones of the banner being edited.
		/// </summary>
		private void lblEditZones_PreRender(object sender, System.EventArgs e)
		{
			// Add mode has no stored banner to read zones from, and DataKeys would not hold a real
			// id.
			if(ViewState["Operation"].ToString()=="Add")
			{
				// leave not editing
				return;
			}
			// get the banner id
			ListBox oLBEditZones = (ListBox)sender;
			DataTable dt = AdMentorDatabase.GetZonesForBanner(null,Convert.ToInt32(oDataGrid.DataKeys[oDataGrid.EditItemIndex]));
			// clear all items in listbox
			oLBEditZones.ClearSelection();
			for(int i=0;i<dt.Rows.Count;i++)
			{			
				// loop through banners
				for(int j=0;j<oLBEditZones.Items.Count;j++)
				{
					DataRow dr= dt.Rows[i];
					if(oLBEditZones.Items[j].Value==dr["zoneid"].ToString())
					{
						oLBEditZones.Items[j].Selected=true;
					}
				}
			}
		}

		protected void FixColumns()
		{
			// make only appropriate fields visible

			if(ViewState["Operation"].ToString()=="List")
			{
				// make all columns visible
				for(int i=0;i<oDataGrid.Columns.Count;i++)
				{
					oDataGrid.Columns[i].Visible=true;
				}
				oDataGrid.EditItemIndex=-1;
				oDataGrid.Columns[0].HeaderText = "Name";
			}
			else
			{
				// dont show any other columns than the first
				for(int i=1;i<oDataGrid.Columns.Count;i++)
				{
					oDataGrid.Columns[i].Visible=false;
				}
				// Outside list mode the single loaded row, or the inserted placeholder row, sits
				// at index 0 and is the one shown in edit mode.
				oDataGrid.EditItemIndex=0;
				oDataGrid.Columns[0].HeaderText = ViewState["Operation"].ToString() + " banner";
			}

			// hide the add new link when in editing mode
			if(ViewState["Operation"].ToString()=="List")
			{
				Panel1.Visible=true;
			}
			else
			{
				Panel1.Visible=false;
			}
		}

		private IDbConnection GetDB()
		{
			return AdMentorDatabase.GetConnection();
		}

		private void btnUpdate_Click(object sender, System.EventArgs e)
		{
			// get row to update
			int iRow = Convert.ToInt32(oDataGrid.DataKeys[oDataGrid.EditItemIndex]);

			// generate SQL selecting the row to update
			string sSQL = "select * from a_banner where bannerid=" + iRow.ToString();

			// get the current database connection
			IDbConnection oConnection = GetDB();
			try
			{
				// Update the database using the MentorDBUpdater class
				MentorDBUpdater oUpdater = new MentorDBUpdater(oConnection,sSQL);

				// Get the datagrid item being edited
				DataGridItem itm = oDataGrid.Items[oDataGrid.EditItemIndex] ;
				oUpdater.Row["name"] = ((TextBox)itm.FindControl("txtEditName")).Text;
				oUpdater.Row["redirurl"] = ((TextBox)itm.FindControl("txtEditRedirUrl")).Text;
				oUpdater.Row["gifurl"] = ((TextBox)itm.FindControl("txtEditGifUrl")).Text;
				oUpdater.Row["weight"] = ((TextBox)itm.FindControl("txtEditWeight")).Text;
				oUpdater.Row["alttext"] = ((TextBox)itm.FindControl("txtEditAlttext")).Text;

				if(oUpdater.IsNewRecord)
				{
					oUpdater.Row["showcount"]=0;
					oUpdater.Row["clickcount"]=0;
				}
			
				oUpdater.Row["adpos_id"] = ((DropDownList)itm.FindControl("lbEditAdPosition")).SelectedItem.Value;
				oUpdater.Row["validfromdate"] = MakeDate(itm,"lblDayStart","lblMonthStart","lblYearStart");
				// Only new HTML banners force maxclicks to 0. On edit the textbox value is saved even
				// for HTML banners, with an empty box stored as 0.
				if(oUpdater.IsNewRecord)
				{
					if(IsHtml()==true)
					{
						oUpdater.Row["maxclicks"] = 0;
						oUpdater.Row["ishtml"]=true;
					}
					else
					{
						oUpdater.Row["ishtml"]=false;
						oUpdater.Row["maxclicks"] = ((TextBox)itm.FindControl("txtEditMaxClicks")).Text;
					}
				}
				else
				{
					if(((TextBox)itm.FindControl("txtEditMaxClicks")).Text=="")
					{
						oUpdater.Row["maxclicks"] = 0;
					}
					else
					{
						oUpdater.Row["maxclicks"] = ((TextBox)itm.FindControl("txtEditMaxClicks")).Text;
					}
				}
			
				if(IsHtml()==true)
				{
					oUpdater.Row["htmlcode"] = ((TextBox)itm.FindControl("txtEditHTMLCode")).Text;
					// Click tracking counts as possible only when the HTML holds the <ADM_CLICKURL
					// marker, at any position.
					int npos = oUpdater.Row["htmlcode"].ToString().IndexOf("<ADM_CLICKURL");
					oUpdater.Row["cantrackclicks"]=(npos>=0);
				}
				else
				{
					oUpdater.Row["htmlcode"] = " ";
					oUpdater.Row["cantrackclicks"]=true;
				}
				oUpdater.Row["maximpressions"] = ((TextBox)itm.FindControl("txtEditMaxImpressions")).Text;
				oUpdater.Row["validtodate"] = MakeDate(itm,"lblDayEnd","lblMonthEnd","lblYearEnd");
				oUpdater.Row["advid"] = ((DropDownList)itm.FindControl("lblAdvertiser")).SelectedItem.Value;

				// save changes

				string sBannerId=iRow.ToString();
				// if new record fetch the new id
				if(oUpdater.IsNewRecord)
				{
					// A new record has no key until it is saved, so the generated id is fetched here
					// and used for the a_banzone rows below.
					oUpdater.SaveAndRetrieveID("bannerid");
					sBannerId = oUpdater.NewID.ToString();
				}
				else
				{
					// else do a normal save
					oUpdater.Save();
				}

				// delete all old entries for the banner id 
				MentorDBExecutor.RunCommand(oConnection,"delete from a_banzone where bannerid=" + sBannerId);
				// fetch zones from form
				ListBox lb = (ListBox)itm.FindControl("lbEditZones");

				for(int j=0;j<lb.Items.Count;j++)
				{
					// put new entries for the banner id in
					if(lb.Items[j].Selected)
					{
						sSQL = "insert into a_banzone(bannerid,zoneid) values( " + sBannerId + "," + Convert.ToInt64(lb.Items[j].Value).ToString()  + ")";
						MentorDBExecutor.RunCommand(oConnection,sSQL);
					}
				}
			}
			finally
			{
				// close connection
				oConnection.Close();
				oConnection.Dispose();
			}
			
			// Leave editing mode
			oDataGrid.EditItemIndex = -1;
			ViewState["Operation"]="List";

			// Update the datagrid
			BindGrid();
		}
		
		/// <summary>
		/// Returns "yyyy-MM-dd". The month list values are matched against the month names to get
		/// the month number. For example "March" and day "7" in 2005 give "2005-03-07". Day and
		/// month are padded to two digits. A day past the month's end, such as 31 February, gives
		/// the month's last day.
		/// </summary>
		private string MakeDate(DataGridItem itm,string sDay, string sMonth , string sYear)
		{
			if(m_oStringListMonths==null)
			{
				Cal_GetMonths();
			}

			string sDayValue = ((DropDownList)itm.FindControl(sDay)).SelectedItem.Text; 
			string sMonthValue = ((DropDownList)itm.FindControl(sMonth)).SelectedItem.Value; 
			// convert month to int value
			for(int i=0;i<12;i++)
			{
				if(sMonthValue==m_oStringListMonths.GetValue(i).ToString())
				{
					int j=i+1;
					sMonthValue=j.ToString();
				}
			}
				
			string sYearValue = ((DropDownList)itm.FindControl(sYear)).SelectedItem.Text;
			int nLastDay = DateTime.DaysInMonth(Convert.ToInt32(sYearValue), Convert.ToInt32(sMonthValue));
			if(Convert.ToInt32(sDayValue)>nLastDay)
			{
				sDayValue = nLastDay.ToString();
			}

			if(sMonthValue.Length==1)
			{
				sMonthValue = "0" + sMonthValue;
			}
			if(sDayValue.Length==1)
			{
				sDayValue = "0" + sDayValue;
			}
			return sYearValue + "-" + sMonthValue + "-" + sDayValue;
		}

		/// <summary>
		/// when pressing the add button
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			Button b = (Button)sender;
			// The button caption decides the banner type. Any button other than "New banner"
			// starts an HTML banner.
			if(b.Text=="New banner")
			{
				ViewState["ishtml"]="no";
			}
			else
			{
				ViewState["ishtml"]="yes";
			}
			ViewState["Operation"]="Add";
			// update datagrid
			BindGrid();
		}

		/// <summary>
		/// when pressing the edit button
		/// </summary>
		private void btnEdit_Click(object sender, System.EventArgs e)
		{
			Button b = (Button)sender;
			// Get the datagrid row where the edit button was clicked							
			DataGridItem d = (DataGridItem)b.NamingContainer;
			// Select this row as the row we are editing
			oDataGrid.EditItemIndex = d.ItemIndex;
			ViewState["Operation"]="Edit";
			// update datagrid
			BindGrid();
		}

		/// <summary>
		/// when pressing the delete button
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			Button b = (Button)sender;

			// Get the datagrid row where the delete button was clicked							
			DataGridItem d = (DataGridItem)b.NamingContainer;
			int n = d.ItemIndex;
			// Get row ID of the dataitem to delete						
			int iRow = Convert.ToInt32(oDataGrid.DataKeys[n]);
			// Delete the record in the database : do this using SQL and the MentorDBExecutor class
			IDbConnection oCon = GetDB();
			// The banner's zone links, click traces and statistics are removed along with the
			// banner, matching the warning in the delete confirmation.
			MentorDBExecutor.RunCommand(oCon,"delete from a_banner where bannerid=" + iRow.ToString());
			MentorDBExecutor.RunCommand(oCon,"delete from a_banzone where bannerid=" + iRow.ToString());
			MentorDBExecutor.RunCommand(oCon,"delete from a_traceclicks where bannerid=" + iRow.ToString());
			MentorDBExecutor.RunCommand(oCon,"delete from a_bannerstats where bannerid=" + iRow.ToString());
			// close connection
			oCon.Close();
			oCon.Dispose();
			ViewState["Operation"]="List";
			// Update the datagrid using the database with deleted items
			BindGrid();
		}

		/// <summary>
		/// when pressing the cancel button
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Unselect the currently Selected row
			oDataGrid.EditItemIndex = -1;
			ViewState["Operation"]="List";
			// Update the datagrid using the database
			BindGrid();
		}

		private void oDataGrid_SortCommand(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			// This handler is the same as oDataGrid_SortCommand_1, and only that one is wired up
			// in InitializeComponent.
			if(Attributes["sortfield-z"]!=e.SortExpression)
			{
				Attributes.Add("sortfield-z",e.SortExpression);
				Attributes.Remove("sortdirection-z");
			}
			if(Attributes["sortdirection-z"]==null)
			{
				Attributes.Add("sortdirection-z","ASC");
			}
			else
			{
				if(Attributes["sortdirection-z"]=="ASC")
				{
					Attributes.Add("sortdirection-z","DESC");
				}
				else
				{
					Attributes.Add("sortdirection-z","ASC");
				}
			}
			BindGrid();
		}

		/// <summary>
		/// Event handler for item creation, adds the buttons and sets up the edit item
		/// </summary>
		private void oDataGrid_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			switch(e.Item.ItemType)
			{
				case ListItemType.EditItem:
					ListBox lbEditZones = (ListBox)e.Item.FindControl("lbEditZones");
					TextBox txtEditMaxClicks = (TextBox)e.Item.FindControl("txtEditMaxClicks");
					RangeValidator RangevalidatorEditMaxClicks = (RangeValidator)e.Item.FindControl("RangevalidatorEditMaxClicks");
					Label lblEditMaxClicks = (Label)e.Item.FindControl("lblEditMaxClicks");
					lbEditZones.PreRender += new System.EventHandler(this.lblEditZones_PreRender);
					Panel panelRegular = (Panel)e.Item.FindControl("panelRegular");
					Panel panelHTML = (Panel)e.Item.FindControl("panelHTML");


					// The HTML layout hides the max-clicks input and its validator, so validation
					// does not block saving HTML banners.
					if(ViewState["ishtml"].ToString()=="yes")
					{
						panelRegular.Visible=false;
						panelHTML.Visible=true;
						txtEditMaxClicks.Visible=false;
						RangevalidatorEditMaxClicks.Visible=false;
						lblEditMaxClicks.Visible=false;
					}
					else
					{
						panelRegular.Visible=true;
						panelHTML.Visible=false;
						txtEditMaxClicks.Visible=true;
						RangevalidatorEditMaxClicks.Visible=true;
						lblEditMaxClicks.Visible=true;
					}
							
					
					break;
				case ListItemType.Header:
					// Only ADMINS can delete/add data
					if(m_oUser.m_fAdmin==true)
					{
						// An empty operation is handled like "List" so the add buttons still
						// appear.
						if(ViewState["Operation"].ToString()=="")
						{
							if(m_fAllowNew)
							{
								// Make the add...button
								Button objBtn = new Button();
								objBtn.CssClass="Button";
								objBtn.Text = "New banner";
								objBtn.Click += new System.EventHandler(btnAdd_Click);
								objBtn.Visible = true;
								e.Item.Cells[0].Controls.Add(objBtn);
								objBtn = new Button();
								objBtn.CssClass="Button";
								objBtn.Text = "New HTML banner";
								objBtn.Click += new System.EventHandler(btnAdd_Click);
								objBtn.Visible = true;
								e.Item.Cells[0].Controls.Add(objBtn);
							}
						}
						else
						{
							if(ViewState["Operation"].ToString()=="List")
							{
								if(m_fAllowNew)
								{
									// Make the add...button
									Button objBtn = new Button();
									objBtn.CssClass="Button";
									objBtn.Text = "New banner";
									objBtn.Click += new System.EventHandler(btnAdd_Click);
									objBtn.Visible = true;
									e.Item.Cells[0].Controls.Add(objBtn);
									objBtn = new Button();
									objBtn.CssClass="Button";
									objBtn.Text = "New HTML banner";
									objBtn.Click += new System.EventHandler(btnAdd_Click);
									objBtn.Visible = true;
									e.Item.Cells[0].Controls.Add(objBtn);
								}
							}
							else
							{
								// Just add to cell 0
								Button objBtn = new Button();
								objBtn.CssClass="Button";
								objBtn.Text = "Update";
								objBtn.Click += new System.EventHandler(btnUpdate_Click);
								objBtn.Visible = true;
								e.Item.Cells[0].Controls.Add(objBtn);
								// buld cancelbutton, and add it to header
								Button objBtn2 = new Button();
								objBtn2.CssClass="Button";
								objBtn2.Text = "Cancel";
								objBtn2.Click += new System.EventHandler(btnCancel_Click);
								// Cancel skips validation so an edit can be left while inputs are
								// invalid.
								objBtn2.CausesValidation=false;
								objBtn2.Visible = true;
								e.Item.Cells[0].Controls.Add(objBtn2);
							}
						}
						// show footer
						oDataGrid.ShowFooter=true;
					}
					break;
				case ListItemType.Item:
				case ListItemType.AlternatingItem:
					if(ViewState["Operation"].ToString()=="List")
					{
						// Only ADMINS can delete/add data
						if(m_oUser.m_fAdmin==true)
						{
							// Build editbutton, and add it to row
							Button objBtnEdit = new Button();
							objBtnEdit.CssClass="Button";
							objBtnEdit.Text = "Edit";
							objBtnEdit.Visible = true;
							objBtnEdit.Click += new System.EventHandler(btnEdit_Click);
							// The last two columns are reserved for the Edit and Delete buttons,
							// so the grid's column layout must keep them last.
							e.Item.Cells[oDataGrid.Columns.Count - 2].Controls.Add(objBtnEdit);

							// Build deletebutton, and add it to row
							if(m_fAllowDelete)
							{
								Button objBtnDel = new Button();
								objBtnDel.CssClass="Button";
								objBtnDel.Text = "Delete";
								objBtnDel.Visible = true;
								objBtnDel.Click += new System.EventHandler(btnDelete_Click);
								objBtnDel.Attributes.Add("onclick","return confirm('Are you sure you want to delete this banner? It will delete all banner stats as well for the banner');");
								e.Item.Cells[oDataGrid.Columns.Count - 1].Controls.Add(objBtnDel);
							}
						}
					}
					break;
			}
		}

		private void Button1_Click(object sender, System.EventArgs e)
		{
			BindGrid();
		}

		private void oDataGrid_SortCommand_1(object source, System.Web.UI.WebControls.DataGridSortCommandEventArgs e)
		{
			// A click on another column sorts by that column, ascending. Clicking the same column
			// again toggles the direction.
			if(Attributes["sortfield-z"]!=e.SortExpression)
			{
				Attributes.Add("sortfield-z",e.SortExpression);
				Attributes.Remove("sortdirection-z");
			}
			if(Attributes["sortdirection-z"]==null)
			{
				Attributes.Add("sortdirection-z","ASC");
			}
			else
			{
				// Attributes.Add replaces the existing value, so each click flips ASC and DESC.
				if(Attributes["sortdirection-z"]=="ASC")
				{
					Attributes.Add("sortdirection-z","DESC");
				}
				else
				{
					Attributes.Add("sortdirection-z","ASC");
				}
			}
			BindGrid();
		}
	}
}
