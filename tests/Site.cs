/*
 * Drives the running site over HTTP and reaches its database directly. Each Site holds its own
 * HttpClient and cookie jar, so each instance is one browser session; redirects are not followed,
 * so tests can read the 302 target. Db reads the connection string from the site's web.config and
 * opens a new ODBC connection per call. Tests insert rows with Db, request pages with Site, then
 * read counters back with Db.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Cynelio.Database;

namespace AdMentorNET.Tests
{
	/// <summary>A browser session on the started site: cookies, no automatic redirects, form posts.</summary>
	public class Site
	{
		/// <summary>
		/// Relative URLs are prefixed with this, and URLs starting with "http", such as click links
		/// taken from pages, are sent as given.
		/// </summary>
		public const string Base = "http://127.0.0.1:8080/";
		private readonly HttpClient m_oClient;

		public Site()
		{
			// With automatic redirects off, a 302 comes back as Found instead of being followed.
			m_oClient = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false });
		}

		public HttpResponseMessage Send(string strUrl, string strReferer = null)
		{
			var oReq = new HttpRequestMessage(HttpMethod.Get, strUrl.StartsWith("http") ? strUrl : Base + strUrl);
			if (strReferer != null) oReq.Headers.Referrer = new Uri(strReferer);
			// Blocks on the result, since the tests here are synchronous.
			return m_oClient.SendAsync(oReq).Result;
		}

		public string Get(string strUrl)
		{
			HttpResponseMessage oResp = Send(strUrl);
			string strBody = oResp.Content.ReadAsStringAsync().Result;
			// Only 200 is accepted, so a redirect reaching Get is an error that carries status and
			// body.
			if (oResp.StatusCode != HttpStatusCode.OK) throw new Exception(oResp.StatusCode + ": " + strBody);
			return strBody;
		}

		/// <summary>Where a request redirects to.</summary>
		public string Location(string strUrl, string strReferer = null)
		{
			HttpResponseMessage oResp = Send(strUrl, strReferer);
			// Anything but exactly 302 throws, with the body in the message.
			if (oResp.StatusCode != HttpStatusCode.Found) throw new Exception(oResp.StatusCode + ": " + oResp.Content.ReadAsStringAsync().Result);
			return oResp.Headers.Location.ToString();
		}

		/// <summary>Posts the page back with its hidden fields, the given fields and the named button, if any.</summary>
		public string Post(string strUrl, string strPage, string strButton, params string[] astrFields)
		{
			var oFields = new List<KeyValuePair<string, string>>();
			// Hidden inputs are scraped by a regex that expects the attributes in the order type,
			// name, id, value. Any name passed in astrFields replaces the page's hidden value, and
			// values are HTML-decoded before being re-encoded for the form.
			foreach (Match m in Regex.Matches(strPage, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
				if (Array.IndexOf(astrFields, m.Groups[1].Value) < 0)
					oFields.Add(new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value)));
			// astrFields is read as name/value pairs, and a trailing unpaired item is ignored.
			for (int i = 0; i + 1 < astrFields.Length; i += 2)
				oFields.Add(new KeyValuePair<string, string>(astrFields[i], astrFields[i + 1]));
			// The button is sent with a dummy value. A null button posts without one, as an
			// __EVENTTARGET postback does.
			if (strButton != null) oFields.Add(new KeyValuePair<string, string>(strButton, "x"));
			string strForm = string.Join("&", oFields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
			HttpResponseMessage oResp = m_oClient.PostAsync(Base + strUrl, new StringContent(strForm, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
			string strBody = oResp.Content.ReadAsStringAsync().Result;
			// A 302 after the post is followed with one Get, so the caller receives the page it
			// lands on.
			if (oResp.StatusCode == HttpStatusCode.Found) return Get(oResp.Headers.Location.ToString());
			if (oResp.StatusCode != HttpStatusCode.OK) throw new Exception(oResp.StatusCode + ": " + strBody);
			return strBody;
		}

		public string Login(string strName, string strPwd)
		{
			// Fetches the login page first so its hidden fields go back with the post.
			return Post("admin.aspx", Get("admin.aspx"), "ctl00$btnLogin", "ctl00$txtLogin", strName, "ctl00$txtPassword", strPwd);
		}

		public static Site AsAdmin()
		{
			Site oSite = new Site();
			// Relies on an admin/admin account already existing in the database.
			oSite.Login("admin", "admin");
			return oSite;
		}
	}

	/// <summary>The site's database, reached as web.config says.</summary>
	public static class Db
	{
		/// <summary>
		/// Climbs four directories from the test output folder to the site project's web.config,
		/// and First throws if no add element has the AdMentorConnString key.
		/// </summary>
		private static readonly string s_strConn = XDocument.Load(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/AdMentorNET/web.config"))
			.Descendants("add").First(e => (string)e.Attribute("key") == "AdMentorConnString").Attribute("value").Value;

		private static OdbcCommand Command(OdbcConnection oConn, string strSQL, object[] aArgs)
		{
			var cmd = new OdbcCommand(strSQL, oConn);
			// ODBC placeholders are positional ?, so values bind in array order and the parameter
			// name has no effect.
			foreach (object o in aArgs) cmd.Parameters.AddWithValue("?", o);
			return cmd;
		}

		/// <summary>An open connection made as AdMentorDatabase.GetConnection makes it for MYSQL.</summary>
		public static IDbConnection Open()
		{
			// Builds the connection through the site's own factory with the "ODBC" kind, not
			// through OdbcConnection directly.
			IDbConnection oConn = MentorDBCreateClass.CreateConnection(s_strConn, "ODBC");
			oConn.Open();
			return oConn;
		}

		public static object Scalar(string strSQL, params object[] aArgs)
		{
			using (var oConn = new OdbcConnection(s_strConn))
			{
				oConn.Open();
				return Command(oConn, strSQL, aArgs).ExecuteScalar();
			}
		}

		public static int Int(string strSQL, params object[] aArgs)
		{
			return Convert.ToInt32(Scalar(strSQL, aArgs));
		}

		/// <summary>Runs an insert and returns the new row's id.</summary>
		public static int Insert(string strSQL, params object[] aArgs)
		{
			using (var oConn = new OdbcConnection(s_strConn))
			{
				oConn.Open();
				Command(oConn, strSQL, aArgs).ExecuteNonQuery();
				// Must run on the same connection as the insert, because last_insert_id reports
				// ids generated on that connection.
				return Convert.ToInt32(new OdbcCommand("select last_insert_id()", oConn).ExecuteScalar());
			}
		}

		public static string Unique(string strPrefix)
		{
			// Returns the prefix plus the first 8 hex digits of a new Guid, for example "zone"
			// followed by 8 digits, so names differ across runs.
			return strPrefix + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		public static int Zone() { return Insert("insert into a_zone(zonename, descr) values(?, '')", Unique("zone")); }

		/// <summary>
		/// A default banner of 0 leaves the position without one.
		/// </summary>
		public static int AdPos(int nDefaultBanner = 0) { return Insert("insert into a_adposition(name, defaultbanner) values(?, ?)", Unique("pos"), nDefaultBanner); }

		public static int User(string strName, string strPwd, bool fAdmin = false)
		{
			// The password goes through AdMentorUser.HashPassword before storage, and the full
			// name is the name plus " full".
			return Insert("insert into a_users(name, pwd, admin, emailaddress, fullname) values(?, ?, ?, '', ?)", strName, AdMentorUser.HashPassword(strPwd), fAdmin ? 1 : 0, strName + " full");
		}

		/// <summary>A regular banner in the zone, valid from yesterday to next year unless told otherwise.</summary>
		public static int Banner(int nZone, int nAdPos, string strFrom = null, string strTo = null, int nWeight = 1,
			int nMaxClicks = 0, int nClicks = 0, int nMaxImpressions = 0, int nShows = 0, int nAdvertiser = 1, string strHtml = null, string strAlt = "")
		{
			string strName = Unique("banner");
			// ishtml is 1 only when strHtml is given, and htmlcode is otherwise a single space.
			// cantrackclicks is always 1, and the redirect and gif URLs are derived from the
			// unique name.
			int nId = Insert("insert into a_banner(name, redirurl, gifurl, alttext, weight, showcount, clickcount, maxclicks, maximpressions, validfromdate, validtodate, adpos_id, advid, ishtml, htmlcode, cantrackclicks) values(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, 1)",
				strName, "http://target.example/" + strName, "http://img.example/" + strName + ".gif", strAlt, nWeight, nShows, nClicks, nMaxClicks, nMaxImpressions,
				strFrom ?? DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"), strTo ?? DateTime.Now.AddYears(1).ToString("yyyy-MM-dd"),
				nAdPos, nAdvertiser, strHtml == null ? 0 : 1, strHtml ?? " ");
			// The zone link is written only for nZone > 0, so Banner(0, …) creates a banner in no
			// zone.
			if (nZone > 0) Insert("insert into a_banzone(bannerid, zoneid) values(?, ?)", nId, nZone);
			return nId;
		}

		public static string Name(int nBanner) { return (string)Scalar("select name from a_banner where bannerid=?", nBanner); }
	}
}
