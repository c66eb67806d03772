/*
 * Checks sign-in, sign-out and where each role lands, against the one site the "site" collection
 * fixture starts and shares. Each test uses a new Browser, so its cookies and session are its own.
 */
using Xunit;

namespace Resin.Tests
{
	[Collection("site")]
	public class SignInTests
	{
		readonly SiteFixture site;
		public SignInTests(SiteFixture site) { this.site = site; }

		[Fact]
		public void RootGoesToLoginAndTheAdminLandsOnItsHomePage()
		{
			Browser b = new Browser(site.BaseUrl);
			// An empty path resolves to BaseUrl itself, so this requests the site root.
			b.Get("");
			Assert.EndsWith("/login.aspx", b.Url);
			b.Login("admin", "admin");
			Assert.EndsWith("/admin/home.aspx", b.Url);
			Assert.Contains("Administrator", b.Html);
			b.Get("analysis/LocationList.aspx");
			// Finds the anchor whose id ends in homeLink on another page and follows its href,
			// which must lead the admin back home.
			b.Get(Browser.Attr(System.Text.RegularExpressions.Regex.Match(b.Html, "<a[^>]*id=\"[^\"]*homeLink\"[^>]*>").Value, "href"));
			Assert.EndsWith("/admin/home.aspx", b.Url);
		}

		[Fact]
		public void WrongPasswordShowsLoginFailed()
		{
			Browser b = new Browser(site.BaseUrl).Login("admin", "nope");
			Assert.EndsWith("/login.aspx", b.Url);
			Assert.Contains("Login Failed. Please try again.", b.Html);
		}

		[Fact]
		public void SignOutEndsTheSession()
		{
			Browser b = new Browser(site.BaseUrl).Login("admin", "admin");
			b.Get("logout.aspx");
			Assert.EndsWith("/login.aspx", b.Url);
			// With the session ended, the admin page must send the browser back to the login page.
			b.Get("admin/home.aspx");
			Assert.EndsWith("/login.aspx", b.Url);
		}

		[Theory]
		[InlineData("manager1", 1003, "/manager/default.aspx")]
		[InlineData("enterer1", 1004, "/dataentry/default.aspx")]
		[InlineData("planner1", 1008, "/common/Reports.aspx")]
		public void EachRoleLandsOnItsHomePage(string user, int roleId, string home)
		{
			// Each case adds a differently named user to organization 1, so the cases don't
			// collide in the shared database.
			site.AddUser(user, "secret", 1, roleId);
			Browser b = new Browser(site.BaseUrl).Login(user, "secret");
			Assert.EndsWith(home, b.Url);
			b.Get("logout.aspx");
			Assert.EndsWith("/login.aspx", b.Url);
		}
	}
}
