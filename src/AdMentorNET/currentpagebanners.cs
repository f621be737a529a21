/*
 * Tracks in session which banners were served for the current page, as a comma-separated id list
 * that ReturnBanner excludes. The list is emptied when its window, begun at the first request
 * after a reset, is over 10 seconds old or the clock went backwards. AddBanner appends an id after
 * each pick.
 */
using System;
using System.Web;

namespace AdMentorNET
{
	/// <summary>
	/// Summary description for CurrentPageBanners.
	/// I update sessions to see that banner are not being run on page.
	/// </summary>
	internal class CurrentPageBanners
	{
		public static string GetBanners()
		{
			if (HttpContext.Current.Session["admentor_onthispage"] == null) return "";
			string strRet = HttpContext.Current.Session["admentor_onthispage"].ToString();
			return strRet;
		}
		public static void ClearBanners()
		{
			if (HttpContext.Current.Session["admentor_onptime"] == null)
			{
				HttpContext.Current.Session["admentor_onptime"] = DateTime.Now;
				HttpContext.Current.Session["admentor_onthispage"] = "";
				return ;
				
			}
			DateTime dtPreviousSet = (DateTime) HttpContext.Current.Session["admentor_onptime"];
			TimeSpan sp = DateTime.Now - dtPreviousSet;
			if (sp.TotalSeconds > 10 || sp.TotalSeconds < 0)
			{
				HttpContext.Current.Session["admentor_onptime"] = DateTime.Now;
				HttpContext.Current.Session["admentor_onthispage"] = "";
			}
		}
		public static void AddBanner(int nID)
		{
			string strCurr = GetBanners();
			if (strCurr != "") strCurr += ",";
			strCurr += nID.ToString();
			HttpContext.Current.Session["admentor_onthispage"] = strCurr;
		}
	}
}
