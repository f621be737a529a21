/*
 * Checks the admin statistics screen by seeding a_bannerstats rows for a banner in a fresh zone,
 * then posting the stats form filtered to that zone so other tests' rows stay out of the figures.
 * Each test logs in, gets the page and posts it back with a report button; a later post reuses the
 * returned page, so choices made earlier carry over. Per the asserts, the default range counts the
 * rows from today and three days ago but not the one from thirty days ago.
 */
using System;
using System.Globalization;
using Xunit;

namespace AdMentorNET.Tests
{
	/// <summary>The statistics screen: its three reports over known a_bannerstats rows.</summary>
	public class StatsTests
	{
		private const string Url = "admin.aspx?what=stats";

		/// <summary>
		/// The date nDaysAgo days before now, in the same form as the datum column.
		/// </summary>
		private static string Day(int nDaysAgo) { return DateTime.Now.AddDays(-nDaysAgo).ToString("yyyy-MM-dd"); }

		/// <summary>A banner alone in a new zone, with shows and clicks today, three days ago and long ago.</summary>
		private static int BannerWithStats(out int nZone, int nAdvertiser = 1)
		{
			nZone = Db.Zone();
			int nBanner = Db.Banner(nZone, Db.AdPos(), nAdvertiser: nAdvertiser);
			// One multi-row insert seeds three rows: today 5 shows and 1 click, three days ago 3
			// and 1, thirty days ago 100 and 9.
			Db.Insert("insert into a_bannerstats(bannerid, datum, showcount, clickcount) values(?, ?, 5, 1), (?, ?, 3, 1), (?, ?, 100, 9)",
				nBanner, Day(0), nBanner, Day(3), nBanner, Day(30));
			return nBanner;
		}

		private static string Report(Site oSite, string strButton, int nZone)
		{
			// Selects the zone in the filter listbox and clicks the named report button.
			return oSite.Post(Url, oSite.Get(Url), strButton, "ctl00$lbFilterZones", nZone.ToString());
		}

		[Fact]
		public void TotalsSumTheLastWeekWithAFooter()
		{
			int nZone;
			int nBanner = BannerWithStats(out nZone);
			string strPage = Report(Site.AsAdmin(), "ctl00$Button1", nZone);

			Assert.Contains("<td>" + Db.Name(nBanner) + "</td><td>", strPage);
			// Only the first two rows fall in range: 5+3=8 shows, 1+1=2 clicks, and 8/2 gives the
			// ratio 1:4.
			Assert.Contains("<td>8</td><td>2</td><td>1:4</td>", strPage);
			Assert.Contains("<td><b>TOTAL</b></td><td>&nbsp;</td><td><b>8</b></td><td><b>2</b></td><td><b>1:4</b></td>", strPage);
		}

		[Fact]
		public void PerDayAndPerDayBannerListTheDays()
		{
			int nZone;
			int nBanner = BannerWithStats(out nZone);
			Site oSite = Site.AsAdmin();

			string strPage = Report(oSite, "ctl00$Button2", nZone);
			Assert.Contains("Per day/banner</span>", strPage);
			Assert.Contains("<td>" + Day(0) + "</td><td>" + Db.Name(nBanner) + "</td>", strPage);
			Assert.Contains("<td>" + Day(3) + "</td><td>" + Db.Name(nBanner) + "</td>", strPage);

			strPage = Report(oSite, "ctl00$Button3", nZone);
			Assert.Contains("<td>" + Day(3) + "</td><td>3</td><td>1</td>", strPage);
			Assert.Contains("<td>" + Day(0) + "</td><td>5</td><td>1</td>", strPage);
			// The thirty-day-old row is outside the default range.
			Assert.DoesNotContain(Day(30), strPage);
		}

		[Fact]
		public void AChosenStartDateHoldsForTheNextReport()
		{
			int nZone;
			BannerWithStats(out nZone);
			DateTime dtStart = DateTime.Now.AddDays(-40);
			Site oSite = Site.AsAdmin();
			// The start is set 40 days back as year, English month name and day, which brings the
			// thirty-day row with its 100 shows into range.
			string strPage = oSite.Post(Url, oSite.Get(Url), "ctl00$Button3", "ctl00$lbFilterZones", nZone.ToString(), "ctl00$ddlYearStart", dtStart.Year.ToString(),
				"ctl00$ddlMonthStart", dtStart.ToString("MMMM", CultureInfo.InvariantCulture), "ctl00$ddlDayStart", dtStart.Day.ToString());
			Assert.Contains("<td>" + Day(30) + "</td><td>100</td>", strPage);

			// Posting the returned page, not a fresh Get, keeps the chosen start, so the totals
			// become 100+5+3=108.
			strPage = oSite.Post(Url, strPage, "ctl00$Button1", "ctl00$lbFilterZones", nZone.ToString());
			Assert.Contains("<td><b>TOTAL</b></td><td>&nbsp;</td><td><b>108</b></td>", strPage);
		}

		[Fact]
		public void TotalsSortByTheClickedColumn()
		{
			int nZone = Db.Zone();
			// Both the positions (pa before pb) and the banners (prefixed a and b below) order the
			// first banner before the second.
			int nFirst = Db.Banner(nZone, Db.Insert("insert into a_adposition(name, defaultbanner) values(?, 0)", Db.Unique("pa")));
			int nSecond = Db.Banner(nZone, Db.Insert("insert into a_adposition(name, defaultbanner) values(?, 0)", Db.Unique("pb")));
			Db.Scalar("update a_banner set name=concat(?, name) where bannerid=?", "a", nFirst);
			Db.Scalar("update a_banner set name=concat(?, name) where bannerid=?", "b", nSecond);
			Site oSite = Site.AsAdmin();
			string strPage = Report(oSite, "ctl00$Button1", nZone);

			foreach (string strColumn in new[] { "ctl00", "ctl01" })
			{
				// Each pass posts a header click for one of the first two columns, and in both
				// sorts the first banner must appear before the second.
				strPage = oSite.Post(Url, strPage, null, "ctl00$lbFilterZones", nZone.ToString(), "__EVENTTARGET", "ctl00$oDataGrid$ctl00$" + strColumn);
				Assert.True(strPage.IndexOf(Db.Name(nFirst)) < strPage.IndexOf(Db.Name(nSecond)), strPage);
			}
		}

		[Fact]
		public void AdvertiserStatisticsHoldOnlyOwnBanners()
		{
			string strUser = Db.Unique("adv");
			int nZone;
			// The user is created as a non-admin advertiser who owns only this banner, while the
			// other banner keeps the default advertiser 1.
			int nOwn = BannerWithStats(out nZone, Db.User(strUser, "pw"));
			int nOther = Db.Banner(nZone, Db.AdPos());
			Site oSite = new Site();
			oSite.Login(strUser, "pw");
			string strPage = oSite.Get(Url);

			Assert.Contains("<td>" + Db.Name(nOwn) + "</td>", strPage);
			Assert.DoesNotContain(Db.Name(nOther), strPage);
			// The totals are the own banner's 8 shows and 2 clicks, and the Get with no post
			// already shows them.
			Assert.Contains("<td><b>8</b></td><td><b>2</b></td>", strPage);
		}
	}
}
