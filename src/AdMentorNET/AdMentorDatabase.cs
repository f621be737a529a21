/*
 * Wraps the AdMentor ad-server database: it opens a configured connection and runs the queries
 * that read users, zones, ad positions, banners, click traces and banner statistics, returning
 * DataTables, strings or counts. The provider is chosen by the AdMentorConnType app setting. Each
 * query method accepts either an open connection or null. On null it opens one through
 * GetConnection and closes it in a finally block; a connection passed in is left open for the
 * caller. Methods such as GetBanners and GetBannerForEditing reuse one connection for a main query
 * and a follow-up query per row, and the logging methods only forward to AdMentorLogger.
 */
using System;
using Cynelio.Database;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Configuration;

namespace AdMentorNET
{
	/// <summary>
	/// Summary description for AdMentorDB.
	/// </summary>
	public class AdMentorDatabase
	{
		public AdMentorDatabase()
		{
		}

		/// <summary>
		/// Builds the connection from the AdMentorConnString and AdMentorConnType app settings and
		/// returns it already open, so the caller owns it and must close it.
		/// </summary>
		public static IDbConnection GetConnection()
		{
			string strConnString = AdMentorDatabase.GetConnectionString();
			string strDbType = AdMentorDatabase.GetConnectionType();

			string strAdMentorDbType="";
			// Maps the configured database name to the provider type string CreateConnection
			// expects: MYSQL goes through ODBC and ACCESS through OLEDB. The setting must be one
			// of these three, because any other value leaves the string empty and CreateConnection
			// returns null for it.
			if (strDbType == "MYSQL") {strAdMentorDbType="ODBC";}
			if (strDbType == "SQLSERVER") {strAdMentorDbType="SQLSERVER";}
			if (strDbType == "ACCESS") {strAdMentorDbType="OLEDB";}

			IDbConnection oConn = MentorDBCreateClass.CreateConnection(strConnString, strAdMentorDbType);
			oConn.Open();
			return oConn;
		}

		public static string GetConnectionString()
		{
			string strConnString = ConfigurationSettings.AppSettings["AdMentorConnString"];
			return strConnString;
		}

		
		public static string GetConnectionType()
		{
			// Upper-cased so the comparisons in GetConnection ignore case, e.g. "Access" becomes
			// "ACCESS".
			string strType = ConfigurationSettings.AppSettings["AdMentorConnType"].ToUpper();
			return strType;
		}


		/// <summary>
		/// Convert a field of type int, short or whatever convertible type to bool
		/// </summary>
		public static bool DBFieldToBool(object oVal)
		{
			bool fRetval = false;
			try
			{
				// Handles values that are already bool or numeric. A string such as "1" makes
				// Convert.ToBoolean throw, and the empty catch swallows that so the numeric
				// attempt below runs.
				fRetval = Convert.ToBoolean(oVal);
				return fRetval;
			}
			catch (System.Exception e1)
			{
			}

			int nTempValReturned;
			try
			{
				// Second attempt reads the value as a 16-bit number: "1" gives 1 and so true, and
				// "0" gives false. Values that fit neither attempt, such as DBNull or "yes", end
				// at the final false.
				nTempValReturned = Convert.ToInt16(oVal);
				if (nTempValReturned == 0) {return false;}
				return true;
			}
			catch (System.Exception e1)
			{
			}
			return false;
		}

		/// <summary>
		/// Logs a click on a banner
		/// </summary>
		public static void LogClick1(IDbConnection iConn, int nBannerID) 
		{
			// The four logging methods pass their arguments unchanged to AdMentorLogger, so
			// callers need only this class.
			AdMentorLogger.LogClick1(iConn, nBannerID);
		}

		/// <summary>
		/// Logs a view on a banner.
		/// </summary>
		public static void LogView1(IDbConnection iConn, int nBannerID) 
		{
			AdMentorLogger.LogView1(iConn, nBannerID);
		}
	


		/// <summary>
		/// Logs a click on a banner storing IP and the source page.
		/// </summary>
		public static void LogClick2(IDbConnection iConn, int nBannerID, string strPage, string strIP) 
		{
			AdMentorLogger.LogClick2(iConn, nBannerID, strPage, strIP);
		}

		/// <summary>
		/// Logs for stats view in AdMentor
		/// </summary>
		public static void LogStats2(IDbConnection iConn, int nBannerID, string strClickOrShow) 
		{
			AdMentorLogger.LogStats2(iConn, nBannerID, strClickOrShow);
		}

		/// <summary>
		/// Retrieves a table, opening and closing a connection of its own when none is passed
		/// </summary>
		private static DataTable GetTable(IDbConnection iConn, string strSQL)
		{
			// A null iConn means this call owns the connection. It opens one here, and the finally
			// block closes it even when the query throws. A connection passed in is neither closed
			// nor disposed.
			IDbConnection tmpconn = iConn;
			if (iConn == null) { tmpconn = AdMentorDatabase.GetConnection();}			
			try
			{
				return MentorDBExecutor.GetTable(tmpconn, strSQL);
			}
			finally
			{
				if (iConn == null) { tmpconn.Close(); tmpconn.Dispose();}
			}
		}

		/// <summary>
		/// Retrieves a table whose SQL takes the start and end dates as its two parameters
		/// </summary>
		private static DataTable GetTableForDateRange(IDbConnection iConn, string strSQL, string strStartDate, string strEndDate)
		{
			IDbConnection tmpconn = iConn;
			if (iConn == null) { tmpconn = AdMentorDatabase.GetConnection();}
			// Null dates become empty strings, so the parameter values and sizes below are always
			// defined.
			string strStart = (strStartDate == null) ? "" : strStartDate;
			string strEnd = (strEndDate == null) ? "" : strEndDate;
			DataSet dsData = new DataSet("temp");
			IDbCommand cmd1 = tmpconn.CreateCommand();
			cmd1.CommandText = strSQL;
			// The SQL marks both dates with positional ? placeholders, so the parameters bind in
			// the order they are added, start date first, not by their @ names. The size is at
			// least 1: an empty date gets size 1, and a 10-character date gets size 10.
			cmd1.Parameters.Add(MentorDBCreateClass.CreateVarcharParameter(tmpconn, "@startdate", Math.Max(strStart.Length, 1), strStart));
			cmd1.Parameters.Add(MentorDBCreateClass.CreateVarcharParameter(tmpconn, "@enddate", Math.Max(strEnd.Length, 1), strEnd));
			// The adapter is created with empty SQL and then given the parameterized command as
			// its SelectCommand.
			DbDataAdapter da = MentorDBCreateClass.CreateDataAdapter("", tmpconn);
			((IDbDataAdapter)da).SelectCommand = cmd1;
			try
			{
				da.Fill(dsData, "temp");
			}
			finally
			{
				cmd1.Dispose();
				da.Dispose();
				// The command and adapter are disposed on every path; the connection is closed
				// only when this method opened it.
				if (iConn == null) { tmpconn.Close(); tmpconn.Dispose();}
			}
			// The filled table stays usable after the disposals because its rows are held in the
			// DataSet.
			return dsData.Tables["temp"];
		}

		/// <summary>
		/// Retrieves zones belonging to a banner
		/// </summary>
		public static DataTable GetZonesForBanner(IDbConnection iConn, int nFldAuto)
		{
			return GetTable(iConn, "select a_zone.zoneid as zoneid from a_zone, a_banzone where a_banzone.bannerid=" +  nFldAuto.ToString() + " and a_zone.zoneid=a_banzone.zoneid");
		}

		/// <summary>
		/// Returns the advertiser with a specific fldAuto
		/// </summary>
		public static DataTable GetUser(IDbConnection iConn, int nFldAuto)
		{
			return GetTable(iConn, "select * from a_users where fldAuto=" +  nFldAuto.ToString());
		}

		/// <summary>
		/// Retrieves one advertiser using a.name=""
		/// </summary>
		public static DataTable GetUser2(IDbConnection iConn, string strLoginName)
		{
			IDbConnection tmpconn = iConn;
			if (iConn == null) { tmpconn = AdMentorDatabase.GetConnection();}			
			DataTable temp;
			try
			{
				// The login name is bound to the ? placeholder as a VARCHAR parameter of size 50
				// rather than placed into the SQL text.
				temp= MentorDBExecutor.GetTable1VarCharParam(tmpconn,"select * from a_users where name=?", strLoginName, 50);
			}
			finally
			{
				if (iConn == null) { tmpconn.Close(); tmpconn.Dispose();}
			}
			return temp;
		}

		/// <summary>
		/// Retrieves all zones..
		/// </summary>
		public static DataTable GetZones(IDbConnection iConn)
		{
			return GetTable(iConn, "select * from a_zone");
		}
		
		/// <summary>
		/// Retrieves trace clicks.
		/// </summary>
		public static DataTable GetTraceClicks(IDbConnection iConn, int nBannerId)
		{
			string strSQL = "select fldAuto, page,dt,ip, name, a_traceclicks.bannerid as bannerid from a_traceclicks, a_banner where a_banner.bannerid=a_traceclicks.bannerid ";
			// -1 means all banners; any other value restricts the trace to that banner. Rows come
			// newest first.
			if (nBannerId != -1)
			{
				strSQL=strSQL + " and a_traceclicks.bannerid=" + nBannerId;
			}
			strSQL += " order by dt desc";
			return GetTable(iConn, strSQL);
		}

		
		/// <summary>
		/// Retrieves tracked clicks for a user/advertiser
		/// </summary>
		public static DataTable GetTraceClicksForUser(IDbConnection iConn, int nBannerId, int nUserId)
		{
			string strSQL = "select fldAuto, page,dt,ip, name, a_traceclicks.bannerid as bannerid from a_traceclicks, a_banner where a_banner.bannerid=a_traceclicks.bannerid and advid=" + nUserId ;
			// Same -1 rule as GetTraceClicks, applied on top of the advertiser filter.
			if (nBannerId != -1)
			{
				strSQL=strSQL + " and a_traceclicks.bannerid=" + nBannerId;
			}
			strSQL += " order by dt desc";
			return GetTable(iConn, strSQL);
		}

		
		/// <summary>
		/// Retrieves a set of ad positions
		/// </summary>
		public static DataTable GetAdPositions(IDbConnection iConn)
		{
			return GetTable(iConn, "select * from a_adposition");
		}

		
		/// <summary>
		/// Retrieves a set of banners that are not HTML banners..
		/// </summary>
		public static DataTable GetDefaultBanners(IDbConnection iConn)
		{
			return GetTable(iConn, "select * from a_banner where ishtml=0");
		}

		/// <summary>
		/// Retrieves one or all advertisers depending on parameters
		/// </summary>
		public static DataTable GetAdvertisers(IDbConnection iConn, int nFldAuto)
		{
			string strSQL = "select * from a_users ";
			// -1 returns every row of a_users; any other value returns only the rows with that
			// fldAuto.
			if (nFldAuto != -1)
			{
				strSQL=strSQL + " where fldAuto=" + nFldAuto;
			}
			return GetTable(iConn, strSQL);
		}

		
		/// <summary>
		/// Retrieves a string with the zone names for a banner
		/// </summary>
		public static string GetZoneNamesForBanner(IDbConnection iConn, int nBannerId)
		{
			string strSQL= "select a_zone.zonename as name from a_zone,a_banzone where a_banzone.bannerid=" + nBannerId + " and a_banzone.zoneid=a_zone.zoneid";
			DataTable dt =  GetTable(iConn, strSQL);					
			string strZoneNames = "";
			foreach(DataRow dr1 in dt.Rows)
			{
				// Separates names with an HTML line break, so zones "Top" and "Side" give
				// "Top<br>Side".
				if (strZoneNames != "")
				{
					strZoneNames+="<br>";
				}
				strZoneNames += dr1["name"].ToString();
			}
			if (strZoneNames == "")
			{
				// A banner in no zone shows as "[None]" instead of an empty string.
				strZoneNames = "[None]";
			}
			return strZoneNames;
		}

		/// <summary>
		/// Retrieves the statitics for a banner
		/// </summary>
		public static long GetStatsForBanner(IDbConnection iConn, string strWhat, int nBannerId, string strStartDate, string strEndDate)
		{
			// Only "clicks" selects the click column; any other value, including null, sums
			// showcount instead.
			if(strWhat == "clicks"){
				strWhat = "clickcount";	
			} else {
				strWhat = "showcount";
			}			
			// The two ? placeholders receive the start and end dates, in that order, from
			// GetTableForDateRange, and both bounds are inclusive.
			string strSQL= "select sum(" + strWhat  + ") as antal from a_bannerstats where bannerid =" + nBannerId + " AND datum>=?" 
				+ " AND datum <=?";
			DataTable dt = GetTableForDateRange(iConn, strSQL, strStartDate, strEndDate);
			long iRetVal=0;
			if (dt.Rows.Count >0)
			{
				DataRow dr = dt.Rows[0];
				if (dr["antal"] != null)
				{
					try
					{
						// For a range with no stats rows, sum() yields DBNull. Convert.ToInt32
						// rejects it, and the empty catch leaves the result at 0.
						iRetVal = Convert.ToInt32(dr["antal"]);
					}
					catch(System.Exception e1)
					{
					}
				}
			}
			return iRetVal;
		}

		/// <summary>
		/// Retrieves a string with the zone ids for a banner
		/// </summary>
		public static string GetZoneIdsForBanner(IDbConnection iConn, int nBannerId)
		{
			string strSQL= "select a_zone.zoneid as name from a_zone,a_banzone where a_banzone.bannerid=" + nBannerId + " and a_banzone.zoneid=a_zone.zoneid";
			DataTable dt =  GetTable(iConn, strSQL);					
			string strZoneNames = "";
			foreach(DataRow dr1 in dt.Rows)
			{
				if (strZoneNames != "")
				{
					// Ids are joined with semicolons, e.g. zones 3 and 7 give "3;7". With no zones
					// the result is the empty string.
					strZoneNames+=";";
				}
				strZoneNames += dr1["name"].ToString();
			}
			if (strZoneNames == "")
			{
				strZoneNames = "";
			}
			return strZoneNames;
		}

		/// <summary>
		/// Retrieves the banners matching a where clause for editing
		/// </summary>
		public static DataTable GetBannerForEditing(IDbConnection iConn, string strWhere)
		{
			// strWhere is inserted as raw SQL after WHERE, so callers must pass a complete,
			// non-empty condition.
			string strSQL= "select * from a_banner ";
			strSQL+= " WHERE " + strWhere + "";
			IDbConnection tmpconn = iConn;
			// Opens one connection up front when none is given, so the main query and every
			// per-row zone lookup share it.
			if (iConn == null) { tmpconn = AdMentorDatabase.GetConnection();}			
			DataTable dt;
			try
			{
				dt =  GetTable(tmpconn, strSQL);

				// Just to add a new column called zones
				DataColumn dc1 =  new DataColumn("zones", System.Type.GetType("System.String"));
				dt.Columns.Add(dc1);

				// to preserve backward compability
				dc1 = new DataColumn("bbannerid", System.Type.GetType("System.Int32"));
				dt.Columns.Add(dc1);

				// to preserve backward compability
				dc1 = new DataColumn("bweight", System.Type.GetType("System.Int32"));
				dt.Columns.Add(dc1);

				// to preserve backward compability
				dc1 = new DataColumn("bshowcount", System.Type.GetType("System.Int32"));
				dt.Columns.Add(dc1);

				// to preserve backward compability
				dc1 = new DataColumn("bclickcount", System.Type.GetType("System.Int32"));
				dt.Columns.Add(dc1);

				// to preserve backward compability
				dc1 = new DataColumn("pname", System.Type.GetType("System.Int32"));
				dt.Columns.Add(dc1);

				foreach(DataRow dr1 in dt.Rows)
				{
					// Fills the added columns row by row, and the (int) casts require bannerid to
					// arrive as Int32. The legacy b-columns get the banner id or 0, and zones gets
					// the <br>-joined names from one extra query per banner.
					dr1["zones"] = GetZoneNamesForBanner(tmpconn, (int)dr1["bannerid"]);
					dr1["bbannerid"] = (int)dr1["bannerid"];
					dr1["bweight"] = 0;
					dr1["bshowcount"] = 0;
					dr1["bclickcount"] = 0;
					dr1["pname"] = 0;
	
				}
			}
			finally
			{
				if (iConn == null) { tmpconn.Close(); tmpconn.Dispose();}
			}

			return dt;
		}

		private static string GetActiveBannersSQL(bool fActive)
		{
			// Returns a fragment beginning with AND, to be appended to a WHERE clause. A banner is
			// active when today's yyyy-MM-dd date lies within validfromdate and validtodate
			// inclusive and neither clicks nor impressions have reached their caps, where a cap of
			// 0 means unlimited. For example, clickcount 100 with maxclicks 100 is inactive, while
			// with maxclicks 0 it stays active. With fActive false, the same test is wrapped in
			// NOT.
			if (fActive == true)
			{
				return " AND ( validfromdate<='" + DateTime.Now.ToString("yyyy-MM-dd") + "'" + " AND validtodate>='" + DateTime.Now.ToString("yyyy-MM-dd") +"'" 
					+" AND (  clickcount<maxclicks OR maxclicks=0 )" 
					+" AND (  showcount<maximpressions OR maximpressions=0 ) )";
			}
			else
			{
				return " AND NOT ( validfromdate<='" + DateTime.Now.ToString("yyyy-MM-dd") + "'" + " AND validtodate>='" + DateTime.Now.ToString("yyyy-MM-dd") +"'" 
					+" AND (  clickcount<maxclicks OR maxclicks=0 )" 
					+" AND (  showcount<maximpressions OR maximpressions=0 ) )";
			}
		}
		/// <summary>
		/// Retrieves the banner count for a adposition
		/// </summary>
		public static long GetBannerCountForAdpos(IDbConnection iConn, long lAdposId, bool fActive, bool fNonActive)
		{
			string strSQL= "select count(*) as antal from a_banner where a_banner.adpos_id =" + lAdposId;
			// fNonActive takes precedence: both flags true counts inactive banners, and both false
			// counts every banner at this position.
			if (fNonActive == true) { strSQL+=GetActiveBannersSQL(false);}
			else if (fActive == true) { strSQL+=GetActiveBannersSQL(true);}

			IDbConnection tmpconn = iConn;
			if (iConn == null) { tmpconn = AdMentorDatabase.GetConnection();}			
			long retval;
			try
			{
				// GetScalar turns a database null into 0.
				retval =  MentorDBExecutor.GetScalar(tmpconn, strSQL);
			}
			finally
			{
				if (iConn == null) { tmpconn.Close(); tmpconn.Dispose();}
			}

			return retval;
		}



		/// <summary>
		/// Retrieves the banner count for a advertiser
		/// </summary>
		public static long GetBannerCountForAdvertiser(IDbConnection iConn, long lUserFldAuto, bool fActive, bool fNonActive)
		{
			string strSQL= "select count(*) as antal from a_banner, a_users where a_users.fldAuto=a_banner.advid and a_users.fldAuto=" + lUserFldAuto;
			// Same flag precedence as GetBannerCountForAdpos.
			if (fNonActive == true) { strSQL+=GetActiveBannersSQL(false);}
			else if (fActive == true) { strSQL+=GetActiveBannersSQL(true);}

			IDbConnection tmpconn = iConn;
			if (iConn == null) { tmpconn = AdMentorDatabase.GetConnection();}			
			long retval;
			try
			{
				retval =  MentorDBExecutor.GetScalar(tmpconn, strSQL);
			}
			finally
			{
				if (iConn == null) { tmpconn.Close(); tmpconn.Dispose();}
			}

			return retval;
		}

		
		/// <summary>
		/// Retrieves the banner count for a particular zone id
		/// </summary>
		public static long GetBannerCountForZone(IDbConnection iConn, long lZoneId, bool fActive, bool fNonActive)
		{
			string strSQL= "select count(*) as antal from a_banzone, a_banner where a_banner.bannerid=a_banzone.bannerid AND a_banzone.zoneid=" + lZoneId;
			// Same flag precedence as GetBannerCountForAdpos, counted over the banner-zone links
			// of this zone.
			if (fNonActive == true) { strSQL+=GetActiveBannersSQL(false);}
			else if (fActive == true) { strSQL+=GetActiveBannersSQL(true);}

			IDbConnection tmpconn = iConn;
			if (iConn == null) { tmpconn = AdMentorDatabase.GetConnection();}			
			long retval;
			try
			{
				retval =  MentorDBExecutor.GetScalar(tmpconn, strSQL);
			}
			finally
			{
				if (iConn == null) { tmpconn.Close(); tmpconn.Dispose();}
			}

			return retval;
		}

		/// <summary>
		/// Retrieves the summed daily stats of the banners in a date range
		/// </summary>
		public static DataTable GetBannersAndStats3(IDbConnection iConn, string strSortField, string strSortDirection, string strWhere, 
			string strStartDate, string strEndDate)
		{
			// Skapa SQL - strängen
			string strSQL="select a_bannerstats.datum as datum, "
				+ "sum(a_bannerstats.showcount) as bshowcount, sum(a_bannerstats.clickcount) as bclickcount " 
				+ "from a_bannerstats, a_banner, a_zone, a_banzone where a_banzone.bannerid=a_banner.bannerid and "
				+ " a_banzone.zoneid=a_zone.zoneid AND a_banner.bannerid=a_bannerstats.bannerid "
				+ " AND datum>=?"
				+ " AND datum<=? ";
			// A non-empty strWhere is added in parentheses as raw SQL, so OR terms inside it
			// cannot widen the fixed join conditions.
			if (strWhere != "")
			{
				strSQL+= " AND ( " + strWhere + ")";
			}

			if(strSortField == "")
			{
				strSortField = "datum";
			}

			// Grouping the banners
			strSQL += " GROUP BY datum";

			// man kan ej sortera utan att använda sig av en temporär tabell eftersom
			// man använder sig av group by...
			strSQL+= " ORDER BY datum";

			// The result has one row per datum within the inclusive date range, with shows and
			// clicks summed over the joined rows for that date.
			DataTable dt =  GetTableForDateRange(iConn, strSQL, strStartDate, strEndDate);					
			
			return dt;
		}

	
		/// <summary>
		/// Retrieves all banners and related daily stats
		/// </summary>
		public static DataTable GetBannersAndStats2(IDbConnection iConn, string strSortField, string strSortDirection, string strWhere, 
			string strStartDate, string strEndDate)
		{
			// Each result row is one day of stats for one banner, joined with its position and
			// zones; distinct removes the duplicate rows the zone join would otherwise repeat.
			string strSQL="select distinct fldAuto, a_bannerstats.datum as datum, a_banner.bannerid as bbannerid, a_banner.name as bname, a_banner.weight as bweight, "
				+ "a_bannerstats.showcount as bshowcount, a_bannerstats.clickcount as bclickcount" 
				+ ", a_adposition.name as pname, a_banner.ishtml as bishtml, a_banner.cantrackclicks as bcantrackclicks" 
				+ " from a_banner, a_adposition, a_zone, a_banzone, a_bannerstats WHERE a_bannerstats.bannerid=a_banner.bannerid AND"
				+ " a_banzone.zoneid=a_zone.zoneid and a_banzone.bannerid=a_banner.bannerid and a_adposition.adposid=a_banner.adpos_id "
				;
			if (strWhere != "")
			{
				strSQL+= "AND( " + strWhere + ")";
			}

			if(strSortField == "")
			{
				strSortField = "datum";
			}

			// strSortField and strSortDirection are appended as raw SQL, with datum as the default
			// field.
			strSQL+=" ORDER BY " + strSortField + " " + strSortDirection;
			return GetTable(iConn, strSQL);
		}

	
		/// <summary>
		/// Retrieves all banners and related stats for a date range
		/// </summary>
		public static DataTable GetBannersAndStats(IDbConnection iConn, string strSortField, string strSortDirection, string strWhere, 
			string strStartDate, string strEndDate)
		{
			// Skapa SQL - strängen
			string strSQL="select distinct a_banner.bannerid as bbannerid, a_banner.name as bname, a_banner.weight as bweight, "
			+ "a_banner.showcount as bshowcount, a_banner.clickcount as bclickcount" 
			+ ", a_adposition.name as pname, a_banner.ishtml as bishtml, a_banner.cantrackclicks as bcantrackclicks" 
			+ " from a_banner, a_adposition, a_zone, a_banzone WHERE  a_banzone.zoneid=a_zone.zoneid and a_banzone.bannerid=a_banner.bannerid and a_adposition.adposid=a_banner.adpos_id "
				;
			if (strWhere != "")
			{
				strSQL+= "AND( " + strWhere + ")";
			}

			strSQL+=" ORDER BY " + strSortField + " " + strSortDirection;
			IDbConnection tmpconn = iConn;
			if (iConn == null) { tmpconn = AdMentorDatabase.GetConnection();}			
			DataTable dt;
			try
			{
				// The query reads the lifetime counters from a_banner. The loop then replaces both
				// with sums over the requested date range, making two GetStatsForBanner queries
				// per banner on the shared connection.
				dt =  GetTable(tmpconn, strSQL);
				foreach(DataRow dr1 in dt.Rows)
				{
					dr1["bclickcount"] = GetStatsForBanner(tmpconn, "clicks", (int)dr1["bbannerid"],strStartDate, strEndDate);
					dr1["bshowcount"] = GetStatsForBanner(tmpconn, "shows", (int)dr1["bbannerid"], strStartDate, strEndDate);
				}
			}
			finally
			{
				if (iConn == null) { tmpconn.Close(); tmpconn.Dispose();}
			}
			return dt;
		}

	
		/// <summary>
		/// Will return banners and there zone names..
		/// </summary>
		public static DataTable GetBanners(IDbConnection iConn, string strSortField, string strSortDirection, string strWhere,
			bool fActive, bool fNonActive)
		{
			// Skapa SQL - strängen
			string strSQL="select distinct a_banner.bannerid as bbannerid, a_banner.name as bname, a_banner.weight as bweight, "
				+ "a_banner.showcount as bshowcount, a_banner.clickcount as bclickcount" 
				+ ", a_adposition.name as pname, a_banner.ishtml as bishtml" 
				+ " from a_banner, a_adposition, a_zone, a_banzone WHERE  a_banzone.zoneid=a_zone.zoneid and a_banzone.bannerid=a_banner.bannerid and a_adposition.adposid=a_banner.adpos_id "
				;
			
			if (strWhere != "")
			{
				strSQL+= "AND( " + strWhere + ")";
			}


			
			// A filter is added only when exactly one flag is set. Both true or both false lists
			// every banner, fNonActive alone lists inactive ones, and fActive alone lists active
			// ones.
			if (fNonActive == false || fActive == false)
			{
				if (fNonActive == true)
				{
					strSQL+=GetActiveBannersSQL(false);
				}
				else if (fActive == true)
				{
					strSQL+=GetActiveBannersSQL(true);
				}
			}


			strSQL+=" ORDER BY " + strSortField + " " + strSortDirection;
			IDbConnection tmpconn = iConn;
			if (iConn == null) { tmpconn = AdMentorDatabase.GetConnection();}			

			DataTable dt;
			try
			{
				dt =  GetTable(tmpconn, strSQL);
				DataColumn dc1 =  new DataColumn("zones", System.Type.GetType("System.String"));
				dt.Columns.Add(dc1);

				foreach(DataRow dr1 in dt.Rows)
				{
					// One zone-name query per banner, on the same connection, fills the added
					// zones column.
					dr1["zones"] = GetZoneNamesForBanner(tmpconn, (int)dr1["bbannerid"]);
				}
			}
			finally
			{
				if (iConn == null) { tmpconn.Close(); tmpconn.Dispose();}
			}

			return dt;
		}

	}
}
