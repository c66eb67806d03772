/*
 * Checks the reports list and each analysis report against inventory that Setup writes once into
 * rows shared by every test of the class. Aggregate and Radius open a report page, move choices
 * into its DoubleLists with one Choose postback each, then submit with any extra field pairs and
 * return the page as text from Browser.Text. The tests then match that text against expected
 * phrases and numbers. Each test signs in the admin, the viewer or the enterer through a fresh
 * Browser.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Resin.Tests
{
	/// <summary>
	/// The reports list and the analysis reports, on inventory the tests enter at two locations
	/// of their own in two counties of their own (populations 100,000 and 300,000), near 10N 10E:
	/// Ambulances (resource 4, Vehicles) 3 at Alpha (6.8 miles from 10N 10E) and 5 at Beta.
	/// The viewer is an output-only ResponseDirector of Alpha's organization; the enterer has only
	/// the DataEnterer role.
	/// </summary>
	[Collection("site")]
	public class ReportsTests
	{
		readonly SiteFixture site;
		/// <summary>
		/// Static so the rows from Setup and their names and ids outlive the instance, since xUnit
		/// makes a new instance for every test.
		/// </summary>
		static string tag, viewer, alpha, beta, closed, depot;
		static int countyA, countyB, locA, locB;

		public ReportsTests(SiteFixture site)
		{
			this.site = site;
			// Setup assigns tag on its last line, so if it throws partway tag stays null and the
			// next test's constructor runs it again.
			if (tag == null)
				Setup();
		}

		void Setup()
		{
			string t = Guid.NewGuid().ToString("N").Substring(0, 6);
			alpha = "Alpha Hospital " + t; beta = "Beta Hospital " + t; closed = "Closed Hospital " + t; depot = "Depot " + t;
			site.Scalar("INSERT INTO LocationType (name) VALUES (@n)", "@n", depot);
			int lt = Id("LocationType", depot);
			// The depot location type is linked to resource 4, which gives the depot column its
			// checks in the assignments report.
			site.Scalar("INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (@lt, 4)", "@lt", lt);
			countyA = County("Alpha" + t, 100000);
			countyB = County("Beta" + t, 300000);
			site.Scalar("INSERT INTO Organization (name) VALUES (@n)", "@n", "Rpt Org " + t);
			int org = Id("Organization", "Rpt Org " + t);
			// Latitude is always 10.0, so only longitude sets the distance from 10N 10E: Beta at
			// 11.0 lies about 68 miles east, and the inactive Closed location is in Alpha's county
			// and organization.
			locA = Location(alpha, lt, countyA, 10.1, true, org);
			// Beta belongs to organization 1, not the report organization, so the viewer does not
			// see it in the location list.
			locB = Location(beta, lt, countyB, 11.0, true, 1);
			Location(closed, lt, countyA, 10.2, false, org);
			site.Scalar("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value, dateEntered) VALUES (@l, 4, 1001, 3, GETDATE())", "@l", locA);
			site.Scalar("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value, dateEntered) VALUES (@l, 4, 1001, 5, GETDATE())", "@l", locB);
			viewer = "viewer" + t;
			// The viewer and the enterer both belong to the report organization and differ only in
			// role, 1009 against 1004.
			site.AddUser(viewer, "pw", org, 1009);
			site.AddUser("enterer" + t, "pw", org, 1004);
			tag = t;
		}

		int Id(string table, string name)
		{
			// The table name goes into the SQL in brackets; callers pass only fixed table names.
			return Convert.ToInt32(site.Scalar("SELECT id FROM [" + table + "] WHERE name = @n", "@n", name));
		}

		int County(string name, int population)
		{
			// Each county sits at latitude 10, longitude 10; its id is read back by name, which
			// the tag keeps unique.
			site.Scalar("INSERT INTO County (name, code, stateId, population, latitude, longitude) VALUES (@n, '99999', 1, @p, 10, 10)", "@n", name, "@p", population);
			return Id("County", name);
		}

		int Location(string name, int type, int county, double longitude, bool active, int org)
		{
			site.Scalar("INSERT INTO Location (name, locationTypeId, address, countyId, latitude, longitude, isActive, dataEntryOrganizationId, resourceOwnerOrganizationId) "
				+ "VALUES (@n, @t, '1 Main St', @c, 10.0, @lo, @a, @o, @o)", "@n", name, "@t", type, "@c", county, "@lo", longitude, "@a", active ? 1 : 0, "@o", org);
			return Id("Location", name);
		}

		Browser Admin() { return new Browser(site.BaseUrl).Login("admin", "admin"); }
		Browser Viewer() { return new Browser(site.BaseUrl).Login(viewer, "pw"); }

		/// <summary>Moves one item of a DoubleList to its chosen list, as its ">" button does.</summary>
		static void Choose(Browser b, string list, string value)
		{
			// The button value includes its spaces, as the page renders it.
			b.Submit(list + "$availableListBox", value, list + "$addToChosenButton", "  >  ");
		}

		/// <summary>Opens an aggregate report, chooses Vehicles and the two counties, and submits.</summary>
		string Aggregate(Browser b, string page, params string[] fields)
		{
			b.Get(site.BaseUrl + "analysis/" + page);
			Choose(b, "iapc$resourceTypeDoubleList", "2");
			Choose(b, "iapc$countyDoubleList", countyA.ToString());
			Choose(b, "iapc$countyDoubleList", countyB.ToString());
			// The caller's pairs come first, then the submit button and its text; with two caller
			// pairs the array holds six items.
			string[] all = new string[fields.Length + 2];
			fields.CopyTo(all, 0);
			all[fields.Length] = "iapc$submitButton";
			all[fields.Length + 1] = "View report";
			return Browser.Text(b.Submit(all));
		}

		string Radius(Browser b, params string[] fields)
		{
			b.Get(site.BaseUrl + "analysis/InventoryWithinRadius.aspx");
			Choose(b, "resourceDoubleList", "4");
			Choose(b, "countyDoubleList", countyA.ToString());
			Choose(b, "countyDoubleList", countyB.ToString());
			// Same layout as Aggregate, using this page's own submitButton name.
			string[] all = new string[fields.Length + 2];
			fields.CopyTo(all, 0);
			all[fields.Length] = "submitButton";
			all[fields.Length + 1] = "View report";
			return Browser.Text(b.Submit(all));
		}

		[Fact]
		public void ReportsListShowsWhatTheRoleMaySeeAndTheAdminChangesWhoMay()
		{
			Browser v = Viewer();
			// The viewer is expected to land on the reports list after sign-in.
			Assert.EndsWith("common/Reports.aspx", v.Url);
			Assert.Contains("href=\"/analysis/LocationList.aspx?reporttype=excel\"", v.Html);
			Assert.Contains(">Inventory within Radius<", v.Html);
			Assert.DoesNotContain(">Resource List<", v.Html);
			Assert.DoesNotContain(">Inventory Aggregate per Capita<", v.Html);
			Assert.DoesNotContain(">edit<", v.Html);

			// A user with no output role has no reports link and is sent away from the analysis pages.
			Browser e = new Browser(site.BaseUrl).Login("enterer" + tag, "pw");
			// The enterer is expected to land under dataentry/ with no link to the reports list.
			Assert.Contains("dataentry/", e.Url);
			Assert.DoesNotContain("common/Reports.aspx", e.Html);
			e.Get("/analysis/InventoryAggregateByCounty.aspx");
			// Opening an analysis page without an output role is expected to end on login.aspx.
			Assert.Contains("login.aspx", e.Url);

			Browser a = Admin();
			a.Get("/common/Reports.aspx");
			Assert.Contains(">Resource List<", a.Html);
			string edit = a.Link("edit", ">Inventory Aggregate per Capita<");
			// The first post opens the row for editing; the second post of the same link sends the
			// new minimum role and category, which the test expects to save them.
			a.PostBack(edit);
			try
			{
				a.PostBack(edit, "", a.Field("minimumRoleId"), "1009", a.Field("reportCategoryId"), "2");
				Assert.Equal(1009, Convert.ToInt32(site.Scalar("SELECT minimumRoleId FROM Report WHERE fileName = 'InventoryAggregatePerCapita.aspx'")));
				Assert.Contains(">ResponseDirector<", a.Row(">Inventory Aggregate per Capita<"));
				v.Get("/common/Reports.aspx");
				Assert.Contains(">Inventory Aggregate per Capita<", v.Html);
			}
			finally
			{
				// Puts minimumRoleId back to 1008 even when an assertion above fails, so that a
				// later run of this test finds the viewer unable to see the report again.
				site.Scalar("UPDATE Report SET minimumRoleId = 1008 WHERE fileName = 'InventoryAggregatePerCapita.aspx'");
			}
		}

		[Fact]
		public void LocationListShowsAllToTheAdminAndOwnActiveLocationsToOthers()
		{
			// The admin is expected to see every location, including the inactive one; the viewer
			// only active ones of their own organization.
			string all = Admin().Get("/analysis/LocationList.aspx");
			Assert.Contains(alpha, all);
			Assert.Contains(beta, all);
			Assert.Contains(closed, all);
			string own = Viewer().Get("/analysis/LocationList.aspx");
			Assert.Contains(alpha, own);
			Assert.DoesNotContain(beta, own);
			Assert.DoesNotContain(closed, own);
		}

		[Fact]
		public void LocationReportShowsTheInventoryOfTheChosenLocationsAsHtmlAndExcel()
		{
			Browser a = Admin();
			a.Get("/analysis/LocationList.aspx");
			string boxA = a.Field("locationId", alpha);
			string boxB = a.Field("locationId", beta);
			// Both checkboxes are ticked and the report is expected to list each location with its
			// Ambulances quantity: 3 at Alpha, then 5 at Beta.
			string report = Browser.Text(a.Submit(boxA, "on", boxB, "on", "viewReportButton", "View report"));
			Assert.Contains("LocationReport.aspx", a.Url);
			Assert.Matches(alpha + " .*Vehicles Quantity Ambulances \\(ea\\) 3 .*" + beta + " .*Ambulances \\(ea\\) 5 ", report);

			Browser v = Viewer();
			v.Get("/analysis/LocationList.aspx?reporttype=excel");
			boxA = v.Field("locationId", alpha);
			// CheckBox1 is expected to add EmergencyData=true to the URL of the Excel report.
			string excel = v.Submit(boxA, "on", "CheckBox1", "on", "viewReportButton", "View report");
			Assert.Contains("reporttype=excel&EmergencyData=true", v.Url);
			Assert.Equal("application/ms-excel", v.ContentType);
			// The Excel report is expected to be a bare table with the ms-excel content type and
			// no html element around it.
			Assert.StartsWith("<table>", excel);
			Assert.DoesNotContain("<html", excel);
			Assert.Matches(alpha + " .*Quantity Available Now In Use Ambulances \\(ea\\) 3 ", Browser.Text(excel));
		}

		[Fact]
		public void ResourceListShowsResourcesByTypeToOutputAdminsOnlyAsHtmlAndExcel()
		{
			Browser a = Admin();
			string html = Browser.Text(a.Get("/analysis/ResourceList.aspx"));
			Assert.Contains("Vehicles Inventory class: Equipment; report every 30 days; data: Quantity, Available Now, In Use", html);
			Assert.Contains(" Ambulances Each ea Yes ", html);
			string excel = a.Get("/analysis/ResourceList.aspx?reporttype=excel");
			Assert.Equal("application/ms-excel", a.ContentType);
			Assert.StartsWith("<table>", excel);
			Assert.Contains("Ambulances", excel);

			Browser v = Viewer();
			v.Get("/analysis/ResourceList.aspx");
			// The viewer is expected to be sent to login.aspx from the resource list.
			Assert.Contains("login.aspx", v.Url);
		}

		[Fact]
		public void ResourceLocationAssignmentsShowWhichResourcesEachLocationTypeHoldsAsHtmlAndExcel()
		{
			Browser a = Admin();
			// Rows are looked for from the depot's column on.
			a.Get("/analysis/ResourceLocationAssignments.aspx");
			// IndexOf gives -1 if the depot column is missing, and Substring then throws rather
			// than searching the whole page.
			a.Html = a.Html.Substring(a.Html.IndexOf(">" + depot + "<"));
			// Counts of check images from the depot's column on: Ambulances is expected to show
			// two, one of them the depot's own from Setup.
			Assert.Equal(2, Regex.Matches(a.Row(">Ambulances<"), "src=\"/images/check.gif\"").Count);
			Assert.Single(Regex.Matches(a.Row(">Fire Engines<"), "src=\"/images/check.gif\""));
			a.Get("/analysis/ResourceLocationAssignments.aspx?reporttype=excel");
			Assert.Equal("application/ms-excel", a.ContentType);
			a.Html = a.Html.Substring(a.Html.IndexOf(">" + depot + "<"));
			Assert.Equal(2, Regex.Matches(a.Row(">Ambulances<"), ">X<").Count);
			Assert.Single(Regex.Matches(a.Row(">Fire Engines<"), ">X<"));
		}

		[Fact]
		public void InventoryAggregateSumsTheChosenCountiesWithinTheRadius()
		{
			Browser v = Viewer();
			string report = Aggregate(v, "InventoryAggregate.aspx");
			Assert.Contains("Counties: Alpha" + tag + ", Beta" + tag, report);
			// With no radius both counties count, so 3 plus 5 gives 8.
			Assert.Contains("Vehicles Total Quantity Total Available Now Total In Use Ambulances (ea) 8 0 0 ", report);
			report = Aggregate(v, "InventoryAggregate.aspx", "iapc$lat", "10", "iapc$longitude", "10", "iapc$distance2", "20");
			Assert.Contains("Radius from point: within 20 miles of 10° latitude, 10° longitude", report);
			// Within 20 miles only Alpha at about 6.8 miles counts, so the total falls to 3; Beta
			// at about 68 miles is left out.
			Assert.Contains("Ambulances (ea) 3 0 0 ", report);
		}

		[Fact]
		public void InventoryAggregateByCountyGivesEachCountysSum()
		{
			string report = Aggregate(Viewer(), "InventoryAggregateByCounty.aspx");
			Assert.Contains("Vehicles - Total Quantity by county Alpha" + tag + " Beta" + tag + " Ambulances (ea) 3 5 ", report);
		}

		[Fact]
		public void InventoryAggregatePerCapitaDividesBySumOfCountyPopulations()
		{
			Browser a = Admin();
			// The per-capita page is expected to have no distance field.
			Assert.DoesNotContain("iapc$distance", a.Get("/analysis/InventoryAggregatePerCapita.aspx"));
			string report = Aggregate(a, "InventoryAggregatePerCapita.aspx");
			Assert.Contains("Population: 400,000", report);
			// 8 ambulances per 400,000 people is 0.02 per 1,000.
			Assert.Contains("Ambulances (ea) 8 0.0200 0 0.0000 0 0.0000 ", report);
			// A county of unknown population gives no population total.
			site.Scalar("INSERT INTO County (name, code, stateId) VALUES (@n, '99999', 1)", "@n", "Gamma" + tag);
			a.Get(site.BaseUrl + "analysis/InventoryAggregatePerCapita.aspx");
			Choose(a, "iapc$countyDoubleList", Id("County", "Gamma" + tag).ToString());
			// With a population missing, the text after Population: is expected to start with a
			// letter instead of a number.
			Assert.Matches("Counties: Gamma\\w+ Population: [A-Z]", Browser.Text(a.Submit("iapc$submitButton", "View report")));
		}

		[Fact]
		public void InventoryAggregatePerCapitaByCountyDividesByEachCountysPopulation()
		{
			string report = Aggregate(Admin(), "InventoryAggregatePerCapitaByCounty.aspx");
			// 3 per 100,000 and 5 per 300,000 people, per 1,000.
			Assert.Contains("Alpha" + tag + " per 1,000 people Beta" + tag + " per 1,000 people Ambulances (ea) 3 0.0300 5 0.0167 ", report);
		}

		[Fact]
		public void InventoryWithinRadiusListsTheLocationsWithinTheDistance()
		{
			string report = Radius(Viewer(), "lat", "10", "longitude", "10", "distance", "20");
			Assert.Contains("Radius: within 20 miles of 10° latitude, 10° longitude", report);
			// Only Alpha is within 20 miles; its row is expected to show county, address, distance
			// 6.8 and quantity 3.
			Assert.Contains("Ambulances Location County City/Town Address Miles Quantity Available Now In Use " + alpha + " Alpha" + tag + " 1 Main St 6.8 3 ", report);
			Assert.DoesNotContain(beta, report);
			// An empty distance is 0 to SQL Server; with no centre every location is listed.
			report = Radius(Viewer(), "distance", "");
			Assert.Contains(alpha, report);
			Assert.Contains(beta, report);
		}

		[Fact]
		public void InventoryWithinRadiusSortsByTheClickedColumnAndFlipsOnASecondClick()
		{
			Browser v = Viewer();
			// A 100-mile radius takes in both locations, so the order of the two can be compared.
			string report = Radius(v, "lat", "10", "longitude", "10", "distance", "100");
			Assert.True(report.IndexOf(beta) < report.IndexOf(alpha), "the default sort is the first descriptor, descending");
			// Each Browser.Text reads the page the Miles or Quantity header postback returns; the
			// same link posted twice is expected to reverse the order.
			report = Browser.Text(v.PostBack(v.Link("Miles")));
			Assert.True(report.IndexOf(alpha) < report.IndexOf(beta), "nearest first");
			report = Browser.Text(v.PostBack(v.Link("Miles")));
			Assert.True(report.IndexOf(beta) < report.IndexOf(alpha), "farthest first");
			report = Browser.Text(v.PostBack(v.Link("Quantity")));
			Assert.True(report.IndexOf(alpha) < report.IndexOf(beta), "the least first");
			report = Browser.Text(v.PostBack(v.Link("Quantity")));
			Assert.True(report.IndexOf(beta) < report.IndexOf(alpha), "the most first");
			Assert.Contains("Miles Quantity Available Now In Use", report);
		}

		[Fact]
		public void ChosenItemsTheAvailableFilterHidesStayChosen()
		{
			Browser v = Viewer();
			v.Get(site.BaseUrl + "analysis/InventoryWithinRadius.aspx");
			Choose(v, "resourceDoubleList", "4");
			// The filter zzz is expected to match nothing among the available items while the
			// remove button is pressed.
			v.Submit("resourceDoubleList$chosenListBox", "4", "resourceDoubleList$availableFilterTextBox", "zzz", "resourceDoubleList$removeFromChosenButton", "  <  ");
			// Singleline lets the lazy match run across lines and stop at the chosen list's first
			// closing select tag.
			Assert.Contains("value=\"4\"", Regex.Match(v.Html, "<select[^>]*resourceDoubleList\\$chosenListBox.*?</select>", RegexOptions.Singleline).Value);
		}

		[Fact]
		public void ParameterFormsRejectARadiusOutOfRangeOrHalfFilledIn()
		{
			Browser v = Viewer();
			// A distance of 900 is outside 0 to 500, so the message is expected and no totals are
			// shown.
			string page = Aggregate(v, "InventoryAggregate.aspx", "iapc$lat", "10", "iapc$longitude", "10", "iapc$distance2", "900");
			Assert.Contains("The distance from a point must be a number from 0 to 500 miles.", page);
			Assert.DoesNotContain("Total Quantity", page);
			// Latitude and distance without longitude are expected to be rejected as a half-filled
			// radius.
			page = Aggregate(v, "InventoryAggregateByCounty.aspx", "iapc$lat", "10", "iapc$distance2", "20");
			Assert.Contains("Under 'Radius from Point' either all three fields must be filled in or all three must be left blank.", page);
			Assert.DoesNotContain("by county Alpha", page);
			// A distance that is not a number is expected to be rejected on the radius page too.
			page = Radius(v, "cityId", "1", "distance", "abc");
			Assert.Contains("The distance must be a number from 0 to 500 miles.", page);
			Assert.DoesNotContain("Miles Quantity", page);
		}
	}
}
