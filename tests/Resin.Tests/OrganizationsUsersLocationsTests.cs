using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Xunit;

namespace Resin.Tests
{
	/// <summary>
	/// Organizations.aspx, Users.aspx and Locations.aspx driven as a user drives them.
	/// </summary>
	[Collection("site")]
	public class OrganizationsUsersLocationsTests
	{
		readonly SiteFixture site;
		public OrganizationsUsersLocationsTests(SiteFixture site) { this.site = site; }

		Browser Admin(string page)
		{
			Browser b = new Browser(site.BaseUrl).Login("admin", "admin");
			b.Get(site.BaseUrl + page);
			return b;
		}

		/// <summary>The grid row holding the text.</summary>
		internal static string Row(Browser b, string text)
		{
			foreach (Match m in Regex.Matches(b.Html, "<tr[^>]*>.*?</tr>", RegexOptions.Singleline))
				if (m.Value.Contains(text))
					return m.Value;
			throw new Exception("no row " + text + " in " + b.Url);
		}

		/// <summary>The postback target of the link with the text, in the row holding rowText or in the page.</summary>
		internal static string Link(Browser b, string rowText, string linkText)
		{
			Match m = Regex.Match(rowText == null ? b.Html : Row(b, rowText), "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"?>" + linkText + "</a>");
			if (!m.Success)
				throw new Exception("no link " + linkText + " in " + b.Url);
			return m.Groups[1].Value;
		}

		internal static string Field(Browser b, string rowText, string id)
		{
			return Regex.Match(Row(b, rowText), "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
		}

		/// <summary>
		/// Posts the form with each list's selected option by its value, then the given fields.
		/// </summary>
		internal static string Submit(Browser b, params string[] nameValues)
		{
			List<string> all = new List<string>();
			foreach (Match m in Regex.Matches(b.Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
			{
				Match o = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
				if (o.Success)
					all.AddRange(new[] { m.Groups[1].Value, HttpUtility.HtmlDecode(o.Groups[1].Value) });
			}
			all.AddRange(nameValues);
			return b.Submit(all.ToArray());
		}

		internal static string PostBack(Browser b, string target, params string[] nameValues)
		{
			List<string> all = new List<string> { "__EVENTTARGET", target, "__EVENTARGUMENT", "" };
			all.AddRange(nameValues);
			return Submit(b, all.ToArray());
		}

		int Count(string sql, params object[] nameValues)
		{
			return Convert.ToInt32(site.Scalar(sql, nameValues));
		}

		int AddLocation(string name, int organizationId, int countyId = 4)
		{
			return Convert.ToInt32(site.Scalar("INSERT INTO Location (name, locationTypeId, countyId, isActive, dataEntryOrganizationId, resourceOwnerOrganizationId) VALUES (@n, 3, @c, 1, @o, @o); SELECT SCOPE_IDENTITY();", "@n", name, "@o", organizationId, "@c", countyId));
		}

		int AddOrganization(string name)
		{
			return Convert.ToInt32(site.Scalar("INSERT INTO Organization (name) VALUES (@n); SELECT SCOPE_IDENTITY();", "@n", name));
		}

		// Organizations

		[Fact]
		public void OrganizationIsAddedAndEditedInTheGrid()
		{
			Browser b = Admin("Organizations.aspx");
			b.Submit("addNewButton", "Add new");
			PostBack(b, Link(b, "save new", "save new"), Field(b, "save new", "name"), "0 Grid Org", Field(b, "save new", "isResourceOwner"), "False");
			Assert.Contains("0 Grid Org", Row(b, "0 Grid Org"));
			Assert.Equal(1, Count("SELECT COUNT(*) FROM Organization WHERE name = '0 Grid Org' AND isResourceOwner = 0"));
			PostBack(b, Link(b, "0 Grid Org", "edit"));
			PostBack(b, Link(b, "update", "update"), Field(b, "update", "name"), "0 Grid Org Renamed");
			Assert.Contains("0 Grid Org Renamed", b.Html);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM Organization WHERE name = '0 Grid Org Renamed'"));
		}

		[Fact]
		public void OrganizationIsAddedAndEditedInTheDetailPanel()
		{
			Browser b = Admin("Organizations.aspx");
			b.Submit("id", "", "name", "0 Panel Org", "isDataEnterer", "False", "Button1", "Save");
			Assert.Contains("False", Row(b, "0 Panel Org"));
			PostBack(b, Link(b, "0 Panel Org", "edit below"));
			Assert.Contains("Edit Organization", b.Html);
			b.Submit("name", "0 Panel Org Renamed", "Button1", "Save");
			Assert.Contains("edit below", Row(b, "0 Panel Org Renamed"));
			Assert.Equal(1, Count("SELECT COUNT(*) FROM Organization WHERE name = '0 Panel Org Renamed' AND isDataEnterer = 0"));
		}

		[Fact]
		public void OrganizationIsDeleted()
		{
			AddOrganization("0 Doomed Org");
			Browser b = Admin("Organizations.aspx");
			PostBack(b, Link(b, "0 Doomed Org", "delete"));
			Assert.DoesNotContain("0 Doomed Org", b.Html);
			Assert.Equal(0, Count("SELECT COUNT(*) FROM Organization WHERE name = '0 Doomed Org'"));
		}

		[Fact]
		public void OrganizationListPages()
		{
			for (int i = 0; i < 11; i++)
				AddOrganization("zz Paged Org " + i.ToString("00"));
			Browser b = Admin("Organizations.aspx");
			Assert.DoesNotContain("zz Paged Org 10", b.Html);
			PostBack(b, Link(b, null, "2"));
			Assert.Contains("zz Paged Org 10", b.Html);
		}

		[Fact]
		public void OrganizationMistakesShowTheirMessages()
		{
			Browser b = Admin("Organizations.aspx");
			b.Submit("addNewButton", "Add new");
			PostBack(b, Link(b, "save new", "save new"), Field(b, "save new", "name"), "State Emergency Management Agency");
			Assert.Contains("ERROR: A record already exists with the same primary key", b.Html);
			b.Get("Organizations.aspx");
			PostBack(b, Link(b, "State Emergency Management Agency", "delete"));
			Assert.Contains("ERROR: Cannot delete this Organization as it is referenced by at least one location.", b.Html);
		}

		// Users

		string[] NewUser(string credName, params string[] more)
		{
			List<string> f = new List<string> { "name", credName + " Person", "credName", credName, "credPass", "pw", "credPass2", "pw", "organizationId", "1", "Button1", "Save" };
			f.AddRange(more);
			return f.ToArray();
		}

		[Fact]
		public void AdminAddsUserWithRolesAndPassword()
		{
			Browser b = Admin("Users.aspx");
			b.Submit("addNewButton", "Add new user");
			Submit(b, NewUser("newmanager", "email", "nm@example.org", "roleId", "1003", "outputRoleId", "1009"));
			Assert.Contains("ResponseDirector", Row(b, "newmanager Person"));
			Assert.Equal(4, Count("SELECT COUNT(*) FROM XrefUserRole x JOIN [User] u ON u.id = x.userId WHERE u.credName = 'newmanager' AND x.roleId IN (1003, 1004, 1009, 1010)"));
			Assert.EndsWith("/manager/default.aspx", new Browser(site.BaseUrl).Login("newmanager", "pw").Url);
		}

		[Fact]
		public void EditingUserWithBlankPasswordKeepsIt()
		{
			site.AddUser("edited", "old", 1004);
			Browser b = Admin("Users.aspx");
			PostBack(b, Link(b, "edited Person", "edit"));
			Assert.Contains("value=\"edited\"", b.Html);
			Submit(b, "telephone", "555-0199", "Button1", "Save");
			Assert.Contains("555-0199", Row(b, "edited Person"));
			Assert.EndsWith("/dataentry/default.aspx", new Browser(site.BaseUrl).Login("edited", "old").Url);
		}

		[Fact]
		public void DeactivatedUserLeavesTheListAndCannotSignIn()
		{
			site.AddUser("leaving", "pw", 1004);
			Browser b = Admin("Users.aspx");
			PostBack(b, Link(b, "leaving Person", "deactivate"));
			Assert.DoesNotContain("leaving Person", b.Html);
			Assert.Equal(0, Count("SELECT COUNT(*) FROM [User] WHERE credName = 'leaving' AND isActiveRecord = 1"));
			Assert.EndsWith("/login.aspx", new Browser(site.BaseUrl).Login("leaving", "pw").Url);
		}

		[Fact]
		public void UserFormMistakesShowTheirMessages()
		{
			Browser b = Admin("Users.aspx");
			b.Submit("addNewButton", "Add new user");
			Submit(b, NewUser("", "name", "", "credPass2", "other"));
			Assert.Contains("Please enter the user", b.Html);
			Assert.Contains("Please enter a user name.", b.Html);
			Assert.Contains("The password does not match the password typed again.", b.Html);
			Submit(b, NewUser("admin"));
			Assert.Contains("ERROR: That username already exists. Please choose another.", b.Html);
		}

		[Fact]
		public void DataManagerSeesOnlyTheirOrganization()
		{
			int org = AddOrganization("Manager Org");
			int manager = site.AddUser("orgmanager", "pw", 1003, 1004, 1010);
			site.Scalar("UPDATE [User] SET organizationId = @o WHERE id = @id", "@o", org, "@id", manager);
			AddLocation("Manager Org Shelter", org);
			Browser b = new Browser(site.BaseUrl).Login("orgmanager", "pw");
			b.Get("../Users.aspx");
			Assert.Contains("orgmanager Person", b.Html);
			Assert.DoesNotContain("Administrator", b.Html);
			Assert.DoesNotContain(">Organization<", b.Html);
			b.Submit("addNewButton", "Add new user");
			Assert.DoesNotContain("name=\"roleId\"", b.Html);
			Submit(b, NewUser("orgenterer", "organizationId", org.ToString()));
			Assert.Contains("DataEnterer", Row(b, "orgenterer Person"));
			b.Get("Locations.aspx");
			Assert.Contains("Locations for Manager Org", b.Html);
			Assert.Contains("Manager Org Shelter", b.Html);
			Assert.DoesNotContain("Boston General Hospital", b.Html);
			Submit(b, "reportButton", "Location report");
			Assert.EndsWith("/analysis/LocationList.aspx", b.Url);
		}

		// Locations

		[Fact]
		public void LocationIsAddedEditedAndDeleted()
		{
			Browser b = Admin("Locations.aspx");
			Submit(b, "addNewButton", "Add new location");
			Submit(b, "name", "Added Shelter", "locationTypeId", "3", "countyId", "3", "resourceOwnerOrganizationId", "1", "isActive", "True", "Button1", "Save");
			Assert.Contains("Norfolk", Row(b, "Added Shelter"));
			PostBack(b, Link(b, "Added Shelter", "edit"));
			Assert.Contains("value=\"Added Shelter\"", b.Html);
			Submit(b, "contactName", "Shelter Chief", "Button1", "Save");
			Assert.Contains("Shelter Chief", Row(b, "Added Shelter"));
			PostBack(b, Link(b, "Added Shelter", "delete"));
			Assert.DoesNotContain("Added Shelter", b.Html);
			Assert.Equal(0, Count("SELECT COUNT(*) FROM Location WHERE name = 'Added Shelter'"));
		}

		[Fact]
		public void LocationsFilterPageAndSort()
		{
			for (int i = 0; i < 11; i++)
				AddLocation("zz Listed Shelter " + i.ToString("00"), 1, 2);
			Browser b = Admin("Locations.aspx");
			Submit(b, "locationTypeIdFilter", "2", "filterButton", "Filter");
			Assert.Contains("Cambridge Fire Station 1", b.Html);
			Assert.DoesNotContain("Boston General Hospital", b.Html);
			Submit(b, "locationTypeIdFilter", "3", "countyIdFilter", "2", "filterButton", "Filter");
			Assert.Contains("zz Listed Shelter 00", b.Html);
			Assert.DoesNotContain("zz Listed Shelter 10", b.Html);
			PostBack(b, Link(b, null, "2"));
			Assert.Contains("zz Listed Shelter 10", b.Html);
			Submit(b, "resultsPerPage", "-1", "filterButton", "Filter");
			Assert.Contains("zz Listed Shelter 00", b.Html);
			Assert.Contains("zz Listed Shelter 10", b.Html);
			PostBack(b, Link(b, null, "Name"));
			Assert.True(b.Html.IndexOf("zz Listed Shelter 10") < b.Html.IndexOf("zz Listed Shelter 00"));
		}

		[Fact]
		public void InventoryAndSendEmailGoWhereTheCodeSends()
		{
			Browser b = Admin("Locations.aspx");
			string check = Field(b, "Cambridge Fire Station 1", "emailLocationId");
			Submit(b, check, Browser.Attr(Regex.Match(Row(b, "Cambridge Fire Station 1"), "<input[^>]*emailLocationId[^>]*>").Value, "value"), "sendEmailButton", "x");
			Assert.EndsWith("/admin/SendEmail.aspx", b.Url);
			Assert.Contains("Cambridge Fire Station 1", b.Html);
			b.Get("../Locations.aspx");
			PostBack(b, Link(b, "Cambridge Fire Station 1", "inventory"));
			Assert.EndsWith("/dataentry/ResourceTypesByLocation2.aspx", b.Url);
		}

		[Fact]
		public void LocationMistakesShowTheirMessages()
		{
			int used = AddLocation("Stocked Shelter", 1);
			site.Scalar("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, 6, 1002, 40)", "@l", used);
			Browser b = Admin("Locations.aspx");
			Submit(b, "resultsPerPage", "-1", "filterButton", "Filter");
			PostBack(b, Link(b, "Stocked Shelter", "delete"));
			Assert.Contains("ERROR: Cannot delete this Location as it is used by at least one inventory record.", b.Html);
			Submit(b, "addNewButton", "Add new location");
			Submit(b, "name", "Stocked Shelter", "locationTypeId", "3", "isActive", "True", "Button1", "Save");
			Assert.Contains("ERROR: A record already exists with the same primary key", b.Html);
		}
	}

	/// <summary>
	/// The site with the address finder turned off, so that the coordinates come from the zip code.
	/// </summary>
	public class NoEsriSiteFixture : SiteFixture
	{
		public NoEsriSiteFixture()
		{
			string config = Path.Combine(RunDir, "www", "Web.config");
			File.WriteAllText(config, File.ReadAllText(config).Replace("key=\"useEsri\" value=\"true\"", "key=\"useEsri\" value=\"false\""));
			Thread.Sleep(3000);
			new Browser(BaseUrl).Get("login.aspx");
		}
	}

	public class LocationCoordinatesByZipTests : IClassFixture<NoEsriSiteFixture>
	{
		readonly NoEsriSiteFixture site;
		public LocationCoordinatesByZipTests(NoEsriSiteFixture site) { this.site = site; }

		[Fact]
		public void ZipCodeGivesTheCoordinatesAndIsRequired()
		{
			Browser b = new Browser(site.BaseUrl).Login("admin", "admin");
			b.Get("../Locations.aspx");
			OrganizationsUsersLocationsTests.Submit(b, "addNewButton", "Add new location");
			OrganizationsUsersLocationsTests.Submit(b, "zipCode", "", "getCoordsButton", "Get coordinates");
			Assert.Contains("Please provide a Zip code.", b.Html);
			OrganizationsUsersLocationsTests.Submit(b, "zipCode", "02139", "getCoordsButton", "Get coordinates");
			Assert.Contains("value=\"42.3647\"", b.Html);
			Assert.Contains("value=\"-71.1042\"", b.Html);
		}
	}
}
