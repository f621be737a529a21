/*
 * Drives admin.aspx over HTTP through the Site and Db test helpers. The tests check the login and
 * logout flow, the menus for admins and advertisers, and the clicks log filtered by owner. They
 * also check that the generated HTML serves and clicks through to the same banner, and that My
 * account saves changes.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace AdMentorNET.Tests
{
	/// <summary>admin.aspx: login, the menu, and the screens of the admin shell.</summary>
	public class AdminTests
	{
		[Fact]
		public void LoginShowsTheAdminMenuAndLogoutSignsOut()
		{
			Site oSite = new Site();
			// With nobody signed in, a screen URL shows the login form instead.
			Assert.Contains("name=\"ctl00$txtLogin\"", oSite.Get("admin.aspx?what=banner"));
			string strPage = oSite.Login("admin", "admin");
			Assert.Contains("AdMentor admin interface", strPage);
			Assert.Contains("href=\"admin.aspx?what=user\">Advertisers", strPage);
			Assert.Contains("href=\"admin.aspx?what=genhtml\"", strPage);

			// Follows the logout redirect and expects the login form again. A later screen URL
			// still shows the form.
			Assert.Contains("name=\"ctl00$txtLogin\"", oSite.Get(oSite.Location("admin.aspx?what=logout")));
			Assert.Contains("name=\"ctl00$txtLogin\"", oSite.Get("admin.aspx?what=clickslog"));
		}

		[Fact]
		public void WrongPasswordStaysOnTheLogin()
		{
			Site oSite = new Site();
			string strPage = oSite.Login("admin", "not-the-password");
			Assert.Contains("Wrong login name or password.", strPage);
			Assert.Contains("name=\"ctl00$txtLogin\"", oSite.Get("admin.aspx"));
		}

		[Fact]
		public void AdvertiserMenuHasNoAdminScreens()
		{
			// Db.Unique gives a fresh name, so repeated runs do not clash with existing users.
			string strName = Db.Unique("adv");
			Db.User(strName, "pw");
			string strPage = new Site().Login(strName, "pw");
			Assert.Contains("href=\"admin.aspx?what=banner\"", strPage);
			Assert.DoesNotContain("what=user", strPage);
			Assert.DoesNotContain("what=genhtml", strPage);
		}

		[Fact]
		public void ClicksLogShowsAllClicksToAdminsAndOwnClicksToAdvertisers()
		{
			string strName = Db.Unique("adv");
			int nUser = Db.User(strName, "pw");
			int nZone = Db.Zone(), nPos = Db.AdPos();
			int nOwn = Db.Banner(nZone, nPos, nAdvertiser: nUser);
			int nOther = Db.Banner(Db.Zone(), nPos);
			// The second argument is expected to appear in the log as the page the click came
			// from.
			new Site().Location("admentorserve.aspx?type=click&bannerid=" + nOwn, "http://page.example/own");
			new Site().Location("admentorserve.aspx?type=click&bannerid=" + nOther, "http://page.example/other");

			string strAdmin = Site.AsAdmin().Get("admin.aspx?what=clickslog");
			// An admin sees the row cells in order: banner name, source page, client address.
			Assert.Contains("<td>" + Db.Name(nOwn) + "</td><td>http://page.example/own</td><td>127.0.0.1</td>", strAdmin);
			Assert.Contains(Db.Name(nOther), strAdmin);
			Site oAdv = new Site();
			oAdv.Login(strName, "pw");
			string strAdv = oAdv.Get("admin.aspx?what=clickslog");
			Assert.Contains(Db.Name(nOwn), strAdv);
			// An advertiser's log leaves out banners they do not own.
			Assert.DoesNotContain(Db.Name(nOther), strAdv);
		}

		[Fact]
		public void GeneratedHtmlServesAndClicksTheSameBanner()
		{
			int nZone = Db.Zone(), nPos = Db.AdPos();
			int nBanner = Db.Banner(nZone, nPos);
			Site oSite = Site.AsAdmin();
			string strPage = oSite.Get("admin.aspx?what=genhtml");
			// Posts the generate button with one zone and the position selected. The output is
			// HTML-decoded because the snippets are shown inside text boxes.
			strPage = WebUtility.HtmlDecode(oSite.Post("admin.aspx?what=genhtml", strPage, "ctl00$btnGenerate", "ctl00$lbZones", nZone.ToString(), "ctl00$ddlAdPos", nPos.ToString()));

			// Group 1 is the whole click URL, and group 2 is the z, a and n arguments that the
			// image, iframe and script snippets must share.
			Match m = Regex.Match(strPage, "<a href=\"(http://127.0.0.1/admentorserve.aspx\\?type=click&(z=" + nZone + "&a=" + nPos + "&n=[0-9]+))\" target=\"_top\"><img src=\"http://127.0.0.1/admentorserve.aspx\\?\\2\" border=\"0\"></a>");
			Assert.True(m.Success, strPage);
			Assert.Contains("<iframe src=\"http://127.0.0.1/admentorserve.aspx?type=iframe&" + m.Groups[2].Value + "\"", strPage);
			Assert.Contains("<script type=\"text/javascript\" src=\"http://127.0.0.1/admentorserve.aspx?type=js&" + m.Groups[2].Value + "\"></script>", strPage);

			Site oVisitor = new Site();
			// A fresh visitor asks for the image URL and is redirected to the banner's gif. The
			// click URL then leads to that same banner's target.
			Assert.Equal("http://img.example/" + Db.Name(nBanner) + ".gif", oVisitor.Location("http://127.0.0.1/admentorserve.aspx?" + m.Groups[2].Value));
			Assert.Equal("http://target.example/" + Db.Name(nBanner), oVisitor.Location(m.Groups[1].Value));
		}

		[Fact]
		public void MyAccountSavesNameEmailAndPassword()
		{
			string strName = Db.Unique("adv");
			int nUser = Db.User(strName, "old");
			Site oSite = new Site();
			oSite.Login(strName, "old");
			string strPage = oSite.Get("admin.aspx?what=myaccount");
			// Db.User is expected to seed the full name as the login name plus " full".
			Assert.Contains("value=\"" + strName + " full\"", strPage);
			oSite.Post("admin.aspx?what=myaccount", strPage, "ctl00$btnSave",
				"ctl00$txtFullName", "New Name", "ctl00$txtEmailAddress", "new@example.org", "ctl00$txtPassword", "new");

			Assert.Equal("New Name", Db.Scalar("select fullname from a_users where fldAuto=?", nUser));
			Assert.Equal("new@example.org", Db.Scalar("select emailaddress from a_users where fldAuto=?", nUser));
			// After the save, the old password is refused and the new one signs in.
			Assert.Contains("Wrong login name or password.", new Site().Login(strName, "old"));
			Assert.Contains("AdMentor admin interface", new Site().Login(strName, "new"));
		}
	}
}
