/*
 * Updates banner counters through an IDbConnection that the caller opens and keeps owning.
 * LogClick1 and LogView1 raise a banner's running totals in a_banner. LogClick2 adds a
 * clicks-trace row with the page, the time and the IP. LogStats2 keeps one row per banner per day
 * holding that day's show and click counts.
 */
using System;
using System.Data;
using Cynelio.Database;

namespace AdMentorNET
{
	/// <summary>
	/// Summary description for MentorLogger.
	/// </summary>
	public class AdMentorLogger
	{
		/// <summary>
		/// Adds one to the banner's total clicks; an id with no row updates nothing.
		/// </summary>
		public static void LogClick1(IDbConnection iConn, int nBannerID)
		{
			IDbCommand cmd = iConn.CreateCommand();
			cmd.CommandText = 
				"update a_banner set clickcount=clickcount+1 where bannerid="+nBannerID.ToString();
			cmd.ExecuteNonQuery();
		}
		
		public static void LogView1(IDbConnection iConn, int nBannerID)
		{
			IDbCommand cmd = iConn.CreateCommand();
			cmd.CommandText = 
				"update a_banner set showcount=showcount+1 where bannerid="+nBannerID.ToString();
			cmd.ExecuteNonQuery();
		}

		public static void LogClick2(IDbConnection iConn, int nBannerID, string strPage, string strIP)
		{
			IDbCommand cmd = iConn.CreateCommand();
			cmd.CommandText = 
				"insert into a_traceclicks(bannerid, page,dt,ip) values( "+nBannerID.ToString()+", ?,?,? )";
			cmd.Parameters.Add( MentorDBCreateClass.CreateVarcharParameter(iConn, "@page", 255, strPage ) );
			cmd.Parameters.Add( MentorDBCreateClass.CreateDateTimeParameter(iConn, "@dat", DateTime.Now) );
			cmd.Parameters.Add( MentorDBCreateClass.CreateVarcharParameter(iConn, "@ip", 20, strIP ) );
			cmd.ExecuteNonQuery();
		}

		// One request at a time, so two first views of a banner on a new day can't both insert its row.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public static void LogStats2(IDbConnection iConn, int nBannerID, string strClickOrShow)
		{
			IDbCommand cmd = iConn.CreateCommand();
			cmd.CommandText = "select count(*) from a_bannerstats where datum=? and bannerid="+nBannerID.ToString();
			// Today's server-local date goes in as yyyy-MM-dd text, the same text the insert and
			// update below write into datum, so later calls on the same day find this row.
			cmd.Parameters.Add( MentorDBCreateClass.CreateVarcharParameter(iConn, "@dat", 10, DateTime.Now.ToString("yyyy-MM-dd") ) );
			int nNr = Convert.ToInt32(cmd.ExecuteScalar());

			cmd = iConn.CreateCommand();

			// With no row yet today, the insert seeds a count of 1 for this event and 0 for the
			// other. Any strClickOrShow other than "click" counts as a show, in both branches.
			if (nNr == 0)
			{
				string sShow, sClick;
				if (strClickOrShow == "click") 
				{ 
					sShow="0";
					sClick="1";
				}
				else
				{
					sShow="1";
					sClick="0";
				}
				
				cmd.CommandText = "insert into a_bannerstats(datum,showcount,clickcount,bannerid ) values('" + DateTime.Now.ToString("yyyy-MM-dd") + "'" + ",";
				cmd.CommandText += sShow;
				cmd.CommandText += ",";
				cmd.CommandText += sClick;
				cmd.CommandText += ",";
				cmd.CommandText += nBannerID.ToString();
				cmd.CommandText += ")";
			}
			else
			{
				cmd.CommandText = "update a_bannerstats set ";
				if (strClickOrShow == "click") 
				{ 
					cmd.CommandText += "clickcount=clickcount+1";
				}
				else
				{
					cmd.CommandText += "showcount=showcount+1";
				}
			
				cmd.CommandText+=" where bannerid=" + nBannerID.ToString() + " and datum='"+ DateTime.Now.ToString("yyyy-MM-dd") + "'";

			}
			cmd.ExecuteNonQuery();
		}
 
		public AdMentorLogger()
		{
		}
	}
}
