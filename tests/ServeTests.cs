/*
 * Tests the ad-serving page over HTTP. Each test seeds a fresh zone, ad position and banners
 * straight into the database with Db, requests the page through Site, and then checks the redirect
 * or body together with the counters the page writes back. New zone and position ids keep one
 * test's banners out of another test's draws.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace AdMentorNET.Tests
{
	/// <summary>admentorserve.aspx: serving, counting and clicking banners.</summary>
	public class ServeTests
	{
		/// <summary>
		/// Recomputed on every read in the same yyyy-MM-dd form that Db.Banner uses for dates, and
		/// used to find today's a_bannerstats row.
		/// </summary>
		private static string Today { get { return DateTime.Now.ToString("yyyy-MM-dd"); } }

		[Fact]
		public void HomePageLinksToAdmin()
		{
			string strPage = new Site().Get("default.aspx");
			Assert.Contains("id=\"lblHeader\"", strPage);
			Assert.Contains("href=\"admin.aspx\"", strPage);
		}

		[Fact]
		public void ImageRedirectsToGifAndCountsTheViewInTodaysStatsRow()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			int nBanner = Db.Banner(nZone, nPos);
			string strUrl = "admentorserve.aspx?z=" + nZone + "&a=" + nPos + "&n=1";

			// A request without a type answers 302 to the banner's gif URL, and Location throws on
			// any other status.
			Assert.Equal("http://img.example/" + Db.Name(nBanner) + ".gif", new Site().Location(strUrl));
			Assert.Equal(1, Db.Int("select showcount from a_bannerstats where bannerid=? and datum=?", nBanner, Today));
			new Site().Location(strUrl);
			// The second view updates today's stats row instead of adding another, so the row
			// count stays 1 while showcount reaches 2.
			Assert.Equal(1, Db.Int("select count(*) from a_bannerstats where bannerid=?", nBanner));
			Assert.Equal(2, Db.Int("select showcount from a_bannerstats where bannerid=? and datum=?", nBanner, Today));
			// The banner's own showcount also rises, from the seeded 0 to 2.
			Assert.Equal(2, Db.Int("select showcount from a_banner where bannerid=?", nBanner));
		}

		[Fact]
		public void OnlyActiveBannersWithWeightAreChosen()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			// Each of these seven banners is excluded for one reason: it expired yesterday, starts
			// tomorrow, reached 3 of 3 clicks, reached 5 of 5 impressions, has weight 0, is in
			// another zone, or is in another position.
			Db.Banner(nZone, nPos, strTo: DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
			Db.Banner(nZone, nPos, strFrom: DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"));
			Db.Banner(nZone, nPos, nMaxClicks: 3, nClicks: 3);
			Db.Banner(nZone, nPos, nMaxImpressions: 5, nShows: 5);
			Db.Banner(nZone, nPos, nWeight: 0);
			Db.Banner(Db.Zone(), nPos);
			Db.Banner(nZone, Db.AdPos());
			int nActive = Db.Banner(nZone, nPos);
			string strGif = "http://img.example/" + Db.Name(nActive) + ".gif";

			// With a single eligible banner, every one of the eight draws must return it.
			for (int i = 0; i < 8; i++)
			{
				Assert.Equal(strGif, new Site().Location("admentorserve.aspx?z=" + nZone + "&a=" + nPos + "&n=1"));
			}
		}

		[Fact]
		public void WithNoActiveBannerThePositionsDefaultIsServed()
		{
			int nZone = Db.Zone();
			// Zone 0 makes Banner skip the a_banzone row, and position 0 ties it to no position,
			// so this banner is reachable only as the position's defaultbanner.
			int nDefault = Db.Banner(0, 0);
			int nPos = Db.AdPos(nDefault);
			// The position has a banner, but it is expired, so none is active.
			Db.Banner(nZone, nPos, strTo: "2001-01-01");

			Assert.Equal("http://img.example/" + Db.Name(nDefault) + ".gif", new Site().Location("admentorserve.aspx?z=" + nZone + "&a=" + nPos + "&n=1"));
			// Serving the default counts the show on the default banner.
			Assert.Equal(1, Db.Int("select showcount from a_banner where bannerid=?", nDefault));
		}

		[Fact]
		public void IFrameAndScriptShowTheClickLinkAndImage()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			// The apostrophe checks escaping: the script output must carry it as \' inside the
			// single-quoted document.write string.
			int nBanner = Db.Banner(nZone, nPos, strAlt: "Bob's");
			string strArgs = "z=" + nZone + "&a=" + nPos;
			string strClick = "/admentorserve.aspx?type=click&bannerid=" + nBanner;
			string strImg = "src=\"http://img.example/" + Db.Name(nBanner) + ".gif\"";

			string strFrame = new Site().Get("admentorserve.aspx?type=iframe&" + strArgs);
			Assert.StartsWith("<html><body><a href=\"http://127.0.0.1" + strClick, strFrame);
			Assert.Contains(strImg, strFrame);
			string strScript = new Site().Get("admentorserve.aspx?type=js&" + strArgs);
			Assert.StartsWith("document.write('<a href=\"http://127.0.0.1" + strClick, strScript);
			Assert.Contains(strImg + " alt=\"Bob\\'s\">');", strScript);
		}

		[Fact]
		public void HtmlBannerTagsAreReplacedAndItsClickGoesToTheEncryptedUrl()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			// Per the asserts below, ADM_RANDOM-5-3 becomes a number from 5 to 6, and ADM_CLICKURL
			// becomes a click link that hides its target in encurl.
			int nBanner = Db.Banner(nZone, nPos, strHtml: "<p>n=<ADM_RANDOM-5-3> <a href=\"<ADM_CLICKURL-http://target.example/x?a=1&b=2>\">go</a></p>");

			string strFrame = new Site().Get("admentorserve.aspx?type=iframe&z=" + nZone + "&a=" + nPos);
			Match m = Regex.Match(strFrame, "^<p>n=([0-9]+) <a href=\"(http://127.0.0.1/admentorserve.aspx\\?type=click&bannerid=" + nBanner + "&encurl=[^\"]+)\">go</a></p>$");
			Assert.True(m.Success, strFrame);
			Assert.InRange(int.Parse(m.Groups[1].Value), 5, 6);
			// The target appears only in encrypted form.
			Assert.DoesNotContain("target.example", strFrame);
			// Following the link redirects to the full target, with its a=1&b=2 query intact, and
			// counts one click.
			Assert.Equal("http://target.example/x?a=1&b=2", new Site().Location(m.Groups[2].Value));
			Assert.Equal(1, Db.Int("select clickcount from a_banner where bannerid=?", nBanner));

			string strScript = new Site().Get("admentorserve.aspx?type=js&z=" + nZone + "&a=" + nPos);
			// In script output, each tag opening is split as '<'+' inside the written string.
			Assert.Matches("^document.write\\('<'\\+'p>n=[56] <'\\+'a href=\"http://127.0.0.1/admentorserve.aspx\\?type=click&bannerid=" + nBanner + "&encurl=", strScript);
		}

		[Fact]
		public void HtmlBannerTagWithoutItsEndIsServedAsItIs()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			// An ADM tag with no closing > is left unreplaced.
			Db.Banner(nZone, nPos, strHtml: "<p>n=</p><ADM_RANDOM-1-5");
			Assert.Equal("<p>n=</p><ADM_RANDOM-1-5", new Site().Get("admentorserve.aspx?type=iframe&z=" + nZone + "&a=" + nPos));
		}

		[Fact]
		public void ClickThroughTheSessionCountsAndTracesIt()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			int nBanner = Db.Banner(nZone, nPos);
			// The click names the zone, position and n rather than a banner id, so the banner must
			// come from what this same session was served.
			string strArgs = "z=" + nZone + "&a=" + nPos + "&n=42";
			Site oBrowser = new Site();
			// This serve must precede the click and use the same Site, so the click is made with
			// the cookies this serve set.
			oBrowser.Location("admentorserve.aspx?" + strArgs);

			// The referer becomes the page column of the a_traceclicks row, and the client address
			// becomes ip.
			Assert.Equal("http://target.example/" + Db.Name(nBanner), oBrowser.Location("admentorserve.aspx?type=click&" + strArgs, "http://page.example/here"));
			Assert.Equal(1, Db.Int("select clickcount from a_banner where bannerid=?", nBanner));
			Assert.Equal(1, Db.Int("select clickcount from a_bannerstats where bannerid=? and datum=?", nBanner, Today));
			Assert.Equal(1, Db.Int("select count(*) from a_traceclicks where bannerid=? and page='http://page.example/here' and ip='127.0.0.1'", nBanner));
		}

		[Fact]
		public void ClickOnAnUnknownBannerGoesToSupport()
		{
			// An unknown banner id, and a z/a/n click with no earlier serve in the session, both
			// redirect to the support address.
			Assert.Equal("http://www.support.example/", new Site().Location("admentorserve.aspx?type=click&bannerid=-5"));
			Assert.Equal("http://www.support.example/", new Site().Location("admentorserve.aspx?type=click&z=1&a=1&n=999"));
		}
	}
}
