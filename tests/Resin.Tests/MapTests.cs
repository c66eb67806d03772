/*
 * Checks the site's map features end to end: county coordinates filled at start-up, address lookup
 * on the location wizard and test page, the radius and county map reports, and driving directions.
 * Pages are driven through Browser. Expected figures are compared with text from Browser.Text or
 * with regexes over the HTML. MapTests share the site collection. MapStartTests get two sites of
 * their own, one started with a wrong map service password and one seeded with counties the place
 * finder cannot place, so each start-up branch runs in isolation.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xunit;

namespace Resin.Tests
{
	/// <summary>
	/// The map service jobs, against the site and the ArcWeb stand-in (stubs/ArcWeb) that start.sh starts.
	/// </summary>
	[Collection("site")]
	public class MapTests
	{
		/// <summary>
		/// Shared site of the "site" collection.
		/// </summary>
		readonly SiteFixture site;
		public MapTests(SiteFixture site) { this.site = site; }

		/// <summary>An output user (response director) on the reports page, following a map report's link.</summary>
		Browser OpenReport(string fileName)
		{
			// A fresh six-hex-digit user name, so each report test signs in as a new user.
			string user = "maps" + Guid.NewGuid().ToString("N").Substring(0, 6);
			site.AddUser(user, "pw", 1, 1009);
			Browser b = new Browser(site.BaseUrl).Login(user, "pw");
			// This user lands on the reports page straight after signing in.
			Assert.EndsWith("common/Reports.aspx", b.Url);
			// The report's own href on the page is followed, so the test uses whatever relative
			// path the page links to.
			b.Get(Regex.Match(b.Html, "href=\"([^\"]*" + fileName + ")\"").Groups[1].Value);
			Assert.EndsWith("analysis/" + fileName, b.Url);
			return b;
		}

		/// <summary>A new shelter in Quincy (Norfolk county) holding the given capacity of a resource.</summary>
		string AddShelter(int resourceId, int capacity)
		{
			string name = "Map Shelter " + Guid.NewGuid().ToString("N").Substring(0, 6);
			// The fixed coordinates and county put the shelter in Quincy, inside the radius search
			// and within Norfolk's county total.
			object id = site.Scalar("INSERT INTO Location (name, locationTypeId, address, cityId, stateId, zipCode, countyId, latitude, longitude, isActive) "
				+ "VALUES (@name, 3, '1 Test Way', 4, 1, '02169', 3, 42.25, -71.0, 1); SELECT SCOPE_IDENTITY();", "@name", name);
			// Capacity is stored under descriptor 1002, the one the reports ask for.
			site.Scalar("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, @r, 1002, @v);", "@l", id, "@r", resourceId, "@v", capacity);
			return name;
		}

		[Fact]
		public void StartFillsTheMissingCountyCoordinatesFromThePlaceFinder()
		{
			// Essex has these coordinates and bounds only if start-up filled them from the place
			// finder.
			Assert.Equal(42.671, Convert.ToDouble(site.Scalar("SELECT latitude FROM County WHERE name = 'Essex'")));
			Assert.Equal(-70.946, Convert.ToDouble(site.Scalar("SELECT longitude FROM County WHERE name = 'Essex'")));
			Assert.Equal(-71.256, Convert.ToDouble(site.Scalar("SELECT minX FROM County WHERE name = 'Essex'")));
			Assert.Equal(42.887, Convert.ToDouble(site.Scalar("SELECT maxY FROM County WHERE name = 'Essex'")));
			// A clean start shows no map service messages on the admin home page.
			Assert.DoesNotContain("ESRI messages", Browser.Text(new Browser(site.BaseUrl).Login("admin", "admin").Html));
		}

		[Fact]
		public void CoordinatesButtonTakesTheAddressFindersMatchOrAsksForAZipCode()
		{
			Browser b = site.Admin("admin/NewLocationWizard.aspx");
			// confirmaddress receives the entered address, the matched address, then x as
			// longitude and y as latitude.
			b.Submit("address", "1 Main Street", "cityId", "2", "stateId", "1", "zipCode", "02139", "getCoordsButton", "get coordinates");
			Assert.Contains("confirmaddress('1 Main Street\\nCambridge\\nMassachusetts 02139', '1 Main Street\\n Cambridge\\n Massachusetts\\n 02139', '-71.1029', '42.3641');", b.Html);
			b.Submit("address", "1 O'Neil Street", "getCoordsButton", "get coordinates");
			Assert.Contains("confirmaddress('1 O\\u0027Neil Street\\nCambridge", b.Html);
			// Boston without a zip code: the address finder has several matches, one per zip code.
			b.Submit("address", "1 Main Street", "cityId", "1", "stateId", "1", "zipCode", "", "getCoordsButton", "get coordinates");
			Assert.Contains("No matching address could be found. Providing a Zip code may solve the problem.", b.Html);
			Assert.DoesNotContain("confirmaddress('", b.Html);
		}

		[Fact]
		public void EsriTestPageShowsALocationsAddressMatchAndMap()
		{
			Browser b = site.Admin("admin/EsriTest.aspx");
			// Choosing a location posts back and fills in its address fields.
			b.PostBack("location", "", "location", "1");
			Assert.Contains("value=\"55 Fruit Street\"", b.Html);
			string text = Browser.Text(b.Submit("location", "1", "getCoordsButton", "get coordinates"));
			Assert.Contains("ESRI x, y: -71.0651 , 42.3578", text);
			Assert.Contains("55 Fruit Street, Boston, Massachusetts, 02108 -71.0651 42.3578 100 ZIP", text);
			// The map image is served from the local map server at the requested 1000 by 1000
			// size, with & HTML-encoded in the src.
			Assert.Matches("<img id=\"mapImage\" src=\"http://127.0.0.1:\\d+/images/map-\\w+.png\\?width=1000&amp;height=1000\"", b.Html);
			Assert.Contains("US MSA Boundaries: on", text);
			Assert.Contains("Major Parks: off", text);
			Assert.DoesNotContain("Alaska", text);
		}

		[Fact]
		public void RadiusMapListsTheInventoryNearACityOnItsMap()
		{
			string name = AddShelter(6, 137);
			Browser b = OpenReport("InventoryWithinRadiusMap.aspx");
			// Selecting the resource is a postback that happens before the full form is submitted.
			b.PostBack("resourceId", "", "resourceId", "6");
			string text = Browser.Text(b.Submit("resourceId", "6", "dataDescriptorId", "1002", "cityId", "4", "distance", "5", "demographicVariable", "", "getMapButton", "get map"));
			Assert.Contains("Center point: Quincy - lat/long: 42.2529/-71.0023", text);
			// The new shelter at 42.25, -71.0 is listed at distance 0.2 from the Quincy center,
			// with its capacity 137.
			Assert.Matches("Total capacity .*0\\.2 \\d+\\. " + name + " 1 Test Way Quincy Norfolk 137", text);
			// The directions link carries the center point's latitude and longitude.
			Assert.Matches("javascript:OpenDirectionsWindow\\(\\d+,42.2529,-71.0023\\);\">" + name, b.Html);
			Assert.Matches("<img id=\"imgMap\" src=\"http://127.0.0.1:\\d+/images/map-\\w+.png\\?width=500&amp;height=400\"", b.Html);
			Assert.Matches("<img id=\"imgLegend\" src=\"http://127.0.0.1:\\d+/images/legend-\\w+.png\\?width=150&amp;height=400\"", b.Html);
			Assert.Contains("Layers: Streets Major Highways", text);
			Assert.DoesNotContain("Alaska", text);
		}

		[Fact]
		public void CountyMapTotalsTheInventoryByCountyWithItsLegend()
		{
			AddShelter(7, 90);
			Browser b = OpenReport("InventoryAggregateByCountyMap.aspx");
			b.PostBack("resourceId", "", "resourceId", "7");
			string text = Browser.Text(b.Submit("resourceId", "7", "dataDescriptorId", "1002", "getMapButton", "get map"));
			// Expected totals are summed from the database, because other tests add shelters to
			// these counties too.
			decimal max = 0;
			foreach (string county in new[] { "Essex", "Middlesex", "Norfolk", "Suffolk" })
			{
				int sum = Convert.ToInt32(site.Scalar("SELECT ISNULL(SUM(i.value), 0) FROM Inventory i JOIN Location l ON l.id = i.locationId JOIN County c ON c.id = l.countyId "
					+ "WHERE c.name = @c AND i.resourceId = 7 AND i.dataDescriptorId = 1002", "@c", county));
				Assert.Contains(" " + county + " " + sum + " ", text);
				max = Math.Max(max, sum);
			}
			// The first legend class ends at a quarter of the largest county total, rounded, and
			// the next class starts one above it; for example, a maximum of 200 gives "1 - 50 51 -
			// ".
			Assert.Contains("Legend 1 - " + Math.Round(max * .25m, 0) + " " + (Math.Round(max * .25m, 0) + 1) + " - ", text);
			Assert.Contains(" - " + max + " County Special Needs Shelter Space - Total Capacity", text);
			Assert.Matches("<img id=\"imgMap\" src=\"http://127.0.0.1:\\d+/images/map-\\w+.png\\?width=500&amp;height=400\"", b.Html);
		}

		[Fact]
		public void DirectionsToALocationGiveTheRoutesLegsAndMap()
		{
			Browser b = new Browser(site.BaseUrl).Login("admin", "admin");
			// Directions run from Quincy's point, with x as longitude and y as latitude, to
			// location 1.
			string text = Browser.Text(b.Get(site.BaseUrl + "analysis/Directions.aspx?locationId=1&x=-71.0023&y=42.2529"));
			Match m = Regex.Match(text, "Directions to Boston General Hospital Total distance: ([\\d.]+) mi Total time: \\d+ min From Starting Point to Boston General Hospital "
				+ "1\\. Start at Starting Point, 42.2529, -71.0023 2\\. Go north, ([\\d.]+) mi 3\\. Go west, ([\\d.]+) mi 4\\. Arrive at Boston General Hospital, ([\\d.]+) mi");
			Assert.True(m.Success, text);
			// The arrival line repeats the total distance.
			Assert.Equal(m.Groups[1].Value, m.Groups[4].Value);
			Func<int, double> miles = g => double.Parse(m.Groups[g].Value, CultureInfo.InvariantCulture);
			// The north and west legs add up to the total within 0.11 miles, leaving room for
			// rounding in the listed figures.
			Assert.InRange(miles(1) - miles(2) - miles(3), -0.11, 0.11);
			Assert.Matches("<img id=\"imgMap\" src=\"http://127.0.0.1:\\d+/images/route-\\w+.png\\?width=400&amp;height=400\"", b.Html);
		}
	}

	public class WrongEsriPasswordFixture : SiteFixture
	{
		/// <summary>
		/// The extra environment makes the site's map service sign-in fail.
		/// </summary>
		protected override string ExtraEnvironment { get { return "ESRI_PASSWORD=wrong"; } }
	}

	/// <summary>
	/// Counties without coordinates that the place finder does not know, or finds several places for.
	/// </summary>
	public class UnknownCountiesFixture : SiteFixture
	{
		/// <summary>
		/// Runs before the site's first request, so start-up sees these counties without
		/// coordinates.
		/// </summary>
		protected override void BeforeFirstRequest()
		{
			Scalar("INSERT INTO County (name, code, stateId, population) VALUES ('Atlantis', '25998', 1, 100);");
			Scalar("INSERT INTO County (name, code, stateId, population) VALUES ('Hamp', '25999', 1, 100);");
		}
	}

	/// <summary>
	/// Application_Start's branches: a sign-in fault; a county the place finder does not know and
	/// one it finds several places for.
	/// </summary>
	public class MapStartTests : IClassFixture<WrongEsriPasswordFixture>, IClassFixture<UnknownCountiesFixture>
	{
		/// <summary>
		/// Each fixture runs its own site, so these tests leave the shared site untouched.
		/// </summary>
		readonly SiteFixture wrongPassword, unknownCounties;
		public MapStartTests(WrongEsriPasswordFixture wrongPassword, UnknownCountiesFixture unknownCounties)
		{
			this.wrongPassword = wrongPassword;
			this.unknownCounties = unknownCounties;
		}

		[Fact]
		public void StartShowsTheSignInFaultAndTurnsTheMapServiceOff()
		{
			Browser b = new Browser(wrongPassword.BaseUrl).Login("admin", "admin");
			Assert.Contains("ESRI messages: Authentication failed: invalid user name or password for \"resin\".", Browser.Text(b.Html));
			b.Get("../common/Reports.aspx");
			// With the map service off, the reports page still lists the plain report but no map
			// reports.
			Assert.Contains("InventoryWithinRadius.aspx", b.Html);
			Assert.DoesNotContain("Map.aspx", b.Html);
			// Locations' coordinates come from the zip code instead of the address finder.
			b.Get("../Locations.aspx");
			b.Submit("addNewButton", "Add new location");
			b.Submit("address", "1 Main Street", "zipCode", "02139", "getCoordsButton", "Get coordinates");
			// The latitude comes from zip code 02139, and no address confirmation is offered.
			Assert.Contains("value=\"42.3647\"", b.Html);
			Assert.DoesNotContain("confirmaddress('", b.Html);
		}

		[Fact]
		public void StartShowsThePlaceFindersMisses()
		{
			string text = Browser.Text(new Browser(unknownCounties.BaseUrl).Login("admin", "admin").Html);
			Assert.Contains("ESRI messages: ESRI found no match for 'Atlantis County, Massachusetts'", text);
			Assert.Contains("At least one county record has incomplete coorrdinate information.", text);
			// "Hamp" matches Hampden and Hampshire counties; Application_Start asks for one candidate and takes the best.
			Assert.DoesNotContain("multiple matches", text);
			// Start-up filled Hamp with one candidate's coordinates instead of reporting multiple
			// matches.
			Assert.Equal(42.135, Convert.ToDouble(unknownCounties.Scalar("SELECT latitude FROM County WHERE name = 'Hamp'")));
			Assert.Equal(-72.631, Convert.ToDouble(unknownCounties.Scalar("SELECT longitude FROM County WHERE name = 'Hamp'")));
		}
	}
}
