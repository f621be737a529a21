/*
 * Drives the banners screen as an admin and as an advertiser. It adds regular and HTML banners,
 * edits, deletes, filters by zone and sorts. It also checks what the view banner page shows.
 * Fields are posted under the control names that the page renders, and the results are checked in
 * the HTML and in the database.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace AdMentorNET.Tests
{
	/// <summary>The banners, view banner and statistics screens.</summary>
	public class BannerTests
	{
		private const string Url = "admin.aspx?what=banner";
		/// <summary>
		/// The first data row after the header, which is the row an added banner is edited in.
		/// </summary>
		private const string Row = "ctl00$oDataGrid$ctl01$";
		/// <summary>
		/// These tests post this header button as Update once a row is open.
		/// </summary>
		private const string Update = "ctl00$oDataGrid$ctl00$ctl00";

		private static string RowButton(string strPage, string strBannerName, string strButton)
		{
			// The pattern finds the banner's link text and then the nearest later button with the
			// given caption, named ctl00 or ctl01 within its row. Singleline lets the lazy .*?
			// span line breaks.
			Match m = Regex.Match(strPage, ">" + strBannerName + "</a>.*?name=\"(ctl00\\$oDataGrid\\$ctl[0-9]+\\$ctl0[01])\" value=\"" + strButton + "\"", RegexOptions.Singleline);
			Assert.True(m.Success, strPage);
			return m.Groups[1].Value;
		}

		[Fact]
		public void AdminAddsARegularBannerThatIsListedAndServed()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			string strName = Db.Unique("reg");
			Site oSite = Site.AsAdmin();
			// The first header button opens a regular banner for adding.
			string strPage = oSite.Post(Url, oSite.Get(Url), "ctl00$oDataGrid$ctl00$ctl00");
			Assert.Contains("Add banner", strPage);
			// The valid-to year is expected to default to one year ahead.
			Assert.Contains("<option selected=\"selected\" value=\"" + DateTime.Now.AddYears(1).Year + "\">", strPage);
			strPage = oSite.Post(Url, strPage, Update, Row + "txtEditName", strName, Row + "txtEditRedirUrl", "http://target.example/" + strName,
				Row + "txtEditGifUrl", "http://img.example/" + strName + ".gif", Row + "txtEditWeight", "2", Row + "lbEditAdPosition", nPos.ToString(),
				Row + "txtEditMaxClicks", "0", Row + "txtEditMaxImpressions", "0", Row + "lbEditZones", nZone.ToString());

			Assert.Contains(">" + strName + "</a>", strPage);
			// With n=1, a new visitor asking for this zone and position is redirected to the new
			// banner's gif.
			Assert.Equal("http://img.example/" + strName + ".gif", new Site().Location("admentorserve.aspx?z=" + nZone + "&a=" + nPos + "&n=1"));
		}

		[Fact]
		public void AdminAddsAnHtmlBannerThatIsServedWithItsCode()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			string strName = Db.Unique("html");
			Site oSite = Site.AsAdmin();
			// The second header button opens an HTML banner, whose form has a code box and no gif
			// URL box.
			string strPage = oSite.Post(Url, oSite.Get(Url), "ctl00$oDataGrid$ctl00$ctl01");
			Assert.Contains("txtEditHTMLCode", strPage);
			Assert.DoesNotContain("txtEditGifUrl", strPage);
			oSite.Post(Url, strPage, Update, Row + "txtEditName", strName, Row + "txtEditHTMLCode", "<i>" + strName + "</i> <ADM_CLICKURL-http://x.example/>",
				Row + "txtEditWeight", "1", Row + "lbEditAdPosition", nPos.ToString(), Row + "txtEditMaxImpressions", "0", Row + "lbEditZones", nZone.ToString());

			// HTML code with an ADM_CLICKURL tag is saved with cantrackclicks set to 1.
			Assert.Equal(1, Db.Int("select cantrackclicks from a_banner where name=?", strName));
			// When served, the tag is replaced by a click URL on this host.
			Assert.StartsWith("<i>" + strName + "</i> http://127.0.0.1/admentorserve.aspx?type=click", new Site().Get("admentorserve.aspx?type=iframe&z=" + nZone + "&a=" + nPos));
		}

		[Fact]
		public void EditShowsTheBannersZonesSelectedAndSavesChanges()
		{
			int nZone = Db.Zone(), nOtherZone = Db.Zone(), nPos = Db.AdPos();
			int nBanner = Db.Banner(nZone, nPos);
			Site oSite = Site.AsAdmin();
			string strPage = oSite.Get(Url);
			strPage = oSite.Post(Url, strPage, RowButton(strPage, Db.Name(nBanner), "Edit"));
			Assert.Contains("<option selected=\"selected\" value=\"" + nZone + "\">", strPage);
			Assert.Contains("<option value=\"" + nOtherZone + "\">", strPage);

			string strName = Db.Unique("edited");
			oSite.Post(Url, strPage, Update, Row + "txtEditName", strName, Row + "txtEditWeight", "7", Row + "lbEditZones", nOtherZone.ToString());
			Assert.Equal(7, Db.Int("select weight from a_banner where bannerid=? and name=?", nBanner, strName));
			// The dates that Db.Banner set, yesterday and one year from now, must survive an edit
			// that does not post them.
			Assert.Equal(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + " " + DateTime.Now.AddYears(1).ToString("yyyy-MM-dd"),
				Db.Scalar("select concat(validfromdate, ' ', validtodate) from a_banner where bannerid=?", nBanner));
			// Posting only the other zone moves the banner there.
			Assert.Equal(nOtherZone, Db.Int("select zoneid from a_banzone where bannerid=?", nBanner));
		}

		[Fact]
		public void DeleteRemovesTheBannerAndItsRows()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			int nBanner = Db.Banner(nZone, nPos);
			// Records a click first, so a_traceclicks holds a row that the delete must remove too.
			new Site().Location("admentorserve.aspx?type=click&bannerid=" + nBanner);
			Site oSite = Site.AsAdmin();
			string strPage = oSite.Get(Url);
			strPage = oSite.Post(Url, strPage, RowButton(strPage, Db.Name(nBanner), "Delete"));

			Assert.DoesNotContain("bid=" + nBanner + "\"", strPage);
			Assert.Equal(0, Db.Int("select count(*) from a_banner where bannerid=?", nBanner));
			Assert.Equal(0, Db.Int("select count(*) from a_banzone where bannerid=?", nBanner));
			Assert.Equal(0, Db.Int("select count(*) from a_traceclicks where bannerid=?", nBanner));
			Assert.Equal(0, Db.Int("select count(*) from a_bannerstats where bannerid=?", nBanner));
		}

		[Fact]
		public void FilterByZoneSortByWeightBothWaysThenByShows()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			int nLight = Db.Banner(nZone, nPos, nWeight: 1, nShows: 5), nHeavy = Db.Banner(nZone, nPos, nWeight: 9, nShows: 1);
			int nElsewhere = Db.Banner(Db.Zone(), nPos);
			Site oSite = Site.AsAdmin();
			// Filters to one zone with active banners only, so the banner in the other zone is
			// left out.
			string strPage = oSite.Post(Url, oSite.Get(Url), "ctl00$Button1", "ctl00$lbFilterZones", nZone.ToString(), "ctl00$lblActiveStatus", "Active");
			Assert.DoesNotContain(Db.Name(nElsewhere), strPage);

			// Posts the weight header link with no button. The first click sorts by weight
			// ascending (1 before 9), and the second click reverses it.
			strPage = oSite.Post(Url, strPage, null, "ctl00$lbFilterZones", nZone.ToString(), "ctl00$lblActiveStatus", "Active", "__EVENTTARGET", "ctl00$oDataGrid$ctl00$ctl04");
			Assert.True(strPage.IndexOf(Db.Name(nLight)) < strPage.IndexOf(Db.Name(nHeavy)), strPage);
			strPage = oSite.Post(Url, strPage, null, "ctl00$lbFilterZones", nZone.ToString(), "ctl00$lblActiveStatus", "Active", "__EVENTTARGET", "ctl00$oDataGrid$ctl00$ctl04");
			Assert.True(strPage.IndexOf(Db.Name(nHeavy)) < strPage.IndexOf(Db.Name(nLight)), strPage);
			// Sorting by shows puts heavy, with 1 show, before light, with 5.
			strPage = oSite.Post(Url, strPage, null, "ctl00$lbFilterZones", nZone.ToString(), "ctl00$lblActiveStatus", "Active", "__EVENTTARGET", "ctl00$oDataGrid$ctl00$ctl05");
			Assert.True(strPage.IndexOf(Db.Name(nHeavy)) < strPage.IndexOf(Db.Name(nLight)), strPage);
		}

		[Fact]
		public void AdvertiserSeesOnlyOwnBannersWithoutButtons()
		{
			string strUser = Db.Unique("adv");
			int nUser = Db.User(strUser, "pw");
			int nZone = Db.Zone(), nPos = Db.AdPos();
			int nOwn = Db.Banner(nZone, nPos, nAdvertiser: nUser), nOther = Db.Banner(nZone, nPos);
			Site oSite = new Site();
			oSite.Login(strUser, "pw");
			string strPage = oSite.Get(Url);

			Assert.Contains(">" + Db.Name(nOwn) + "</a>", strPage);
			Assert.DoesNotContain(Db.Name(nOther), strPage);
			Assert.DoesNotContain("value=\"Edit\"", strPage);
			// An advertiser gets neither the Edit buttons nor New banner.
			Assert.DoesNotContain("value=\"New banner\"", strPage);
		}

		[Fact]
		public void ViewBannerShowsItsFiguresPreviewAndTracedClicks()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			int nBanner = Db.Banner(nZone, nPos, nShows: 8);
			new Site().Location("admentorserve.aspx?type=click&bannerid=" + nBanner, "http://page.example/viewed");
			string strPage = Site.AsAdmin().Get("admin.aspx?what=viewbanner&bid=" + nBanner);

			Assert.Contains(">" + DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd") + "</span>", strPage);
			Assert.Contains("id=\"ctl00_lblExposures\">8</span>", strPage);
			Assert.Contains("id=\"ctl00_lblClicks\">1</span>", strPage);
			// One click over 8 exposures is shown as 1:8.
			Assert.Contains("id=\"ctl00_lblRatio\">1:8</span>", strPage);
			Assert.Contains("href=\"http://target.example/" + Db.Name(nBanner) + "\"", strPage);
			Assert.Contains("<img src=\"http://img.example/" + Db.Name(nBanner) + ".gif\"", strPage);
			Assert.Contains("<td>http://page.example/viewed</td><td>127.0.0.1</td>", strPage);
		}
	}
}
