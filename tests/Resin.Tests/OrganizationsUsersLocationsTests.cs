/*
 * Drives the Organizations, Users and Locations pages through a Browser the way a person would,
 * then checks both the returned HTML and the database rows behind it. Tests set up their own rows,
 * either directly in SQL through AddOrganization, AddLocation and site.AddUser, or by filling in
 * the pages. Links and fields are looked up on the page the Browser holds after its previous step,
 * so the order of Get, Submit and PostBack calls inside a test matters. A second class uses a
 * fixture that sets USE_ESRI=false, so the location form's coordinates come from a zip code.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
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

		/// <summary>
		/// Inserts straight into Location with locationTypeId 3 and the given organization as both
		/// data-entry and resource owner. SCOPE_IDENTITY in the same batch returns the new id as a
		/// decimal, which Convert.ToInt32 turns into an int. countyId is 4 unless a caller passes
		/// another, as LocationsFilterPageAndSort does with 2.
		/// </summary>
		int AddLocation(string name, int organizationId, int countyId = 4)
		{
			return Convert.ToInt32(site.Scalar("INSERT INTO Location (name, locationTypeId, countyId, isActive, dataEntryOrganizationId, resourceOwnerOrganizationId) VALUES (@n, 3, @c, 1, @o, @o); SELECT SCOPE_IDENTITY();", "@n", name, "@o", organizationId, "@c", countyId));
		}

		/// <summary>
		/// Same pattern with only the name set; the id is returned so a test can point a user or a
		/// location at the new organization.
		/// </summary>
		int AddOrganization(string name)
		{
			return Convert.ToInt32(site.Scalar("INSERT INTO Organization (name) VALUES (@n); SELECT SCOPE_IDENTITY();", "@n", name));
		}

		// Organizations

		[Fact]
		public void OrganizationIsAddedAndEditedInTheGrid()
		{
			Browser b = site.Admin("Organizations.aspx");
			b.Submit("addNewButton", "Add new");
			// The new row's name and isResourceOwner controls and its save new link are all found
			// by that row's text, so they exist only after the Add new submit above.
			b.PostBack(b.Link("save new", "save new"), "", b.Field("name", "save new"), "0 Grid Org", b.Field("isResourceOwner", "save new"), "False");
			Assert.Contains("0 Grid Org", b.Row("0 Grid Org"));
			Assert.Equal(1, site.Count("SELECT COUNT(*) FROM Organization WHERE name = '0 Grid Org' AND isResourceOwner = 0"));
			// The update link and inputs appear only once the row is in edit mode, so edit must be
			// posted before update.
			b.PostBack(b.Link("edit", "0 Grid Org"));
			b.PostBack(b.Link("update", "update"), "", b.Field("name", "update"), "0 Grid Org Renamed");
			Assert.Contains("0 Grid Org Renamed", b.Html);
			Assert.Equal(1, site.Count("SELECT COUNT(*) FROM Organization WHERE name = '0 Grid Org Renamed'"));
		}

		[Fact]
		public void OrganizationIsAddedAndEditedInTheDetailPanel()
		{
			Browser b = site.Admin("Organizations.aspx");
			// An empty id with the detail panel's Save is expected to create a new organization;
			// isDataEnterer False then shows in its grid row.
			b.Submit("id", "", "name", "0 Panel Org", "isDataEnterer", "False", "Button1", "Save");
			Assert.Contains("False", b.Row("0 Panel Org"));
			b.PostBack(b.Link("edit below", "0 Panel Org"));
			Assert.Contains("Edit Organization", b.Html);
			// Only the name is sent on this save; the count below expects isDataEnterer to keep
			// the False stored by the add.
			b.Submit("name", "0 Panel Org Renamed", "Button1", "Save");
			Assert.Contains("edit below", b.Row("0 Panel Org Renamed"));
			Assert.Equal(1, site.Count("SELECT COUNT(*) FROM Organization WHERE name = '0 Panel Org Renamed' AND isDataEnterer = 0"));
		}

		[Fact]
		public void OrganizationIsDeleted()
		{
			// Made in SQL so the delete link exists without going through the add form.
			AddOrganization("0 Doomed Org");
			Browser b = site.Admin("Organizations.aspx");
			b.PostBack(b.Link("delete", "0 Doomed Org"));
			Assert.DoesNotContain("0 Doomed Org", b.Html);
			Assert.Equal(0, site.Count("SELECT COUNT(*) FROM Organization WHERE name = '0 Doomed Org'"));
		}

		[Fact]
		public void OrganizationListPages()
		{
			// Padding gives 00 to 10, so no name is a prefix of another: an unpadded "zz Paged Org
			// 1" would also be found inside "zz Paged Org 10".
			for (int i = 0; i < 11; i++)
				AddOrganization("zz Paged Org " + i.ToString("00"));
			Browser b = site.Admin("Organizations.aspx");
			// Of the eleven names, the one ending 10 is expected off the first page and on page 2
			// once its pager link is posted.
			Assert.DoesNotContain("zz Paged Org 10", b.Html);
			b.PostBack(b.Link("2"));
			Assert.Contains("zz Paged Org 10", b.Html);
		}

		[Fact]
		public void OrganizationMistakesShowTheirMessages()
		{
			Browser b = site.Admin("Organizations.aspx");
			b.Submit("addNewButton", "Add new");
			// The test expects this name to be in Organization already, so saving it again fails
			// with the primary key message.
			b.PostBack(b.Link("save new", "save new"), "", b.Field("name", "save new"), "State Emergency Management Agency");
			Assert.Contains("ERROR: A record already exists with the same primary key", b.Html);
			// a failed edit saved again under a free name renames the organization
			AddOrganization("0 Retried Org");
			// Get loads the page again, leaving the failed insert behind, so the new row has an
			// edit link to post.
			b.Get("Organizations.aspx");
			b.PostBack(b.Link("edit", "0 Retried Org"));
			b.PostBack(b.Link("update", "update"), "", b.Field("name", "update"), "State Emergency Management Agency");
			Assert.Contains("ERROR: A record already exists with the same primary key", b.Html);
			// Posting update again after the failure is expected to rename the same row: the old
			// name is gone and the new one is there once.
			b.PostBack(b.Link("update", "update"), "", b.Field("name", "update"), "0 Retried Org Renamed");
			Assert.Equal(0, site.Count("SELECT COUNT(*) FROM Organization WHERE name = '0 Retried Org'"));
			Assert.Equal(1, site.Count("SELECT COUNT(*) FROM Organization WHERE name = '0 Retried Org Renamed'"));
			b.Get("Organizations.aspx");
			// Deleting this organization is expected to be refused because at least one location
			// refers to it.
			b.PostBack(b.Link("delete", "State Emergency Management Agency"));
			Assert.Contains("ERROR: Cannot delete this Organization as it is referenced by at least one location.", b.Html);
		}

		// Users

		string[] NewUser(string credName, params string[] more)
		{
			// Default form fields for a new user in name/value pairs. The pairs in more come after
			// them, so a field named again, such as name in UserFormMistakesShowTheirMessages,
			// appears twice; the tests expect the later value to be what the form receives.
			List<string> f = new List<string> { "name", credName + " Person", "credName", credName, "credPass", "pw", "credPass2", "pw", "organizationId", "1", "Button1", "Save" };
			f.AddRange(more);
			return f.ToArray();
		}

		[Fact]
		public void AdminAddsUserWithRolesAndPassword()
		{
			Browser b = site.Admin("Users.aspx");
			b.Submit("addNewButton", "Add new user");
			// Only roleId 1003 and outputRoleId 1009 are picked, yet the count below expects four
			// role links among 1003, 1004, 1009 and 1010, so saving adds roles beyond the two
			// chosen.
			b.Submit(NewUser("newmanager", "email", "nm@example.org", "roleId", "1003", "outputRoleId", "1009"));
			Assert.Contains("ResponseDirector", b.Row("newmanager Person"));
			Assert.Equal(4, site.Count("SELECT COUNT(*) FROM XrefUserRole x JOIN [User] u ON u.id = x.userId WHERE u.credName = 'newmanager' AND x.roleId IN (1003, 1004, 1009, 1010)"));
			// A fresh Browser signs in as the new user; the URL it ends on shows where sign-in
			// sends that user's roles.
			Assert.EndsWith("/manager/default.aspx", new Browser(site.BaseUrl).Login("newmanager", "pw").Url);

			// With no input role chosen, the user has output roles only and lands on the reports.
			b.Submit("addNewButton", "Add new user");
			b.Submit(NewUser("newviewer", "roleId", null, "outputRoleId", "1010"));
			Assert.Equal(0, site.Count("SELECT COUNT(*) FROM XrefUserRole x JOIN [User] u ON u.id = x.userId JOIN Role r ON r.id = x.roleId WHERE u.credName = 'newviewer' AND r.type = 'input'"));
			Assert.EndsWith("/common/Reports.aspx", new Browser(site.BaseUrl).Login("newviewer", "pw").Url);
		}

		[Fact]
		public void EditingUserWithBlankPasswordKeepsIt()
		{
			// The user's password is old. The edit below sends no credPass, and signing in with
			// old afterwards shows that a blank password leaves it unchanged.
			site.AddUser("edited", "old", 1, 1004);
			Browser b = site.Admin("Users.aspx");
			b.PostBack(b.Link("edit", "edited Person"));
			// The edit form is expected to come back filled in with the user's credName.
			Assert.Contains("value=\"edited\"", b.Html);
			b.Submit("telephone", "555-0199", "Button1", "Save");
			Assert.Contains("555-0199", b.Row("edited Person"));
			Assert.EndsWith("/dataentry/default.aspx", new Browser(site.BaseUrl).Login("edited", "old").Url);
		}

		[Fact]
		public void DeactivatedUserLeavesTheListAndCannotSignIn()
		{
			site.AddUser("leaving", "pw", 1, 1004);
			Browser b = site.Admin("Users.aspx");
			// Deactivating is expected to clear isActiveRecord rather than delete the row, and to
			// hide the user from the list.
			b.PostBack(b.Link("deactivate", "leaving Person"));
			Assert.DoesNotContain("leaving Person", b.Html);
			Assert.Equal(0, site.Count("SELECT COUNT(*) FROM [User] WHERE credName = 'leaving' AND isActiveRecord = 1"));
			// A refused sign-in is expected to stay on login.aspx.
			Assert.EndsWith("/login.aspx", new Browser(site.BaseUrl).Login("leaving", "pw").Url);
		}

		[Fact]
		public void UserFormMistakesShowTheirMessages()
		{
			Browser b = site.Admin("Users.aspx");
			b.Submit("addNewButton", "Add new user");
			// Empty credName, the name overridden with an empty one, and credPass2 differing from
			// credPass, so all three messages below are expected at once.
			b.Submit(NewUser("", "name", "", "credPass2", "other"));
			Assert.Contains("Please enter the user", b.Html);
			Assert.Contains("Please enter a user name.", b.Html);
			Assert.Contains("The password does not match the password typed again.", b.Html);
			// The username admin is the account the tests sign in with, so it already exists.
			b.Submit(NewUser("admin"));
			Assert.Contains("ERROR: That username already exists. Please choose another.", b.Html);
		}

		[Fact]
		public void DataManagerSeesOnlyTheirOrganization()
		{
			int org = AddOrganization("Manager Org");
			int manager = site.AddUser("orgmanager", "pw", 1, 1003, 1004, 1010);
			// The user is moved into the new organization before signing in for the first time, so
			// every page below is seen from that organization.
			site.Scalar("UPDATE [User] SET organizationId = @o WHERE id = @id", "@o", org, "@id", manager);
			AddLocation("Manager Org Shelter", org);
			Browser b = new Browser(site.BaseUrl).Login("orgmanager", "pw");
			b.Get("../Users.aspx");
			Assert.Contains("orgmanager Person", b.Html);
			// A manager's list is expected to show neither the Administrator role nor an
			// Organization column.
			Assert.DoesNotContain("Administrator", b.Html);
			Assert.DoesNotContain(">Organization<", b.Html);
			b.Submit("addNewButton", "Add new user");
			// A manager's add form is expected to offer no roleId input.
			Assert.DoesNotContain("name=\"roleId\"", b.Html);
			b.Submit(NewUser("orgenterer", "organizationId", org.ToString()));
			Assert.Contains("DataEnterer", b.Row("orgenterer Person"));
			b.Get("Locations.aspx");
			Assert.Contains("Locations for Manager Org", b.Html);
			Assert.Contains("Manager Org Shelter", b.Html);
			// The organization is new and has only the shelter added above, so any other location,
			// such as this one, must be hidden.
			Assert.DoesNotContain("Boston General Hospital", b.Html);
			b.Submit("reportButton", "Location report");
			Assert.EndsWith("/analysis/LocationList.aspx", b.Url);
		}

		// Locations

		[Fact]
		public void LocationIsAddedEditedAndDeleted()
		{
			Browser b = site.Admin("Locations.aspx");
			b.Submit("addNewButton", "Add new location");
			// Saved with county 3, which the new row is expected to show as Norfolk.
			b.Submit("name", "Added Shelter", "locationTypeId", "3", "countyId", "3", "resourceOwnerOrganizationId", "1", "isActive", "True", "Button1", "Save");
			Assert.Contains("Norfolk", b.Row("Added Shelter"));
			b.PostBack(b.Link("edit", "Added Shelter"));
			Assert.Contains("value=\"Added Shelter\"", b.Html);
			b.Submit("contactName", "Shelter Chief", "Button1", "Save");
			Assert.Contains("Shelter Chief", b.Row("Added Shelter"));
			b.PostBack(b.Link("delete", "Added Shelter"));
			Assert.DoesNotContain("Added Shelter", b.Html);
			Assert.Equal(0, site.Count("SELECT COUNT(*) FROM Location WHERE name = 'Added Shelter'"));
		}

		[Fact]
		public void LocationsFilterPageAndSort()
		{
			for (int i = 0; i < 11; i++)
				AddLocation("zz Listed Shelter " + i.ToString("00"), 1, 2);
			Browser b = site.Admin("Locations.aspx");
			// Filtering by location type 2 is expected to show a location of that type and hide
			// one of another type.
			b.Submit("locationTypeIdFilter", "2", "filterButton", "Filter");
			Assert.Contains("Cambridge Fire Station 1", b.Html);
			Assert.DoesNotContain("Boston General Hospital", b.Html);
			// Type 3 and county 2 match the eleven shelters made above, which do not fit on one
			// page.
			b.Submit("locationTypeIdFilter", "3", "countyIdFilter", "2", "filterButton", "Filter");
			Assert.Contains("zz Listed Shelter 00", b.Html);
			Assert.DoesNotContain("zz Listed Shelter 10", b.Html);
			b.PostBack(b.Link("2"));
			Assert.Contains("zz Listed Shelter 10", b.Html);
			// A resultsPerPage of -1 is expected to put all eleven shelters on one page.
			b.Submit("resultsPerPage", "-1", "filterButton", "Filter");
			Assert.Contains("zz Listed Shelter 00", b.Html);
			Assert.Contains("zz Listed Shelter 10", b.Html);
			b.PostBack(b.Link("Name"));
			// After posting the Name header link the shelter ending 10 is expected before the one
			// ending 00, which is descending name order.
			Assert.True(b.Html.IndexOf("zz Listed Shelter 10") < b.Html.IndexOf("zz Listed Shelter 00"));
		}

		[Fact]
		public void InventoryAndSendEmailGoWhereTheCodeSends()
		{
			Browser b = site.Admin("Locations.aspx");
			string check = b.Field("emailLocationId", "Cambridge Fire Station 1");
			// Submits the Cambridge row's emailLocationId checkbox with the value attribute of
			// that same input, taken from the row's HTML by the regex and Browser.Attr.
			b.Submit(check, Browser.Attr(Regex.Match(b.Row("Cambridge Fire Station 1"), "<input[^>]*emailLocationId[^>]*>").Value, "value"), "sendEmailButton", "x");
			Assert.EndsWith("/admin/SendEmail.aspx", b.Url);
			Assert.Contains("Cambridge Fire Station 1", b.Html);
			b.Get("../Locations.aspx");
			// After SendEmail the list is loaded again, so the inventory link is looked up on a
			// fresh Locations page.
			b.PostBack(b.Link("inventory", "Cambridge Fire Station 1"));
			Assert.EndsWith("/dataentry/ResourceTypesByLocation2.aspx", b.Url);
		}

		[Fact]
		public void LocationMistakesShowTheirMessages()
		{
			int used = AddLocation("Stocked Shelter", 1);
			// An inventory row on the new location makes its delete fail with the message below.
			site.Scalar("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, 6, 1002, 40)", "@l", used);
			Browser b = site.Admin("Locations.aspx");
			// All rows on one page, so the Stocked Shelter row and its delete link are present
			// whatever page it would sort onto.
			b.Submit("resultsPerPage", "-1", "filterButton", "Filter");
			b.PostBack(b.Link("delete", "Stocked Shelter"));
			Assert.Contains("ERROR: Cannot delete this Location as it is used by at least one inventory record.", b.Html);
			b.Submit("addNewButton", "Add new location");
			// Adding a location named like an existing one is expected to fail with the primary
			// key message.
			b.Submit("name", "Stocked Shelter", "locationTypeId", "3", "isActive", "True", "Button1", "Save");
			Assert.Contains("ERROR: A record already exists with the same primary key", b.Html);
		}
	}

	/// <summary>
	/// The site with the address finder turned off, so that the coordinates come from the zip code.
	/// </summary>
	public class NoEsriSiteFixture : SiteFixture
	{
		/// <summary>
		/// Sets USE_ESRI=false for the site this fixture runs, which is what makes the location
		/// form take coordinates from the zip code.
		/// </summary>
		protected override string ExtraEnvironment { get { return "USE_ESRI=false"; } }
	}

	/// <summary>
	/// IClassFixture gives this class its own NoEsriSiteFixture, shared by its tests and separate
	/// from the site collection's fixture.
	/// </summary>
	public class LocationCoordinatesByZipTests : IClassFixture<NoEsriSiteFixture>
	{
		readonly NoEsriSiteFixture site;
		public LocationCoordinatesByZipTests(NoEsriSiteFixture site) { this.site = site; }

		[Fact]
		public void ZipCodeGivesTheCoordinatesAndIsRequired()
		{
			Browser b = new Browser(site.BaseUrl).Login("admin", "admin");
			b.Get("../Locations.aspx");
			b.Submit("addNewButton", "Add new location");
			// An empty zip code is expected to be refused with a message instead of coordinates.
			b.Submit("zipCode", "", "getCoordsButton", "Get coordinates");
			Assert.Contains("Please provide a Zip code.", b.Html);
			// Zip 02139 is expected to fill in latitude 42.3647 and longitude -71.1042 as the
			// form's input values.
			b.Submit("zipCode", "02139", "getCoordsButton", "Get coordinates");
			Assert.Contains("value=\"42.3647\"", b.Html);
			Assert.Contains("value=\"-71.1042\"", b.Html);
		}
	}
}
