/*
 * Serves ad banners and handles clicks on them. A view request picks a banner by weighted random
 * choice among those valid today in the requested zones and ad position, leaving out banners
 * already shown on the same page according to CurrentPageBanners. If none qualifies it falls back
 * to the position's default banner, then logs a view and answers by type: an image redirect, an
 * iframe HTML page or a document.write script. A type=click request instead logs the click and
 * redirects to the banner's target, or to a URL decrypted from encurl. The served banner id is
 * kept in session under a key built from z, a and n, so a later click can find it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Cynelio.Database;


namespace AdMentorNET
{
	/// <summary>
	/// Summary description for admentorserve.
	/// </summary>
	public class admentorserve : System.Web.UI.Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			IDbConnection MyDBConn = null;
			try
			{
				MyDBConn = AdMentorDatabase.GetConnection();
				if (Request["type"] != null && Request["type"] == "click") 
				{
					// ClickBanner ends with a redirect that aborts the request, so the view
					// serving below is skipped; the finally block still closes the connection.
					this.ClickBanner(MyDBConn);
				}
				// Only iframe and js answers may carry HTML banners; any other type, or none, ends
				// in ServeImg's image redirect.
				bool fIsHtmlOK;
				if (Request["type"] != null && Request["type"] == "iframe") 
				{
					fIsHtmlOK= true;
				}
				else
				{
					fIsHtmlOK = false;
				}
				if (Request["type"] != null && Request["type"] == "js") 
				{
					fIsHtmlOK= true;
				}
				// Empties the session's shown-banner list only when its window began more than 10
				// seconds ago, so ads requested together for one page don't repeat.
				CurrentPageBanners.ClearBanners();
				DataRow dr =  ReturnBanner(MyDBConn, Request["z"], Request["a"], fIsHtmlOK );
				if (dr == null)
				{
					Int32 nAdPosId= Convert.ToInt32(Request["a"]);
					// ServeDefaultBanner either returns the position's default banner or ends the
					// response.
					dr = ServeDefaultBanner(nAdPosId);
				}
				// The view is logged and the id added to the page list before any output, because
				// ServeIFrame, ServeJScript and ServeImg all end the response.
				this.Log( MyDBConn, "view", (Int32) dr["bbannerid"] );
				CurrentPageBanners.AddBanner((Int32) dr["bbannerid"]); 
				if (Request["type"] != null && Request["type"] == "iframe") 
				{
					this.ServeIFrame(MyDBConn, dr);
				}
				if (Request["type"] != null && Request["type"] == "js") 
				{
					this.ServeJScript(MyDBConn, dr);
				}
				this.ServeImg(dr);
			}
			finally
			{
				if (MyDBConn != null && MyDBConn.State == ConnectionState.Open)
				{
					MyDBConn.Close();
					MyDBConn.Dispose();
				}
			}
		}
		
		/// <summary>
		/// A click records the total, a trace row with the source page and client IP, and the daily
		/// stats. Anything else counts as a view in the total and the daily stats. frompage, which
		/// ServeIFrame fills with the referrer of the iframe request, is preferred over this
		/// request's own referrer.
		/// </summary>
		private void Log(IDbConnection iConn, string strWhat, int nBannerId)
		{
			if (strWhat == "click")
			{
				string strPage;
				if (Request["frompage"] != null && Request["frompage"] != "") 
				{
					strPage = Request["frompage"];
				}
				else 
				{
					strPage = Request["HTTP_REFERER"];
				}
				string strIP = Request["REMOTE_ADDR"];
				// Empty values are stored as "undefined"; a missing value stays null.
				if (strIP == "") strIP = "undefined";
				if (strPage == "") strPage = "undefined";

				AdMentorDatabase.LogClick1(iConn, nBannerId); 
				AdMentorDatabase.LogClick2(iConn, nBannerId, strPage, strIP); 
				AdMentorDatabase.LogStats2(iConn, nBannerId, "click");
			}
			else
			{
				AdMentorDatabase.LogView1(iConn, nBannerId); 
				AdMentorDatabase.LogStats2(iConn, nBannerId, "show");
			}
		}

		private string GetSessionString()
		{
			// Joins the parts with no separator: z=3, a=2, n=1 gives "[admentor]321".
			return "[admentor]" + Request["z"] + Request["a"] + Request["n"];
		}
		
		private void ServeImg(DataRow dr)
		{
			// Stored before the redirect so that a later click request with the same z, a and n
			// finds this banner.
			HttpContext.Current.Session[this.GetSessionString()] = dr["bbannerid"];
			Response.Clear();
			Response.Redirect(dr["gifurl"].ToString(), true);
		}
		
		/// <summary>
		/// An explicit bannerid wins; otherwise the banner last served to this session for the same
		/// z, a and n is used. An unknown or missing banner redirects away without logging
		/// anything.
		/// </summary>
		private void ClickBanner(IDbConnection iConn)
		{
			DataRow dr = null;
			int nBannerId=-1;
			if (Request["bannerid"] != null)
			{
				dr = this.GetBanner(iConn, Convert.ToInt32(Request["bannerid"]), false);
				if (dr != null) nBannerId = (int)dr["bbannerid"];
			}
			else
			{
				if (HttpContext.Current.Session[this.GetSessionString()]!= null)
				{
					dr = this.GetBanner(iConn, Convert.ToInt32(HttpContext.Current.Session[this.GetSessionString()]), false);
				}
				if (dr != null) nBannerId = (int)dr["bbannerid"];
			}
			if (nBannerId == -1)
			{
				Response.Redirect("http://www.support.example", true);
				return;
			}
			this.Log(iConn, "click", nBannerId);		
			Response.Clear();
			string strRedirUrl = dr["redirurl"].ToString();
			// Links built by ReplaceSpecialTags carry their real target encrypted in encurl, which
			// then replaces redirurl. Decrypting it needs the same key that encrypted it.
			if (Request["encurl"] != null && Request["encurl"] != "")
			{
				EncryptHelper myEnc = new EncryptHelper(AdMentorGlobals.GetEncryptionKey());
				strRedirUrl = myEnc.DecryptData( Server.UrlDecode(Request["encurl"]) );
			}
			Response.Redirect(strRedirUrl, true);
		}

		/// <summary>
		/// Expands two kinds of tag in HTML banner code, one occurrence at a time, until none is
		/// left. &lt;ADM_RANDOM-n1-n2&gt; becomes a random number. &lt;ADM_CLICKURL-url&gt; becomes
		/// a link back to this page carrying type=click, the banner id and the url encrypted in
		/// encurl, so the click is logged before the redirect. A tag with no closing &gt; stops the
		/// expansion at that point.
		/// </summary>
		private string ReplaceSpecialTags(string strTxt, int nBannerId)
		{
			string strRetTxt = strTxt;
			int nPos = -1; 
			int nRes = 0;
			Random rnd = new Random( (int) DateTime.Now.Ticks );
			while (true)
			{
				nPos =  strRetTxt.IndexOf("<ADM_RANDOM-");
				if (nPos < 0) break; 
				
				string strBeforePos = strRetTxt.Substring(0, nPos);
				string strAfterPos = strRetTxt.Substring(nPos+1);
				int nEndPos = strRetTxt.IndexOf(">", nPos);

				
				if (nEndPos > 0)
				{
					strAfterPos = strRetTxt.Substring(nEndPos+1);
					string strTok = strRetTxt.Substring(nPos, nEndPos-nPos);
					string[] tks = strTok.Split('-');
					int nHigh = tks.GetUpperBound(0);
					if (nHigh == 2)
					{
						int n1 = Convert.ToInt32(tks.GetValue(1));
						int n2 = Convert.ToInt32(tks.GetValue(2));
						// rnd.Next(n2-1) lies in 0..n2-2, so n1=10 and n2=5 give 10 to 13. An n2
						// below 1 throws. A tag that doesn't split into exactly three parts is
						// replaced with the previous nRes, which starts at 0.
						nRes = rnd.Next(n2-1) + n1;
					}
					strRetTxt = strBeforePos + nRes.ToString() + strAfterPos;
				}
				else break;
			}
			while (true)
			{
				nPos =  strRetTxt.IndexOf("<ADM_CLICKURL-");
				if (nPos < 0) break;
				
				string strBeforePos = strRetTxt.Substring(0, nPos);
				string strAfterPos = strRetTxt.Substring(nPos+1);
				int nEndPos = strRetTxt.IndexOf(">", nPos);

				
				if (nEndPos > 0)
				{
					strAfterPos = strRetTxt.Substring(nEndPos+1);
					// 14 is the length of "<ADM_CLICKURL-", so "<ADM_CLICKURL-page.htm>" yields
					// "page.htm".
					string strUrl = strRetTxt.Substring(nPos+14, nEndPos-nPos-14);
					EncryptHelper myEnc = new EncryptHelper(AdMentorGlobals.GetEncryptionKey());
					string strServeUrl = "http://" + Request["SERVER_NAME"];
					strServeUrl += Request.FilePath;
					strServeUrl +=  "?type=click&bannerid=" + nBannerId.ToString()+ "&encurl=";
					strUrl = strServeUrl + Server.UrlEncode( myEnc.EncryptData(strUrl));
					strRetTxt = strBeforePos + strUrl + strAfterPos;
				}
				else break;
			}
			return strRetTxt;
		}
		/// <summary>
		/// Makes text fit inside a single-quoted JavaScript string. Carriage returns are dropped,
		/// and backslashes are doubled first so that the ones added next are not doubled again.
		/// Quotes, newlines and tabs are then escaped. Each &lt; becomes &lt;'+' so the emitted
		/// script never holds a literal &lt;/script&gt;.
		/// </summary>
		private string MakeJava(string strIn)
		{
			strIn = strIn.Replace("\r", "");
			strIn = 	strIn.Replace("\\", "\\\\");
			strIn	= strIn.Replace("'", "\\'");
			strIn = strIn.Replace("\r", "");
			strIn = strIn.Replace("\n", "\\n" );
			strIn = strIn.Replace("\t", "\\t" );
			strIn = strIn.Replace("<", "<'+'" );
			
			return strIn;
		}
		/// <summary>
		/// An HTML banner is written with its tags expanded. An image banner becomes its image
		/// wrapped in a link to this page's click handler, with target _top unless a target is
		/// given.
		/// </summary>
		private void ServeJScript(IDbConnection iConn, DataRow dr)
		{
			string strScript;

			if (AdMentorDatabase.DBFieldToBool(dr["ishtml"]))
			{
				DataRow drH = this.GetBanner(iConn, (int)dr["bbannerid"], true);
				strScript = drH["htmlcode"].ToString();
				strScript = ReplaceSpecialTags(strScript, (Int32) dr["bbannerid"]);
				strScript = "document.write('" + this.MakeJava(strScript) + "');";
			}
			else
			{
				strScript = "document.write('<a href=\"";
				string strServeUrl = "http://" + Request["SERVER_NAME"];
				strServeUrl += Request.FilePath;
				strScript += strServeUrl + "?type=click&bannerid=" + dr["bbannerid"];
				strScript += "\"";
				if (Request["target"] != null && Request["target"].ToString() != "")
				{
					// target is HTML-encoded for the attribute and then escaped for the script
					// string.
					strScript += " target=\"" + this.MakeJava(Server.HtmlEncode(Request["target"])) + "\"";
				}
				else
				{
					strScript += " target=_top";
				}
				strScript += ">');\n";
				strScript += "document.write('<img border=\"0\" src=\"" + this.MakeJava(dr["gifurl"].ToString()) + "\"";
				if (dr["alttext"] != null && dr["alttext"].ToString() != "")
				{
					strScript += " alt=\"" + this.MakeJava(dr["alttext"].ToString()) + "\"";
				}
				strScript += ">');\n";
				strScript += "document.write('</a>');\n";
			}
			Response.Buffer = true; 
			Response.ContentType = "application/x-javascript";
			// An expiry one second in the past makes the script stale at once. The second
			// CacheControl assignment replaces the first, leaving "Private".
			Response.ExpiresAbsolute = DateTime.Now - TimeSpan.FromSeconds(1); 
			Response.AddHeader("cache-control", "private"); 
			Response.CacheControl = "no-cache"; 
			Response.CacheControl = "Private";
			Response.Clear();
			Response.Write(strScript);
			Response.End();
		}

		/// <summary>
		/// Writes a whole HTML page for the iframe. An HTML banner gives its expanded code. An
		/// image banner gives its image inside a link to the click handler, carrying the iframe
		/// request's referrer as frompage.
		/// </summary>
		private void ServeIFrame(IDbConnection iConn, DataRow dr)
		{
			string strHtml;
			
			if (AdMentorDatabase.DBFieldToBool(dr["ishtml"]))
			{
				DataRow drH = this.GetBanner(iConn, (int)dr["bbannerid"], true);
				strHtml = drH["htmlcode"].ToString();
				strHtml = ReplaceSpecialTags(strHtml, (Int32) dr["bbannerid"]);
			}
			else
			{
				strHtml = "<html><body><a href=\"";
				string strServeUrl = "http://" + Request["SERVER_NAME"];
				strServeUrl += Request.FilePath;
				strHtml += strServeUrl + "?type=click&bannerid=" + dr["bbannerid"];

				string s = Server.UrlEncode(Request["HTTP_REFERER"]);
				strHtml += "&frompage=" + s;
				
				strHtml += "\"";
				if (Request["target"] != null && Request["target"].ToString() != "")
				{
					strHtml += " target=\"" + Server.HtmlEncode(Request["target"]) + "\"";
				}
				else
				{
					strHtml += " target=_top";
				}
				strHtml += ">";
				strHtml += "<img src=\"" + dr["gifurl"] + "\" border=\"0\"";
				if (dr["alttext"] != null && dr["alttext"].ToString() != "")
				{
					strHtml += " alt=\"" + dr["alttext"] + "\"";
				}
				strHtml += ">";
				strHtml += "</a></body></html>";
			}
			Response.Clear();
			Response.Write(strHtml);
			Response.End();
		}

		/// <summary>
		/// Keeps only comma-separated parts that are whole numbers of one to nine digits,
		/// optionally negative, and rejoins them with commas. " 4, x,12 " gives "4,12"; null, or no
		/// valid part, gives "".
		/// </summary>
		private static string ToIdList(string strIds)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (strIds == null) return "";
			foreach (string strId in strIds.Split(','))
			{
				string strTrimmed = strId.Trim();
				if (Regex.IsMatch(strTrimmed, "^-?[0-9]{1,9}$"))
				{
					if (sb.Length > 0) sb.Append(",");
					sb.Append(strTrimmed);
				}
			}
			return sb.ToString();
		}

		//ok 2002-05-27
		//hämtar en random annons att visa
		public DataRow ReturnBanner(IDbConnection iConn, string strZones, string strAdPos, bool fCanDoHtml)
		{
			string sSel =  "select distinct a_banner.bannerid as bbannerid, weight, redirurl, gifurl, alttext, 0 as weight2 ";
			sSel += ", ishtml ";
			sSel += "from a_banner, a_banzone WHERE a_banzone.zoneid in(";
			sSel += ToIdList(strZones) + ") and a_banzone.bannerid=a_banner.bannerid and a_banner.adpos_id=" + Convert.ToInt32(strAdPos).ToString();
			sSel+=" AND validfromdate<='" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
			sSel+=" AND validtodate>='" + DateTime.Now.ToString("yyyy-MM-dd") + "'";
			sSel+=" AND (  clickcount<maxclicks OR maxclicks=0 )";
			sSel+=" AND (  showcount<maximpressions OR maximpressions=0 )";
	
			string strInhibit = CurrentPageBanners.GetBanners();
			if (strInhibit != "")
			{
				sSel+= " AND a_banner.bannerid not in ( " + strInhibit + ") ";
			}
			DataTable dt = MentorDBExecutor.GetTable(iConn, sSel);
	
			int nTotWeight =  0;
			foreach (DataRow dr in dt.Rows)
			{
				nTotWeight +=  (Int32) dr["weight"]  * 10;
				dr["weight2"] = nTotWeight;
			}
			Random prnd = new Random((Int32) DateTime.Now.Ticks);
			if (nTotWeight < 1) 
			{
				return null;
			}
			
			int nRes = prnd.Next(1, nTotWeight + 1);	

			foreach (DataRow dr in dt.Rows)
			{
				int nWeight2 = Convert.ToInt32(dr["weight2"]);
				if (nWeight2 >= nRes)
				{
					return dr;
				}
			}

			return null;
		}

		//ok 2002-05-27
		//returnera banner
		public DataRow GetBanner(IDbConnection iConn, int nBannerId, bool fGetHtml)
		{
			string sSel =  "select a_banner.bannerid as bbannerid, redirurl, gifurl, alttext, ishtml ";
			if (fGetHtml)
			{
				sSel+=", htmlcode ";
			}
			sSel+=" from a_banner where bannerid=" + nBannerId.ToString();

			DataTable dt = MentorDBExecutor.GetTable(iConn, sSel);
			if (dt.Rows.Count == 0)
			{
				return null;
			}
			return dt.Rows[0];

		}

		//ok 2002-06-05
		public DataRow ServeDefaultBanner(int nAdPosId)
		{
			IDbConnection iConn = AdMentorDatabase.GetConnection();
			
			string sSel =  "select defaultbanner ";
			sSel+=" from a_adposition where adposid=" + nAdPosId.ToString();

			DataTable dt = MentorDBExecutor.GetTable(iConn, sSel);
			if (dt.Rows.Count > 0)
			{
				DataRow dr = dt.Rows[0];
				Int32 nBannerID = Convert.ToInt32(dr["defaultbanner"]);
				DataRow drBan = this.GetBanner(iConn, nBannerID, true);
				if (drBan != null)
				{
					iConn.Close();
					iConn.Dispose();
					return drBan;
				}
			}
			iConn.Close();
			iConn.Dispose();

			Response.End();
			return null;
		}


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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
