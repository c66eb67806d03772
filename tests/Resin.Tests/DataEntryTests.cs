/*
 * Drives the data-entry page through a signed-in Browser and checks both the rendered HTML and the
 * Inventory rows in the database. Each test makes a fresh user and location with a random suffix,
 * so tests sharing the site collection never read one another's rows. The helpers must run in a
 * fixed order. OpenInventory leaves the browser on the expanded resource type. Field and Shown
 * then read that page's form, Submit posts it, and Value reads what was stored. Field finds inputs
 * by the resourceId and dataDescriptorId values held beside them, not by fixed control names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Resin.Tests
{
	/// <summary>
	/// Data entry (dataentry/ResourceTypesByLocation2.aspx): a data enterer opens a location's
	/// inventory from Locations.aspx, expands a resource type and saves values.
	/// </summary>
	[Collection("site")]
	public class DataEntryTests
	{
		/// <summary>
		/// Shared site of the "site" collection; it supplies the base URL, user creation and direct
		/// SQL used to seed and check rows.
		/// </summary>
		readonly SiteFixture site;
		public DataEntryTests(SiteFixture site) { this.site = site; }

		/// <summary>
		/// Appends the first 8 hex digits of a new GUID, e.g. "enterer 3f9a1c2b", so names stay
		/// unique against a database that keeps earlier runs' rows.
		/// </summary>
		string NewName(string what) { return what + " " + Guid.NewGuid().ToString("N").Substring(0, 8); }

		/// <summary>A new data enterer of the seeded organization, signed in; returns the user id.</summary>
		int NewEnterer(out Browser b)
		{
			// Spaces are stripped so the user name is a single token.
			string user = NewName("enterer").Replace(" ", "");
			// The returned id is what the tests later compare with the userId column of written
			// rows.
			int id = site.AddUser(user, "pw", 1, 1004);
			// The caller receives a browser that is already signed in as this user through the out
			// parameter.
			b = new Browser(site.BaseUrl).Login(user, "pw");
			return id;
		}

		int NewLocation(string name, int locationTypeId)
		{
			// No identity is returned by this insert, so the id is read back by name; this relies
			// on NewName making the name unique.
			site.Scalar("INSERT INTO Location (name, locationTypeId, dataEntryOrganizationId, resourceOwnerOrganizationId) VALUES (@n, @t, 1, 1)", "@n", name, "@t", locationTypeId);
			return Convert.ToInt32(site.Scalar("SELECT id FROM Location WHERE name = @n", "@n", name));
		}

		/// <summary>Locations.aspx, all rows, then the location's inventory command; then expands the type.</summary>
		static void OpenInventory(Browser b, string location, string resourceType)
		{
			b.Get("Locations.aspx");
			// resultsPerPage -1 with the filter button lists every location, so the new row's link
			// is on the page whatever its sort position.
			b.Submit("resultsPerPage", "-1", "filterButton", "Filter");
			// The inventory link in the named location's row posts back and opens the data-entry
			// page for that location.
			b.PostBack(b.Link("inventory", location));
			Assert.Contains("Inventory of " + location, b.Html);
			// Expanding the resource type is a further postback, after which its value inputs are
			// part of the form.
			b.PostBack(b.Link(resourceType));
		}

		/// <summary>Form name of the value input of a resource and data descriptor in the open editor.</summary>
		static string Field(Browser b, int resourceId, int dataDescriptorId)
		{
			List<KeyValuePair<string, string>> form = b.Form();
			// Each key ending in $resourceId with this resource's value yields a row prefix P by
			// cutting off "resourceId". The one P whose P+"dataDescriptorId" holds the descriptor
			// is kept, and "value" is appended. Single fails the test when no row or several rows
			// match.
			return form.Where(f => f.Key.EndsWith("$resourceId") && f.Value == resourceId.ToString())
				.Select(f => f.Key.Substring(0, f.Key.Length - "resourceId".Length))
				.Single(p => form.Any(f => f.Key == p + "dataDescriptorId" && f.Value == dataDescriptorId.ToString())) + "value";
		}

		/// <summary>
		/// Single fails the test if the named field is absent or repeated.
		/// </summary>
		static string Shown(Browser b, string name) { return b.Form().Single(f => f.Key == name).Value; }

		static string Submit(Browser b, params string[] nameValues)
		{
			// Only the suffix submitButton of the button's name is known, so its full name is
			// taken from the HTML. It is posted with value "Submit" so the page handles a click of
			// that button.
			string submit = Regex.Match(b.Html, "name=\"([^\"]*submitButton)\"").Groups[1].Value;
			return b.Submit(nameValues.Concat(new[] { submit, "Submit" }).ToArray());
		}

		/// <summary>
		/// column is concatenated into the query text and takes the fixed names value, userId or
		/// dateEntered. The tests expect null when no such Inventory row exists.
		/// </summary>
		object Value(int locationId, int resourceId, int dataDescriptorId, string column = "value")
		{
			return site.Scalar("SELECT " + column + " FROM Inventory WHERE locationId = @l AND resourceId = @r AND dataDescriptorId = @d",
				"@l", locationId, "@r", resourceId, "@d", dataDescriptorId);
		}

		[Fact]
		public void EnterInventoryAndSeeItShownBack()
		{
			Browser b;
			int userId = NewEnterer(out b);
			string location = NewName("Data Entry Hospital");
			int locationId = NewLocation(location, 1);
			OpenInventory(b, location, "Medical Equipment");
			Assert.Contains("Quantity on hand", b.Html);
			// Ventilators (1): quantity on hand (1001); Defibrillators (2): available now (1004, emergency).
			string ventilators = Field(b, 1, 1001), defibrillators = Field(b, 2, 1004);
			Submit(b, ventilators, "5", defibrillators, "3");

			// The stored value comes back boxed and must equal the int 5.
			Assert.Equal(5, Value(locationId, 1, 1001));
			Assert.Equal(3, Value(locationId, 2, 1004));
			// Each row written by a submit records the entering user.
			Assert.Equal(userId, Value(locationId, 1, 1001, "userId"));
			// Exactly two rows exist, so fields left blank created no Inventory rows.
			Assert.Equal(2, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM Inventory WHERE locationId = @l", "@l", locationId)));
			// 1 of 3 quantities (33.3%) and 1 of 6 emergency values (16.7%) are entered.
			Assert.Matches("Medical Equipment</a></td><td>33.3%</td><td>16.7%</td>", b.Html);

			// Reopening the type rebuilds the editor from the database, so the values shown back
			// were really stored.
			b.PostBack(b.Link("Medical Equipment"));
			Assert.Equal("5", Shown(b, ventilators));
			Assert.Equal("3", Shown(b, defibrillators));

			// Without a chosen location the page sends the user away.
			Browser other;
			NewEnterer(out other);
			// A new session has no location chosen, so the page redirects and the final URL is the
			// login page.
			other.Get("dataentry/ResourceTypesByLocation2.aspx");
			Assert.Contains("login.aspx", other.Url);
		}

		[Fact]
		public void SubmitInsertsUpdatesAndClearsOnlyWhatChanged()
		{
			Browser b;
			int userId = NewEnterer(out b);
			string location = NewName("Data Entry Shelter");
			int locationId = NewLocation(location, 3);
			// General Shelter Space (6) and Special Needs Shelter Space (7), entered long ago by nobody:
			// capacity (1002) of both, occupied (1006) of 6.
			foreach (int[] r in new[] { new[] { 6, 1002, 100 }, new[] { 7, 1002, 40 }, new[] { 6, 1006, 10 } })
				site.Scalar("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value, dateEntered) VALUES (@l, @r, @d, @v, '2001-01-01')",
					"@l", locationId, "@r", r[0], "@d", r[1], "@v", r[2]);
			OpenInventory(b, location, "Shelter Facilities");
			// Seeded rows appear in the editor before anything is submitted.
			Assert.Equal("100", Shown(b, Field(b, 6, 1002)));
			// Operational (1007) is a Yes/No list, not a text box.
			Assert.Matches("<select name=\"" + Regex.Escape(Field(b, 6, 1007)) + "\"[^>]*>\\s*<option selected=\"selected\" value=\"\"></option>\\s*<option value=\"1\">Yes</option>", b.Html);

			// 6/1002 unchanged, 7/1002 changed, 6/1006 cleared, 7/1006 and 6/1007 new.
			Submit(b, Field(b, 7, 1002), "45", Field(b, 6, 1006), "", Field(b, 7, 1006), "12", Field(b, 6, 1007), "1");

			// The unchanged 6/1002 is not rewritten: userId stays null and dateEntered keeps its
			// 2001 year.
			Assert.Equal(100, Value(locationId, 6, 1002));
			Assert.Equal(DBNull.Value, Value(locationId, 6, 1002, "userId"));
			Assert.Equal(2001, ((DateTime)Value(locationId, 6, 1002, "dateEntered")).Year);
			Assert.Equal(45, Value(locationId, 7, 1002));
			Assert.Equal(userId, Value(locationId, 7, 1002, "userId"));
			Assert.NotEqual(2001, ((DateTime)Value(locationId, 7, 1002, "dateEntered")).Year);
			// Clearing a field keeps the row with a null value stamped with the user, rather than
			// deleting it.
			Assert.Equal(DBNull.Value, Value(locationId, 6, 1006));
			Assert.Equal(userId, Value(locationId, 6, 1006, "userId"));
			Assert.Equal(12, Value(locationId, 7, 1006));
			Assert.Equal(1, Value(locationId, 6, 1007));
			// Field 7/1007 was left empty, so no row exists and Value returns null.
			Assert.Null(Value(locationId, 7, 1007));
			// Non-emergency: 2 capacities + 1 operational of 2 x 2; emergency: 1 occupied of 2.
			Assert.Matches("Shelter Facilities</a></td><td>75%</td><td>50%</td>", b.Html);

			b.PostBack(b.Link("Shelter Facilities"));
			Assert.Equal("1", Shown(b, Field(b, 6, 1007)));
			Assert.Equal("", Shown(b, Field(b, 6, 1006)));

			// With "all" ticked, the unchanged values are saved again, by this user.
			Submit(b, "all", "on");
			// The value is still 100, but now this user is recorded as its author.
			Assert.Equal(100, Value(locationId, 6, 1002));
			Assert.Equal(userId, Value(locationId, 6, 1002, "userId"));
		}

		[Fact]
		public void ResourceTypeWithoutDataDescriptorsOpensEmpty()
		{
			Browser b;
			NewEnterer(out b);
			string name = NewName("Bare");
			// SCOPE_IDENTITY in the same batch returns the new row's id.
			int locationType = Convert.ToInt32(site.Scalar("INSERT INTO LocationType (name) VALUES (@n); SELECT SCOPE_IDENTITY();", "@n", name));
			int resourceType = Convert.ToInt32(site.Scalar("INSERT INTO ResourceType (name, inventoryClassId) VALUES (@n, 1); SELECT SCOPE_IDENTITY();", "@n", name));
			// One active resource of the new type is linked to the new location type. No data
			// descriptor is linked to the resource type.
			site.Scalar("INSERT INTO Resource (name, resourceTypeId, isActive) VALUES (@n, @t, 1); INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) SELECT @lt, id FROM Resource WHERE name = @n;",
				"@n", name + " Cot", "@t", resourceType, "@lt", locationType);
			NewLocation(name + " Hall", locationType);
			OpenInventory(b, name + " Hall", name);
			// The resource is listed even though there are no descriptor columns, and expanding
			// the type does not fail.
			Assert.Contains(name + " Cot", b.Html);
		}

		[Fact]
		public void RefusedValueShowsTheMessageAndSavesNothing()
		{
			Browser b;
			NewEnterer(out b);
			string location = NewName("Data Entry Clinic");
			int locationId = NewLocation(location, 1);
			OpenInventory(b, location, "Medical Equipment");
			string oxygen = Field(b, 3, 1001);
			// One non-numeric value is posted alongside a valid one.
			Submit(b, Field(b, 1, 1001), "abc", oxygen, "4");

			Assert.Contains("Values must be whole numbers.", b.Html);
			Assert.Equal("4", Shown(b, oxygen));
			// Nothing is written, not even the valid oxygen value.
			Assert.Equal(0, Convert.ToInt32(site.Scalar("SELECT COUNT(*) FROM Inventory WHERE locationId = @l", "@l", locationId)));

			// Clearing the bad field and submitting again saves the 4 that the form still holds.
			Submit(b, Field(b, 1, 1001), "");
			Assert.DoesNotContain("Values must be whole numbers.", b.Html);
			Assert.Equal(4, Value(locationId, 3, 1001));
		}
	}
}
