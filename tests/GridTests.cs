/*
 * Drives the advertisers, zones and ad positions screens, each a MentorGridExt. Add, Edit and
 * Delete post the grid's own buttons by their rendered names. Fields prefixes the posted field
 * names with the row, and RowOf finds a row by its first cell. The tests check the listed rows,
 * sign-ins with changed passwords, and deletes that are refused while banners still use a row.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace AdMentorNET.Tests
{
	/// <summary>The advertisers, zones and ad positions screens, each a MentorGridExt over its table.</summary>
	public class GridTests
	{
		private const string Grid = "ctl00$oDataGrid$";

		/// <summary>The grid's name for the row whose first cell is this text.</summary>
		private static string RowOf(string strPage, string strFirstCell)
		{
			// Within a row, the Edit button is named ctl00 and Delete is named ctl01. The lazy
			// match takes the first Edit after the cell text.
			Match m = Regex.Match(strPage, "<td>" + strFirstCell + "</td>.*?name=\"ctl00\\$oDataGrid\\$(ctl[0-9]+)\\$ctl00\" value=\"Edit\"", RegexOptions.Singleline);
			Assert.True(m.Success, strPage);
			// Example: a matched ctl03 gives "ctl00$oDataGrid$ctl03$".
			return Grid + m.Groups[1].Value + "$";
		}

		private static string[] Fields(string strRow, string[] astrFields)
		{
			string[] astrOut = (string[])astrFields.Clone();
			// Only even entries, the field names, get the row prefix. The odd entries are values
			// and stay as they are. Example: {"txtEditName","x"} with row R gives
			// {R+"txtEditName","x"}.
			for (int i = 0; i < astrOut.Length; i += 2) astrOut[i] = strRow + astrOut[i];
			return astrOut;
		}

		private static string Add(Site oSite, string strUrl, params string[] astrFields)
		{
			// Posts the header's New button. The new row goes in first, named ctl01 after the
			// header ctl00, and its Update button is ctl00.
			string strPage = oSite.Post(strUrl, oSite.Get(strUrl), Grid + "ctl00$ctl00");
			Assert.Contains("value=\"Update\"", strPage);
			return oSite.Post(strUrl, strPage, Grid + "ctl01$ctl00", Fields(Grid + "ctl01$", astrFields));
		}

		private static string Edit(Site oSite, string strUrl, string strFirstCell, params string[] astrFields)
		{
			string strPage = oSite.Get(strUrl);
			string strRow = RowOf(strPage, strFirstCell);
			strPage = oSite.Post(strUrl, strPage, strRow + "ctl00");
			// Once the row is open, the same button name holds Update instead of Edit.
			Assert.Contains("name=\"" + strRow + "ctl00\" value=\"Update\"", strPage);
			return oSite.Post(strUrl, strPage, strRow + "ctl00", Fields(strRow, astrFields));
		}

		private static string Delete(Site oSite, string strUrl, string strFirstCell)
		{
			string strPage = oSite.Get(strUrl);
			// The delete confirmation runs in the browser, so a direct post deletes at once.
			return oSite.Post(strUrl, strPage, RowOf(strPage, strFirstCell) + "ctl01");
		}

		[Fact]
		public void AdvertisersAreAddedEditedListedAndDeleted()
		{
			const string Url = "admin.aspx?what=user";
			string strName = Db.Unique("adv");
			Site oSite = Site.AsAdmin();
			string strPage = Add(oSite, Url, "txtEditFullName", strName + " full", "txtEditName", strName, "txtEditPwd", "pw",
				"txtEditEmailAddress", "a@example.org", "cbEditAdmin", "on");
			// The password is listed as ***, the admin box as Yes, and the two counts as 0.
			Assert.Contains("<td>" + strName + " full</td><td>" + strName + "</td><td>***</td><td>a@example.org</td><td>Yes</td><td>0</td><td>0</td>", strPage);
			Assert.Contains("AdMentor admin interface", new Site().Login(strName, "pw"));

			strPage = Edit(oSite, Url, strName + " full", "txtEditFullName", strName + " full", "txtEditName", strName, "txtEditPwd", "pw2",
				"txtEditEmailAddress", "b@example.org");
			// The admin box was not posted, so the user is saved as not admin.
			Assert.Contains("<td>" + strName + "</td><td>***</td><td>b@example.org</td><td>No</td>", strPage);
			// The new password is not stored as plain text.
			Assert.NotEqual("pw2", Db.Scalar("select pwd from a_users where name=?", strName));
			// An empty password box keeps the stored password, so pw2 still signs in.
			Edit(oSite, Url, strName + " full", "txtEditFullName", strName + " full", "txtEditName", strName, "txtEditPwd", "", "txtEditEmailAddress", "b@example.org");
			Assert.Contains("AdMentor admin interface", new Site().Login(strName, "pw2"));

			Assert.DoesNotContain(strName, Delete(oSite, Url, strName + " full"));
			Assert.Equal(0, Db.Int("select count(*) from a_users where name=?", strName));
		}

		[Fact]
		public void ZonesAreAddedEditedListedAndDeleted()
		{
			const string Url = "admin.aspx?what=zone";
			string strName = Db.Unique("zone");
			Site oSite = Site.AsAdmin();
			Assert.Contains("<td>" + strName + "</td><td>first</td><td>0</td><td>0</td>", Add(oSite, Url, "txtEditName", strName, "txtEditDescr", "first"));
			Assert.Contains("<td>" + strName + "2</td><td>second</td>", Edit(oSite, Url, strName, "txtEditName", strName + "2", "txtEditDescr", "second"));
			Assert.DoesNotContain(strName, Delete(oSite, Url, strName + "2"));
			Assert.Equal(0, Db.Int("select count(*) from a_zone where zonename like ?", strName + "%"));
		}

		[Fact]
		public void AdPositionsAreAddedWithTheirDefaultBannerEditedAndDeleted()
		{
			const string Url = "admin.aspx?what=adpos";
			int nDefault = Db.Banner(0, 0);
			string strName = Db.Unique("pos");
			Site oSite = Site.AsAdmin();
			// A new position's default banner starts at "(none)", value 0.
			Assert.Contains("<option selected=\"selected\" value=\"0\">(none)</option>", oSite.Post(Url, oSite.Get(Url), Grid + "ctl00$ctl00"));
			string strPage = Add(oSite, Url, "txtEditName", strName, "ddlEditDefaultBanner", nDefault.ToString());
			Assert.Contains("<td>" + strName + "</td><td>" + Db.Name(nDefault) + "</td><td>0</td><td>0</td>", strPage);
			int nPos = Db.Int("select adposid from a_adposition where name=?", strName);
			// A position with no banners of its own serves its default banner.
			Assert.Equal("http://img.example/" + Db.Name(nDefault) + ".gif", new Site().Location("admentorserve.aspx?z=" + Db.Zone() + "&a=" + nPos + "&n=1"));

			Assert.Contains("<td>" + strName + "</td><td>(none)</td>", Edit(oSite, Url, strName, "txtEditName", strName, "ddlEditDefaultBanner", "0"));
			Assert.DoesNotContain(strName, Delete(oSite, Url, strName));
			Assert.Equal(0, Db.Int("select count(*) from a_adposition where adposid=?", nPos));
		}

		[Fact]
		public void RowsThatBannersUseAreNotDeleted()
		{
			string strUser = Db.Unique("adv");
			int nUser = Db.User(strUser, "pw");
			int nZone = Db.Zone(), nPos = Db.AdPos();
			// The banner expired in 2001, so the rows it uses are held only by a non-active
			// banner.
			Db.Banner(nZone, nPos, nAdvertiser: nUser, strTo: "2001-01-01");
			Site oSite = Site.AsAdmin();

			Assert.Contains("<td>" + strUser + " full</td>", Delete(oSite, "admin.aspx?what=user", strUser + " full"));
			Assert.Equal(1, Db.Int("select count(*) from a_users where fldAuto=?", nUser));
			string strZone = (string)Db.Scalar("select zonename from a_zone where zoneid=?", nZone);
			// The refused zone stays listed with 0 active and 1 non-active banner.
			Assert.Contains("<td>" + strZone + "</td><td></td><td>0</td><td>1</td>", Delete(oSite, "admin.aspx?what=zone", strZone));
			string strPos = (string)Db.Scalar("select name from a_adposition where adposid=?", nPos);
			Assert.Contains("<td>" + strPos + "</td>", Delete(oSite, "admin.aspx?what=adpos", strPos));
			Assert.Equal(1, Db.Int("select count(*) from a_adposition where adposid=?", nPos));
		}

		[Fact]
		public void AdvertisersAreSentBackFromTheAdminScreens()
		{
			string strUser = Db.Unique("adv");
			Db.User(strUser, "pw");
			Site oSite = new Site();
			oSite.Login(strUser, "pw");
			foreach (string strWhat in new[] { "user", "zone", "adpos", "genhtml" })
			{
				// Each admin-only screen redirects an advertiser to /admin.aspx.
				Assert.Equal("/admin.aspx", oSite.Location("admin.aspx?what=" + strWhat));
			}
		}
	}
}
