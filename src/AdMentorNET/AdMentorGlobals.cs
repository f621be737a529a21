/*
 * Static helpers for the admin pages. They build the HTML navigation menu, whose items depend on
 * whether the user is logged in and is an administrator. They also read the click-link encryption
 * key from app settings, parse "yyyy-MM-dd" date strings and format a views-per-click ratio.
 * IncnavGetMenu builds its output from IncnavInternalWriteRubrik and IncnavInternalWriteMenuItem,
 * and none of the methods keep any state.
 */
using System;
using System.Web;
using System.Web.SessionState;

namespace AdMentorNET
{
	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class AdMentorGlobals
	{
		public AdMentorGlobals()
		{
		}
	
		/// <summary>
		/// The key of the click links' encrypted addresses: web.config's AdMentorEncryptionKey.
		/// </summary>
		public static string GetEncryptionKey()
		{
			return System.Configuration.ConfigurationSettings.AppSettings["AdMentorEncryptionKey"];
		}
		#region Incredible Navigation

		/// <summary>
		/// Builds the whole menu as one HTML string, a heading followed by items gated on m_fValid
		/// and m_fAdmin. A user who is not valid sees only the heading and Support. A valid
		/// non-admin gets My account, Banners, the statistics, the clicks log and Logout. Admins
		/// also get Advertisers, Ad positions, Zones and Generate HTML, placed among the others in
		/// the order written here.
		/// </summary>
		public static string IncnavGetMenu(AdMentorUser oCurrentUser)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendFormat("<br>{0}", IncnavInternalWriteRubrik("AdMentor Menu", ""));		
			if (oCurrentUser.m_fValid)
			{
				sb.Append(IncnavInternalWriteMenuItem("admin.aspx?what=myaccount","My account"));
			}
			if (oCurrentUser.m_fValid && oCurrentUser.m_fAdmin)
			{
				sb.Append(IncnavInternalWriteMenuItem("admin.aspx?what=user","Advertisers"));				
			}
			if (oCurrentUser.m_fValid)
			{
				sb.Append(IncnavInternalWriteMenuItem("admin.aspx?what=banner","Banners"));				
			}
			if (oCurrentUser.m_fValid && oCurrentUser.m_fAdmin)
			{
				sb.Append(IncnavInternalWriteMenuItem("admin.aspx?what=adpos","Ad positions"));				
				sb.Append(IncnavInternalWriteMenuItem("admin.aspx?what=zone","Zones"));
				sb.Append(IncnavInternalWriteMenuItem("admin.aspx?what=genhtml","Generate HTML code"));
			}
			if (oCurrentUser.m_fValid)
			{			sb.Append(IncnavInternalWriteMenuItem("admin.aspx?what=stats","Check statistics"));				
						sb.Append(IncnavInternalWriteMenuItem("admin.aspx?what=clickslog","Show clicks log"));	
						sb.Append(IncnavInternalWriteMenuItem("admin.aspx?what=logout","Logout"));				
			}
			sb.Append(IncnavInternalWriteMenuItem("http://www.support.example","Support"));				
			return (sb.ToString());
		}

		/// <summary>
		/// Wraps one link in a div with the MenyItem class, inserting sRef and sText exactly as
		/// given, without any encoding.
		/// </summary>
		public static string IncnavInternalWriteMenuItem(string sRef, string sText)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendFormat("<div><A class=MenyItem href=\"{0}\">{1}</A></div>", sRef, sText);
			return (sb.ToString() );
		}
		public static string IncnavInternalWriteMenuItemTargetBlank(string sRef, string sText)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendFormat("<div><A class=MenyItem target=_blank href=\"{0}\">{1}</A></div>", sRef, sText);
			return (sb.ToString() );
		}
		/// <summary>
		/// An empty sRef gives a bold heading with no link, and any other value wraps the text in
		/// an anchor. A null sRef is not equal to "", so it also gets anchor tags, with an empty
		/// href.
		/// </summary>
		public static string IncnavInternalWriteRubrik(string sText, string sRef)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append("<div class=MenyRubrik><IMG alt=\"\" border=0 height=8 src=\"images/box.gif\" width=8>  ");
			if (sRef != "")
			{
				sb.AppendFormat("<a href = \"{0}\">", sRef);
			}
			sb.AppendFormat("<b>{0}</b>",sText);
			if (sRef != "")
			{
				sb.Append("</a>");
			}
			sb.Append("</div>");
			return (sb.ToString());
		}

#endregion Incredible Navigation


		#region other functions
		public static DateTime AdMentorDBDateToDateTime(string strVal)
		{
			// Throws FormatException unless strVal is exactly in yyyy-MM-dd form.
			DateTime dtTime =  DateTime.ParseExact(strVal, "yyyy-MM-dd", null);
			return dtTime;
		}
		/// <summary>
		/// Returns views per click as "1:N", rounded to a whole number: 250 shows and 3 clicks give
		/// 83.33, formatted as "1:83". Click tracking counts as off only for "FALSE" or "0", in any
		/// letter case. Zero clicks are caught before the division.
		/// </summary>
		public static string ClickRatio(string sShow, string strClicks, string strIsHtml, string strCanTrackClicks)
		{
			strIsHtml = strIsHtml.ToUpper();
			strCanTrackClicks = strCanTrackClicks.ToUpper();

			if (strCanTrackClicks == "FALSE" || strCanTrackClicks == "0")
			{
				return "N/A - no click tracking";
			}
			if (Convert.ToDouble(strClicks) == 0)
			{
				return "no clicks";
			}
			double nRes = Convert.ToDouble(sShow) / Convert.ToDouble(strClicks);
			string strTmp = nRes.ToString("0");
			return "1:"+strTmp;
		}


		#endregion other functions
	}
} 
