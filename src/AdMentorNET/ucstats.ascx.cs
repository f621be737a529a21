/*
 * Shows banner show and click statistics for a date range, filtered by zone, advertiser and ad
 * position. On first load it stores a seven-day range in ViewState as "yyyy-MM-dd" strings, fills
 * the three filter lists with every entry selected, and binds the totals grid. Each of the three
 * buttons sets lblReportName's text, stores the dropdown dates and rebinds; that text decides
 * which of the three grids BindGrid fills. BindGrid builds a SQL filter and sort from the selected
 * list values, the user's admin flag and the sort attributes. ClickRatio adds each counted row to
 * running totals, which oDataGrid's footer prints.
 */
namespace AdMentorNET 
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using System.Collections;

	public abstract class ucstats : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderBefore;
		protected System.Web.UI.WebControls.DataGrid oDataGrid;
		protected System.Web.UI.WebControls.Panel Panel1;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.ListBox lbFilterZones;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.ListBox lblAdvertisers;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.ListBox lblAdPositions;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.PlaceHolder PlaceHolderAfter;
		/// <summary>
		/// BindGrid reads m_fAdmin and m_fldAuto from this user. It must therefore be assigned
		/// before this control's Load event runs on the first request.
		/// </summary>
		public AdMentorUser m_oUser;
		private System.Data.DataTable m_dtAdvertisers;
		private string[] m_oStringListYears;
		private string[] m_oStringListMonths;
		private string[] m_oStringListDays;
		private System.Data.DataTable m_dtAdpositions ;
		private System.Data.DataTable m_dtZones;
		protected System.Web.UI.WebControls.DropDownList ddlYearStart;
		protected System.Web.UI.WebControls.DropDownList ddlMonthStart;
		protected System.Web.UI.WebControls.DropDownList ddlDayStart;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.DropDownList ddlMonthEnd;
		protected System.Web.UI.WebControls.DropDownList ddlDayEnd;
		protected System.Web.UI.WebControls.DropDownList ddlYearEnd;
		/// <summary>
		/// Running sums of shows and clicks. ClickRatio adds to them row by row while a grid binds,
		/// and oDataGrid's footer prints them. Page_Load zeroes them on the first request.
		/// </summary>
		protected long m_lTotalClicks = 0;
		protected long m_lTotalShows = 0;
		/// <summary>
		/// Lazily built lists behind GetYears, GetDays and GetMonths. The first call to each getter
		/// fills one, and later calls on the same instance reuse it.
		/// </summary>
		private System.Collections.ArrayList m_YearArray = null;
		private System.Collections.ArrayList m_DayArray = null;
		private System.Collections.ArrayList m_MonthArray = null;
		protected System.Web.UI.WebControls.Button Button2;
		protected System.Web.UI.WebControls.Button Button3;
		protected System.Web.UI.WebControls.Label lblReportName;
		protected System.Web.UI.WebControls.DataGrid oDataGrid2;
		protected System.Web.UI.WebControls.DataGrid oDataGrid3;

		/// <summary>
		/// Gives the 0-based position of a full English month name in GetMonths. For example,
		/// "March" gives 2. An unknown name also gives 0, so it is read as January.
		/// </summary>
		private int GetMonthIndex(string strName)
		{
			GetMonths();
			for (int i=0;i<12;i++)
			{
				string strMonth = (string)m_MonthArray[i];
				if (strMonth == strName)
				{				
					return i;
				}				
			}
			return 0;
		}


		/// <summary>
		/// Reads the day part (characters 8–9) of the stored start or end date and makes it
		/// 0-based. A day of "09" gives 8, which is the index of "9" in GetDays. Any argument other
		/// than "start" reads the end date.
		/// </summary>
		public int GetDay(string strStartOrEnd)
		{
			string strTemp = "";
			if (strStartOrEnd == "start")
			{
				strTemp = ViewState["startdate"].ToString();
			}
			else
			{
				strTemp = ViewState["enddate"].ToString();
			}
			strTemp = strTemp.Substring(8,2);
			return System.Convert.ToInt16(strTemp) - 1;			
		}

		/// <summary>
		/// Reads the month part (characters 5–6) of the stored date and makes it 0-based. A month
		/// of "03" gives 2, which is "March" in GetMonths.
		/// </summary>
		public int GetMonth(string strStartOrEnd)
		{
			string strTemp = "";
			if (strStartOrEnd == "start")
			{
				strTemp = ViewState["startdate"].ToString();
			}
			else
			{
				strTemp = ViewState["enddate"].ToString();
			}
			strTemp = strTemp.Substring(5,2);
			return System.Convert.ToInt16(strTemp) - 1;			
		}

		/// <summary>
		/// The first year offered by GetYears, nine years back, so the list ends with this year.
		/// GetYear's index is counted from here.
		/// </summary>
		private int m_lStartYear = DateTime.Now.Year - 9;

		/// <summary>
		/// Index into GetYears: the year less m_lStartYear. Earlier years give a negative index.
		/// </summary>
		public int GetYear(string strStartOrEnd)
		{
			string strTemp = "";
			if (strStartOrEnd == "start")
			{
				strTemp = ViewState["startdate"].ToString();
			}
			else
			{
				strTemp = ViewState["enddate"].ToString();
			}
			strTemp = strTemp.Substring(0,4);
			return System.Convert.ToInt16(strTemp) - m_lStartYear;
		}

		/// <summary>
		/// The strings "1" to "31" in order, so index i holds day i+1. This matches the index that
		/// GetDay returns.
		/// </summary>
		public System.Collections.ICollection GetDays()
		{
			if (m_DayArray == null)
			{
				m_DayArray = new ArrayList();
				for (int x=1;x<32;x++)
				{					
					m_DayArray.Add(x.ToString());
				}
			}
			return m_DayArray;
		}

		/// <summary>
		/// Ten years starting at m_lStartYear, up to this year. Built once and reused.
		/// </summary>
		public System.Collections.ICollection GetYears()
		{
			if (m_YearArray == null)
			{
				m_YearArray = new ArrayList();
				for (int x=m_lStartYear;x<m_lStartYear+10;x++)
				{					
					m_YearArray.Add(x.ToString());
				}
			}
			return m_YearArray;			
		}

		/// <summary>
		/// January sits at index 0. This keeps GetMonth's index, GetMonthIndex's result and the
		/// month numbers built in BindGrid and RunReport in agreement.
		/// </summary>
		public System.Collections.ICollection GetMonths()
		{
			if (m_MonthArray == null)
			{
				m_MonthArray = new ArrayList();
				m_MonthArray.Add("January");
				m_MonthArray.Add("February");
				m_MonthArray.Add("March");
				m_MonthArray.Add("April");
				m_MonthArray.Add("May");
				m_MonthArray.Add("June");
				m_MonthArray.Add("July");
				m_MonthArray.Add("August");
				m_MonthArray.Add("September");
				m_MonthArray.Add("October");
				m_MonthArray.Add("November");
				m_MonthArray.Add("December");
			}
			return m_MonthArray;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Only the first request sets the default range. On postbacks the range stays in
			// ViewState until RunReport changes it.
			if (!IsPostBack)
			{
				lblReportName.Text = "Totals";
				m_lTotalClicks = 0;
				m_lTotalShows = 0;
				DateTime now = DateTime.Now;
				// The start date is seven days back and the end date is today. The second
				// AddDays(7) returns to the current time before the end date is formatted.
				now = now.AddDays(-7);
				string strStart = now.ToString("yyyy-MM-dd");
				now = now.AddDays(7);
				string strEnd = now.ToString("yyyy-MM-dd");
				ViewState["startdate"] = strStart;
				ViewState["enddate"] = strEnd;
				BindGrid();
			}
			// These calls run on every request, after any default range has been stored. They
			// evaluate whatever data-binding expressions the dropdowns declare.
			ddlYearEnd.DataBind();
			ddlYearStart.DataBind();
			ddlMonthEnd.DataBind();
			ddlMonthStart.DataBind();
			ddlDayEnd.DataBind();
			ddlDayStart.DataBind();		
		}

		/// <summary>
		/// Each of these three getters queries the database once per control instance and returns
		/// the cached table after that.
		/// </summary>
		public System.Data.DataTable GetZones()
		{
			if (m_dtZones != null)
			{
				return m_dtZones;
			}
			m_dtZones = AdMentorDatabase.GetZones(null);
			return m_dtZones;
		}

		public System.Data.DataTable GetAdpos()
		{
			if (m_dtAdpositions != null)
			{
				return m_dtAdpositions;
			}
			m_dtAdpositions = AdMentorDatabase.GetAdPositions(null);
			return m_dtAdpositions;
		}

		public System.Data.DataTable GetAdvertisers()
		{
			if (m_dtAdvertisers != null)
			{
				return m_dtAdvertisers;
			}
			m_dtAdvertisers = AdMentorDatabase.GetAdvertisers(null,-1);
			return m_dtAdvertisers;
		}

		/// <summary>
		/// Returns the row position of the ad position whose adposid text equals strId. It returns
		/// 0 when there is no match or the table is empty, so a missing id falls back to the first
		/// row.
		/// </summary>
		public int GetSelectedAdpos(string strId)
		{
			if (m_dtAdpositions == null)
			{
				GetAdpos();
			}
			int i =0;
			foreach (System.Data.DataRow oDr in m_dtAdpositions.Rows )
			{
				if (oDr["adposid"].ToString() == strId )
				{
					return i;
				}
				i++;						
			}	
			return 0;
		}

		/// <summary>
		/// Same lookup as GetSelectedAdpos, but it matches the advertiser table's fldauto column.
		/// </summary>
		public int GetSelectedAdvertiser(string strId)
		{
			if (m_dtAdvertisers == null)
			{
				GetAdvertisers();
			}
			int i =0;
			foreach (System.Data.DataRow oDr in m_dtAdvertisers.Rows )
			{
				if (oDr["fldauto"].ToString() == strId )
				{
					return i;
				}
				i++;						
			}	
			return 0;
		}

		/// <summary>
		/// Returns the index of the date's year in Cal_GetYears, reading an empty string as today.
		/// A year outside that list gives 0.
		/// </summary>
		public int Cal_GetYear (string strDat)
		{
			Cal_GetYears();
			if (strDat == "")
			{
				strDat = DateTime.Now.ToString("yyyy-MM-dd");		
			}
			string strYear = strDat.Substring(0,4);			
			int i;
			for (i=0;i<=m_oStringListYears.GetUpperBound(0);i++)
			{
				if (strYear == m_oStringListYears.GetValue(i).ToString())
				{
					return i;
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns the day part of a "yyyy-MM-dd" string minus one, reading an empty string as
		/// today.
		/// </summary>
		public int Cal_GetDay (string strDat)
		{			
			Cal_GetMonths();		
			if (strDat == "")
			{
				strDat = DateTime.Now.ToString("yyyy-MM-dd");		
			}
			int nDay = System.Convert.ToInt32(strDat.Substring(8,2));			
			return nDay-1;								
		}

		public int Cal_GetMonth (string strDat)
		{			
			Cal_GetMonths();		
			if (strDat == "")
			{
				strDat = DateTime.Now.ToString("yyyy-MM-dd");		
			}
			int nMonth = System.Convert.ToInt32(strDat.Substring(5,2));			
			return nMonth-1;								
		}

		/// <summary>
		/// Holds the same month names in the same order as GetMonths. MakeDate matches selected
		/// values against this array.
		/// </summary>
		public System.Collections.ICollection Cal_GetMonths()
		{
			if (m_oStringListMonths != null)
			{
				return m_oStringListMonths;
			}
			m_oStringListMonths = new string[12];			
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

		public System.Collections.ICollection Cal_GetDays()
		{
			if (m_oStringListDays != null)
			{
				return m_oStringListDays;
			}
			m_oStringListDays = new string[31];			
			for (int i=1;i<=31;i++)
			{
				m_oStringListDays.SetValue (i.ToString() , i-1);
			}			
			return m_oStringListDays;
		}

		/// <summary>
		/// A fixed list of ten year strings. Cal_GetYear returns positions in this array.
		/// </summary>
		public System.Collections.ICollection Cal_GetYears()
		{
			if (m_oStringListYears != null)
			{
				return m_oStringListYears;
			}
			m_oStringListYears = new string[10];			
			m_oStringListYears.SetValue("1999",0);
			m_oStringListYears.SetValue("2000",1);
			m_oStringListYears.SetValue("2001",2);
			m_oStringListYears.SetValue("2002",3);
			m_oStringListYears.SetValue("2003",4);
			m_oStringListYears.SetValue("2004",5);
			m_oStringListYears.SetValue("2005",6);
			m_oStringListYears.SetValue("2006",7);
			m_oStringListYears.SetValue("2007",8);
			m_oStringListYears.SetValue("2008",9);			
			return m_oStringListYears;
		}

		private System.Collections.ICollection GetActiveStatus()
		{
			string[] temp = new string[2];
			temp.SetValue("Active",0);
			temp.SetValue("Non-active",1);
			return temp;
		}
		/// <summary>
		/// Opens one connection for the list and statistics queries and closes it at the end. It
		/// then rebuilds the filter, sort and date range from the current control state, so each
		/// click and sort reruns the full query.
		/// </summary>
		private void BindGrid()
		{
			System.Data.IDbConnection db = AdMentorDatabase.GetConnection();
			// The filter lists are filled only on the first request. On postbacks their items and
			// selections come back from the posted form.
			if (!IsPostBack)
			{
				lbFilterZones.DataSource = AdMentorDatabase.GetZones(db);
				lbFilterZones.DataValueField =  "zoneid";
				lbFilterZones.DataTextField =  "zonename";
				lbFilterZones.DataBind();
				// Every item starts selected, so the first report covers all zones.
				for (int i=0;i<lbFilterZones.Items.Count;i++)
				{
					lbFilterZones.Items[i].Selected = true;
				}

				lblAdPositions.DataSource = AdMentorDatabase.GetAdPositions(db);
				lblAdPositions.DataValueField =  "adposid";
				lblAdPositions.DataTextField =  "name";
				lblAdPositions.DataBind();
				for (int i=0;i<lblAdPositions.Items.Count;i++)
				{
					lblAdPositions.Items[i].Selected = true;
				}
			}
			
			// If user isn't an administrator, then only retrieve the users banners
			int nAdvertiserIdMatch;
			// -1 asks GetAdvertisers for all advertisers. Any other value limits the list to that
			// advertiser's own id.
			if (m_oUser.m_fAdmin) 
			{
				nAdvertiserIdMatch = -1;
			}
			else
			{
				nAdvertiserIdMatch = m_oUser.m_fldAuto;
			}
			if (!IsPostBack)
			{
				lblAdvertisers.DataSource = AdMentorDatabase.GetAdvertisers(db,nAdvertiserIdMatch);
				lblAdvertisers.DataValueField =  "fldAuto";
				lblAdvertisers.DataTextField =  "fullname";
				lblAdvertisers.DataBind();
				for (int i=0;i<lblAdvertisers.Items.Count;i++)
				{
					lblAdvertisers.Items[i].Selected = true;
				}
			}

			// Determine sorting

			String sSortDirection;
			// The sort comes from attributes that oDataGrid_SortCommand sets. Without them the
			// grid sorts ascending by banner id.
			if (Attributes["sortdirection-z"] == null)
			{
				sSortDirection = "ASC";
			}
			else
			{
				sSortDirection = Attributes["sortdirection-z"].ToString();
			}
			String sSortField;
			if (Attributes["sortfield-z"] == null)
			{
				sSortField = "a_banner.bannerid";
			}
			else
			{
				sSortField = Attributes["sortfield-z"].ToString();
			}
			// An empty sort expression becomes "1", which sorts by the first column.
			if (sSortField == "") sSortField = "1";
		
			// Define filter
			string strFilter;
			// For a non-admin user, the filter starts by limiting banners to their own advertiser
			// id. For an admin, it starts empty.
			if (m_oUser.m_fAdmin) 
			{
				strFilter = "";
			}
			else
			{
				strFilter = " a_banner.advid=" + m_oUser.m_fldAuto.ToString();
			}

			string strZones = "";
			int t;
			// Selected values that parse as integers are joined with commas. For example, selected
			// zones 3 and 7 become " a_zone.zoneid in(3,7)". A value that does not parse is
			// skipped, and a list with nothing selected adds no clause, so that dimension is not
			// filtered.
			for (t=0;t<lbFilterZones.Items.Count;t++)
			{
				int nZoneId;
				if (lbFilterZones.Items[t].Selected && Int32.TryParse(lbFilterZones.Items[t].Value, out nZoneId))
				{
					if (strZones != "")
					{
						strZones += ",";
					}
					strZones += nZoneId.ToString();
				}
			}
			// Clauses are joined with " AND " only when something is already in the filter. A
			// non-admin with id 5 and zones 3 and 7 gets " a_banner.advid=5 AND  a_zone.zoneid
			// in(3,7)".
			if (strZones != "")
			{
				if (strFilter != "")
				{
					strFilter += " AND ";
				}
				strFilter += " a_zone.zoneid in("+strZones+")";
			}
			
			string strAdvertisers = "";
			int y;
			// Same pattern as the zone list, applied to the advertiser ids.
			for (y=0;y<lblAdvertisers.Items.Count;y++)
			{
				int nAdvertiserId;
				if (lblAdvertisers.Items[y].Selected && Int32.TryParse(lblAdvertisers.Items[y].Value, out nAdvertiserId))
				{
					if (strAdvertisers != "")
					{
						strAdvertisers += ",";
					}
					strAdvertisers += nAdvertiserId.ToString();
				}
			}
			if (strAdvertisers != "")
			{
				if (strFilter != "")
				{
					strFilter += " AND ";
				}
				strFilter += " a_banner.advid in("+strAdvertisers+")";
			}

			string strAdpositions = "";
			int x;
			// Same pattern again, applied to the ad position ids.
			for (x=0;x<lblAdPositions.Items.Count;x++)
			{
				int nAdposId;
				if (lblAdPositions.Items[x].Selected && Int32.TryParse(lblAdPositions.Items[x].Value, out nAdposId))
				{
					if (strAdpositions != "")
					{
						strAdpositions += ",";
					}
					strAdpositions += nAdposId.ToString();
				}
			}
			if (strAdpositions != "")
			{
				if (strFilter != "")
				{
					strFilter += " AND ";
				}
				strFilter += " a_banner.adpos_id in("+strAdpositions+")";
			}
			
			System.Data.DataTable dt;
			string sStartDate = "";
			string sEndDate = "";
			// With no selected year, the range is the last seven days up to now. Otherwise the
			// range is read from the dropdowns rather than from ViewState.
			if (ddlYearStart.SelectedItem == null)
			{			
				DateTime now = DateTime.Now;
				now = now.AddDays(-7);
				sStartDate = now.ToString("yyyy-MM-dd");
				now = DateTime.Now;
				sEndDate = now.ToString("yyyy-MM-dd");
			}	
			else 
			{
				int nMonthIndex = -1;
				// Builds a zero-padded "yyyy-MM-dd" string. Year "2010", month "March" and day "5"
				// give "2010-03-05", because GetMonthIndex's 2 becomes 3 and both one-digit parts
				// get a leading "0".
				sStartDate = ddlYearStart.SelectedItem.Value+"-";
				nMonthIndex = GetMonthIndex(ddlMonthStart.SelectedItem.Value);
				nMonthIndex++;
				if (nMonthIndex < 10)
				{
					sStartDate += "0";
				}
				sStartDate += nMonthIndex.ToString()+"-";
				if (ddlDayStart.SelectedItem.Value.Length == 1)
				{	
					sStartDate += "0";
				}
				sStartDate += ddlDayStart.SelectedItem.Value;
				sEndDate = ddlYearEnd.SelectedItem.Value+"-";
				nMonthIndex =  GetMonthIndex(ddlMonthEnd.SelectedItem.Value);				
				nMonthIndex++;
				if (nMonthIndex < 10)
				{					
					sEndDate += "0";
				}
				sEndDate += nMonthIndex.ToString()+"-";
				if (ddlDayEnd.SelectedItem.Value.Length == 1)
				{	
					sEndDate += "0";
				}
				sEndDate += ddlDayEnd.SelectedItem.Value;
			}

			// The label text selects exactly one grid to show and one query to run. Text that
			// matches none of the three leaves the grids as they were and runs no query.
			if 	(lblReportName.Text == "Totals")
			{
				oDataGrid.Visible = true;
				oDataGrid2.Visible = false;
				oDataGrid3.Visible = false;		
				dt = AdMentorDatabase.GetBannersAndStats(db, sSortField,sSortDirection,strFilter,sStartDate,sEndDate);
				oDataGrid.DataSource = dt;
				oDataGrid.DataBind();
			}
			if 	(lblReportName.Text == "Per day/banner")
			{
				oDataGrid.Visible = false;
				oDataGrid2.Visible = true;
				oDataGrid3.Visible = false;
				dt = AdMentorDatabase.GetBannersAndStats2(db, sSortField,sSortDirection,strFilter,sStartDate,sEndDate);
				oDataGrid2.DataSource = dt;
				oDataGrid2.DataBind();	
			}
			if 	(lblReportName.Text == "Per day")
			{
				oDataGrid.Visible = false;
				oDataGrid2.Visible = false;
				oDataGrid3.Visible = true;
				dt = AdMentorDatabase.GetBannersAndStats3(db, sSortField,sSortDirection,strFilter,sStartDate,sEndDate);
				oDataGrid3.DataSource = dt;
				oDataGrid3.DataBind();
			}			
			db.Close();
			db.Dispose();
		}

		/// <summary>
		/// Does nothing while adding. In other modes it selects, in the zone list box that raised
		/// the event, each item whose value matches a zone attached to the banner being edited.
		/// </summary>
		private void lblEditZones_PreRender(object sender, System.EventArgs e)
		{
			if (ViewState["Operation"].ToString() == "Add") 
				return;
			
			ListBox lbZones = (ListBox) sender;
			// The banner id is the data key of the row currently in edit mode in oDataGrid.
			System.Data.DataTable dtTable =  AdMentorDatabase.GetZonesForBanner(null, System.Convert.ToInt32(oDataGrid.DataKeys[oDataGrid.EditItemIndex]));
			
			lbZones.ClearSelection();
			foreach (System.Data.DataRow dr in dtTable.Rows)
			{
				// Find item in listbox that matches.
				int i;
				for (i=0;i<lbZones.Items.Count;i++)
				{
					if (lbZones.Items[i].Value == dr["zoneid"].ToString() )
					{
						lbZones.Items[i].Selected = true;
					}
				}
			}
			
		}


		

		/// <summary>
		/// "List" mode shows every column, clears edit mode, titles the first column "Name" and
		/// shows Panel1. Any other operation puts row 0 in edit mode, shows only the first column
		/// titled with the operation name plus " banner" (for example "Add banner"), and hides
		/// Panel1.
		/// </summary>
		protected void FixColumns()
		{
			if (ViewState["Operation"].ToString() == "List") 
			{
				for (int i=0; i<oDataGrid.Columns.Count;i++) 
				{
					oDataGrid.Columns[i].Visible = true;
				}
				oDataGrid.EditItemIndex = -1;
				oDataGrid.Columns[0].HeaderText = "Name";
			} 
			else 
			{
				// The loop starts at 1, so the first column stays visible for the edit row.
				for (int i=1; i<oDataGrid.Columns.Count;i++) 
				{
					oDataGrid.Columns[i].Visible = false;
				}
				oDataGrid.EditItemIndex = 0;
				oDataGrid.Columns[0].HeaderText = ViewState["Operation"].ToString() + " banner";
			}
			

			if (ViewState["Operation"].ToString() == "List") 
			{
				Panel1.Visible = true;
			}	
			else 
			{
				Panel1.Visible = false;
			}
		}

		/// <summary>
		/// Builds a "yyyy-MM-dd" string from three dropdowns found by id inside a grid item. The
		/// day and year come from the item text, and the month name is turned into its 1-based
		/// number.
		/// </summary>
		private string MakeDate(DataGridItem e,string sDay, string sMonth, string sYear)
		{
			if (m_oStringListMonths == null)
			{
				Cal_GetMonths();
			}
			string strDay = ((DropDownList) e.FindControl(sDay)).SelectedItem.Text;
			string strSelMonth = ((DropDownList) e.FindControl(sMonth)).SelectedItem.Value;
			int i;
			// A month value that matches no name is kept as it is. It is padded only if it is a
			// single character.
			for (i=0;i<12;i++)
			{				
				if (strSelMonth == m_oStringListMonths.GetValue(i).ToString())
				{
					strSelMonth = (i+1).ToString();
				}
			}
					
			string strYear = ((DropDownList) e.FindControl(sYear)).SelectedItem.Text;

			if (strSelMonth.Length == 1)
			{
				strSelMonth = "0"+strSelMonth;
			}
			if (strDay.Length == 1)
			{
				strDay = "0"+strDay;
			}
			return( strYear + "-"+strSelMonth+"-"+strDay );
		}

		/// <summary>
		/// InitializeComponent runs before base.OnInit so that the Load handler and the button,
		/// sort and item-created handlers are attached before those events fire.
		/// </summary>
		protected override void OnInit(System.EventArgs e)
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
			this.Button1.Click += new System.EventHandler(this.Button1_Click);
			this.Button2.Click += new System.EventHandler(this.Button2_Click);
			this.Button3.Click += new System.EventHandler(this.Button3_Click);
			this.oDataGrid.ItemCreated += new DataGridItemEventHandler(this.oDataGrid_ItemCreated);
			this.oDataGrid.SortCommand += new DataGridSortCommandEventHandler(this.oDataGrid_SortCommand);
			this.Load += new System.EventHandler(this.Page_Load);

		}

		/// <summary>
		/// A click on another column sorts by that column, ascending. Clicking the same column again
		/// flips the direction between ASC and DESC.
		/// </summary>
		private void oDataGrid_SortCommand(object source, DataGridSortCommandEventArgs e)
		{
			if (Attributes["sortfield-z"] != e.SortExpression)
			{
				Attributes.Add("sortfield-z",e.SortExpression);
				Attributes.Remove("sortdirection-z");
			}
			if (Attributes["sortdirection-z"] == null)
			{
				Attributes.Add("sortdirection-z","ASC");
			}
			else
			{
				if (Attributes["sortdirection-z"] == "ASC")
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
		/// When the row is an HTML banner without click tracking, this returns a notice and leaves
		/// the totals unchanged. Otherwise it adds the row's shows and clicks to the totals and
		/// returns the ratio from AdMentorGlobals. Flags are compared after ToUpper, so "true" and
		/// "1" both count.
		/// </summary>
		public string ClickRatio(string sShow, string strClicks, string strIsHtml, string strCanTrackClicks)
		{
			strIsHtml = strIsHtml.ToUpper();
			strCanTrackClicks = strCanTrackClicks.ToUpper();			
			if (strIsHtml == "1" || strIsHtml == "TRUE")
			{
				if (strCanTrackClicks == "0" || strCanTrackClicks == "FALSE")
				{
					return "N/A - no click tracking";
				}
			}
			// Convert.ToInt64 throws on text that is not numeric, so both count columns must hold
			// numbers.
			m_lTotalShows += System.Convert.ToInt64(sShow);
			m_lTotalClicks += System.Convert.ToInt64(strClicks);

			return AdMentorGlobals.ClickRatio(sShow,strClicks,strIsHtml, strCanTrackClicks);
		}

		/// <summary>
		/// Only oDataGrid's ItemCreated and SortCommand events are wired, so only its footer gets
		/// totals and only it can change the sort.
		/// </summary>
		private void oDataGrid_ItemCreated(object sender, DataGridItemEventArgs e)
		{
			switch (e.Item.ItemType)
			{
				case ListItemType.Item:
				case ListItemType.AlternatingItem:
				{
					// don't do anything yet.
				}
				break;
				// Relies on the footer being created after the data rows have been bound, so that
				// ClickRatio has already added every row. Cells 0, 2, 3 and 4 get the label,
				// shows, clicks and overall ratio, and the ratio passes not-HTML and tracked
				// flags.
				case ListItemType.Footer:
				{
					((TableRow) e.Item).Cells[0].Controls.Add( new LiteralControl("<b>TOTAL</b>") );
					((TableRow) e.Item).Cells[2].Controls.Add( new LiteralControl("<b>" + m_lTotalShows.ToString() + "</b>") );
					((TableRow) e.Item).Cells[3].Controls.Add( new LiteralControl("<b>" + m_lTotalClicks.ToString() + "</b>") );
					((TableRow) e.Item).Cells[4].Controls.Add( new LiteralControl("<b>" + AdMentorGlobals.ClickRatio( m_lTotalShows.ToString() , m_lTotalClicks.ToString() ,"FALSE", "TRUE") + "</b>") );
					
				}
				break;
			}

		}

		/// <summary>
		/// The label text set here is what BindGrid later uses to pick the report.
		/// </summary>
		private void Button1_Click(object sender, System.EventArgs e)
		{
			lblReportName.Text = "Totals";
			RunReport();
		}

		/// <summary>
		/// Builds both dates from the dropdowns. The end date is always stored. The start date is
		/// stored only when it does not sort after the end date, because the string comparison
		/// works on zero-padded "yyyy-MM-dd".
		/// </summary>
		private void RunReport()
		{
			string strStartDate;
			string strEndDate;
			strEndDate = ddlYearEnd.SelectedItem.Value+"-";
			// Month names become 1-based numbers. For example, "October" becomes 10, which needs
			// no padding, while "May" becomes 5 and is padded to "05".
			int nMonthIndex = GetMonthIndex(ddlMonthEnd.SelectedItem.Value) + 1;								
			if (nMonthIndex < 10)
			{					
				strEndDate += "0";
			}
			strEndDate += nMonthIndex.ToString()+"-";
			if (ddlDayEnd.SelectedItem.Value.Length == 1)
			{	
				strEndDate += "0";
			}
			strEndDate += ddlDayEnd.SelectedItem.Value;
			strStartDate = ddlYearStart.SelectedItem.Value + "-";
			nMonthIndex = GetMonthIndex(ddlMonthStart.SelectedItem.Value) + 1;
			if (nMonthIndex < 10)
			{
				strStartDate += "0";
			}
			strStartDate += nMonthIndex.ToString()+"-";
			if (ddlDayStart.SelectedItem.Value.Length == 1)
			{	
				strStartDate += "0";
			}
			strStartDate += ddlDayStart.SelectedItem.Value;
			if (strEndDate.CompareTo(strStartDate) >= 0)
			{
				ViewState["startdate"] = strStartDate;
			}
			// The end date is stored even when the start date is rejected, so a reversed range
			// keeps the earlier start date.
			ViewState["enddate"] = strEndDate;
			BindGrid();
		}

		/// <summary>
		/// Selects the per-day-per-banner report, then stores the dates and rebinds.
		/// </summary>
		private void Button2_Click(object sender, System.EventArgs e)
		{
			lblReportName.Text = "Per day/banner";
			RunReport();
		}

		/// <summary>
		/// Selects the per-day report, then stores the dates and rebinds.
		/// </summary>
		private void Button3_Click(object sender, System.EventArgs e)
		{
			lblReportName.Text = "Per day";
			RunReport();
		}
	}
}
