/*
 * Drives the admin's reference-data grids through a Browser: location types and their resources,
 * resource types, resources, units and system parameters, covering add, edit, delete, duplicate
 * keys, failed updates and deletes refused because other rows use the record. Each test builds the
 * rows it needs straight in SQL through Insert or site.Scalar, with names ending in a tag drawn
 * fresh for that test. It then acts through AddRow, EditRow and PostBack and checks both the grid
 * HTML and the tables. AddRow and EditRow press a button first and only then look up the row's
 * controls with ByIds, because those controls appear only on the page that press returns.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Resin.Tests
{
	/// <summary>
	/// The admin's reference data pages driven as a user drives them: location types and the
	/// resources each holds, resource types, resources, units and system parameters.
	/// </summary>
	[Collection("site")]
	public class ReferenceDataTests
	{
		/// <summary>
		/// The message every grid here is expected to show when a save clashes with an existing
		/// key, checked by DuplicateKeysShowThePrimaryKeyMessage and
		/// FailedUpdateIsRetriedAsAnUpdate.
		/// </summary>
		const string KeyMessage = "ERROR: A record already exists with the same primary key";
		readonly SiteFixture site;
		/// <summary>
		/// xUnit makes a new instance of the class for each test, so every test gets its own six
		/// hex characters and its names cannot clash with rows left by other tests.
		/// </summary>
		readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 6);

		public ReferenceDataTests(SiteFixture site) { this.site = site; }

		int Insert(string sql, params object[] nameValues)
		{
			// Appends SCOPE_IDENTITY to the caller's INSERT so the same batch returns the new id;
			// its decimal result is turned into an int by Convert.ToInt32.
			return Convert.ToInt32(site.Scalar(sql + "; SELECT SCOPE_IDENTITY();", nameValues));
		}

		/// <summary>Row text as the grid shows it in a cell of its own.</summary>
		static string Cell(string text) { return ">" + text + "<"; }

		/// <summary>The form names of the controls with the IDs, each followed by its value.</summary>
		static string[] ByIds(Browser b, string[] idValues)
		{
			// idValues alternates control ID and value, so a length of 4 gives two pairs; an odd
			// length makes idValues[i + 1] run past the end and throw.
			List<string> fields = new List<string>();
			for (int i = 0; i < idValues.Length; i += 2)
				fields.AddRange(new[] { b.Field(idValues[i]), idValues[i + 1] });
			return fields.ToArray();
		}

		/// <summary>Add new, then save new with the values of the new row's controls by ID.</summary>
		static void AddRow(Browser b, string button, string buttonText, params string[] idValues)
		{
			// The new row appears only on the page this submit returns, so its controls must be
			// looked up afterwards.
			b.Submit(button, buttonText);
			// Link is evaluated before ByIds, and both read the page the Add new submit returned.
			b.PostBack(b.Link("save new"), "", ByIds(b, idValues));
		}

		/// <summary>Edit the row, then update it with the values of its controls by ID.</summary>
		static void EditRow(Browser b, string rowText, params string[] idValues)
		{
			// Cell wraps the text in > and <, so the edit link is taken from the row whose cell
			// holds exactly this text, not from a row where it is only part of a longer name.
			b.PostBack(b.Link("edit", Cell(rowText)));
			b.PostBack(b.Link("update"), "", ByIds(b, idValues));
		}

		[Fact]
		public void LocationTypesAreAddedEditedAndDeleted()
		{
			Browser b = site.Admin("admin/LocationTypes.aspx");
			AddRow(b, "btnAddNew", "Add new location type", "name", "Depot A " + tag);
			AddRow(b, "btnAddNew", "Add new location type", "name", "Depot B " + tag);
			// Called for the row lookup only; the returned row is not used.
			b.Row(Cell("Depot A " + tag));
			b.Row(Cell("Depot B " + tag));

			EditRow(b, "Depot A " + tag, "name", "Depot C " + tag);
			b.Row(Cell("Depot C " + tag));
			Assert.DoesNotContain("Depot A " + tag, b.Html);

			b.PostBack(b.Link("delete", Cell("Depot B " + tag)));
			Assert.DoesNotContain("Depot B " + tag, b.Html);
			// In LIKE, _ matches one character, so this counts Depot A, B and C of this tag
			// together; only C is expected to be left.
			Assert.Equal(1, site.Count("SELECT COUNT(*) FROM LocationType WHERE name LIKE @n", "@n", "Depot _ " + tag));
		}

		[Fact]
		public void ResourcesCommandOpensTheLocationTypeWhoseResourcesAreTickedByType()
		{
			int lt = Insert("INSERT INTO LocationType (name) VALUES (@n)", "@n", "Yard " + tag);
			int rt = Insert("INSERT INTO ResourceType (name, inventoryClassId) VALUES (@n, 1)", "@n", "Tools " + tag);
			int saw = Insert("INSERT INTO Resource (name, resourceTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Saw " + tag, "@t", rt);
			int drill = Insert("INSERT INTO Resource (name, resourceTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Drill " + tag, "@t", rt);
			string held = "SELECT COUNT(*) FROM XrefLocationTypeResource WHERE locationTypeId = @lt AND resourceId = @r";
			Browser b = site.Admin("admin/LocationTypes.aspx");
			// The resources command on the grid row is expected to open the resources page for
			// that location type.
			b.PostBack(b.Link("resources", Cell("Yard " + tag)));
			Assert.EndsWith("admin/ResourcesByLocationType.aspx", b.Url);
			Assert.Contains("location type Yard " + tag, b.Html);

			// Adding a resource type is expected to link every resource of that type to the
			// location type, as the two counts below check.
			b.Submit("nonRelatedResourceTypeId", rt.ToString(), "addNewResourceTypeId", "Add");
			b.Row(Cell("Tools " + tag));
			Assert.Equal(1, site.Count(held, "@lt", lt, "@r", saw));
			Assert.Equal(1, site.Count(held, "@lt", lt, "@r", drill));

			b.PostBack(b.Link("expand", Cell("Tools " + tag)));
			// Finds the name of the input with value save inside dgResources, which only exists
			// once the type row is expanded.
			string save = Regex.Match(b.Html, "name=\"([^\"]*dgResources[^\"]*)\" value=\"save\"").Groups[1].Value;
			// Saw's checkbox is sent with a null value along with the save button; Saw is then
			// expected to be unlinked while Drill stays.
			b.Submit(b.Field("ctl00", Cell("Saw " + tag)), null, save, "save");
			Assert.Equal(0, site.Count(held, "@lt", lt, "@r", saw));
			Assert.Equal(1, site.Count(held, "@lt", lt, "@r", drill));

			// Removing the type is expected to drop its remaining links and put it back among the
			// dropdown's options, with rt as the option value.
			b.PostBack(b.Link("remove", Cell("Tools " + tag)));
			Assert.Equal(0, site.Count(held, "@lt", lt, "@r", drill));
			Assert.Contains("value=\"" + rt + "\">Tools " + tag + "</option>", b.Html);
		}

		[Fact]
		public void ResourceTypesAreAddedEditedAndDeletedAndTakeTheirClassDescriptors()
		{
			string descriptors = "SELECT COUNT(*) FROM XrefResourceTypeDataDescriptor x JOIN ResourceType t ON t.id = x.resourceTypeId WHERE t.name = @n";
			Browser b = site.Admin("resourcetypes.aspx");
			AddRow(b, "btnAddNew", "Add new resource type", "name", "Boats " + tag, "inventoryClassId", "1", "reportFrequency", "14", "displayOrder", "50");
			// Blank report frequency and display order are expected to be accepted.
			AddRow(b, "btnAddNew", "Add new resource type", "name", "Cranes " + tag, "inventoryClassId", "2", "reportFrequency", "", "displayOrder", "");
			Assert.Contains(">Boats " + tag + "</td><td>Equipment</td><td>14</td><td>50<", b.Html);
			b.Row(Cell("Cranes " + tag));
			// A resource type of inventory class 1 is expected to get three descriptor links.
			Assert.Equal(3, site.Count(descriptors, "@n", "Boats " + tag));

			EditRow(b, "Cranes " + tag, "name", "Hoists " + tag, "inventoryClassId", "3", "reportFrequency", "7", "displayOrder", "5");
			Assert.Contains(">Hoists " + tag + "</td><td>Personnel</td><td>7</td><td>5<", b.Html);
			// After the class changes to 3 the count is two, so the links are replaced rather than
			// added to.
			Assert.Equal(2, site.Count(descriptors, "@n", "Hoists " + tag));

			b.PostBack(b.Link("delete", Cell("Boats " + tag)));
			Assert.DoesNotContain("Boats " + tag, b.Html);
			Assert.Equal(0, site.Count("SELECT COUNT(*) FROM ResourceType WHERE name = @n", "@n", "Boats " + tag));
		}

		[Fact]
		public void ResourcesAreListedByTypeAddedEditedAndDeleted()
		{
			int rt = Insert("INSERT INTO ResourceType (name, inventoryClassId) VALUES (@n, 1)", "@n", "Pumps " + tag);
			Browser b = site.Admin("resources.aspx");
			// Posting __EVENTTARGET with the dropdown's name and value stands in for the change
			// postback the list makes in a browser.
			b.Submit("__EVENTTARGET", "lstResourceTypeID", "lstResourceTypeID", "2");
			b.Row(Cell("Ambulances"));
			b.Submit("__EVENTTARGET", "lstResourceTypeID", "lstResourceTypeID", rt.ToString());
			Assert.DoesNotContain(">Ambulances<", b.Html);
			AddRow(b, "btnAddNew", "Add new resource", "name", "Pump A " + tag, "unitCode", "EA", "isActive", "True");
			AddRow(b, "btnAddNew", "Add new resource", "name", "Pump B " + tag, "unitCode", "", "isActive", "False");
			// The unit code typed as EA is expected to show as ea.
			Assert.Contains(">Pump A " + tag + "</td><td>ea</td><td>True</td><td>Pumps " + tag + "<", b.Html);
			b.Row(Cell("Pump B " + tag));
			// Both rows count, including the inactive one with no unit.
			Assert.Equal(2, site.Count("SELECT COUNT(*) FROM Resource WHERE resourceTypeId = @t", "@t", rt));

			EditRow(b, "Pump B " + tag, "name", "Pump C " + tag, "unitCode", "GAL", "isActive", "True");
			Assert.Contains(">Pump C " + tag + "</td><td>gal</td><td>True<", b.Html);

			b.PostBack(b.Link("delete", Cell("Pump A " + tag)));
			Assert.DoesNotContain("Pump A " + tag, b.Html);
			Assert.Equal(1, site.Count("SELECT COUNT(*) FROM Resource WHERE resourceTypeId = @t", "@t", rt));
		}

		[Fact]
		public void UnitsAreAddedEditedAndDeleted()
		{
			Browser b = site.Admin("admin/Units.aspx");
			AddRow(b, "addNewButton", "Add new unit", "code", "K" + tag, "name", "Keg", "abbreviation", "keg");
			AddRow(b, "addNewButton", "Add new unit", "code", "L" + tag, "name", "Litre", "abbreviation", "l");
			Assert.Contains(">K" + tag + "</td><td>Keg</td><td>keg<", b.Html);
			b.Row(Cell("L" + tag));

			b.PostBack(b.Link("edit", Cell("K" + tag)));
			// The code input of the row in edit mode, whose name ends in $code, is expected to be
			// readonly, which is why the update below sends only name and abbreviation.
			Assert.Contains("readonly", Regex.Match(b.Html, "<input[^>]*\\$code\"[^>]*>").Value);
			b.PostBack(b.Link("update"), "", b.Field("name"), "Keg of 50", b.Field("abbreviation"), "keg50");
			Assert.Contains(">K" + tag + "</td><td>Keg of 50</td><td>keg50<", b.Html);

			b.PostBack(b.Link("delete", Cell("L" + tag)));
			Assert.DoesNotContain("L" + tag, b.Html);
			Assert.Equal(0, site.Count("SELECT COUNT(*) FROM Unit WHERE code = @c", "@c", "L" + tag));
		}

		[Fact]
		public void SystemParametersDeleteAllEmergencyInventoryOnly()
		{
			// One location with two inventory rows, descriptor 1004 and descriptor 1001; only the
			// first is expected to be removed.
			int location = Insert("INSERT INTO Location (name, locationTypeId, isActive) VALUES (@n, 1, 1)", "@n", "Store " + tag);
			int emergency = Insert("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, 1, 1004, 3)", "@l", location);
			int onHand = Insert("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, 1, 1001, 9)", "@l", location);
			Browser b = site.Admin("admin/SystemParameters.aspx");
			b.Submit("deleteEmergencyRecordsButton", "Delete all emergency inventory");
			// The first digit is 1 to 9, so the alert must report at least one deleted record; 0
			// record(s) would not match.
			Assert.Matches("alert\\('SUCCESS: [1-9][0-9]* record\\(s\\) deleted.'\\)", b.Html);
			Assert.Equal(0, site.Count("SELECT COUNT(*) FROM Inventory WHERE id = @i", "@i", emergency));
			Assert.Equal(1, site.Count("SELECT COUNT(*) FROM Inventory WHERE id = @i", "@i", onHand));
		}

		[Fact]
		public void DuplicateKeysShowThePrimaryKeyMessage()
		{
			Insert("INSERT INTO LocationType (name) VALUES (@n)", "@n", "Silo " + tag);
			int rt = Insert("INSERT INTO ResourceType (name, inventoryClassId) VALUES (@n, 1)", "@n", "Sheds " + tag);
			Insert("INSERT INTO Resource (name, resourceTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Shed " + tag, "@t", rt);
			site.Scalar("INSERT INTO Unit (code, name, abbreviation) VALUES (@c, 'Drum', 'dr')", "@c", "D" + tag);
			Browser b = site.Admin("admin/LocationTypes.aspx");
			AddRow(b, "btnAddNew", "Add new location type", "name", "Silo " + tag);
			Assert.Contains(KeyMessage, b.Html);

			b = site.Admin("resourcetypes.aspx");
			AddRow(b, "btnAddNew", "Add new resource type", "name", "Sheds " + tag, "inventoryClassId", "1", "reportFrequency", "", "displayOrder", "");
			Assert.Contains(KeyMessage, b.Html);

			b = site.Admin("resources.aspx");
			b.Submit("__EVENTTARGET", "lstResourceTypeID", "lstResourceTypeID", rt.ToString());
			AddRow(b, "btnAddNew", "Add new resource", "name", "Shed " + tag, "unitCode", "", "isActive", "True");
			Assert.Contains(KeyMessage, b.Html);

			b = site.Admin("admin/Units.aspx");
			AddRow(b, "addNewButton", "Add new unit", "code", "D" + tag, "name", "Drum again", "abbreviation", "dr");
			Assert.Contains(KeyMessage, b.Html);
			// the failed insert stays an insert: saving again with another code adds the unit
			b.PostBack(b.Link("save new"), "", b.Field("code"), "E" + tag, b.Field("name"), "Drum again", b.Field("abbreviation"), "dr");
			Assert.Contains(">E" + tag + "</td><td>Drum again<", b.Html);
			// The unit that already had the clashing code is expected to keep its name.
			Assert.Equal("Drum", site.Scalar("SELECT name FROM Unit WHERE code = @d", "@d", "D" + tag));
		}

		[Fact]
		public void FailedUpdateIsRetriedAsAnUpdate()
		{
			int rt = Insert("INSERT INTO ResourceType (name, inventoryClassId) VALUES (@n, 1)", "@n", "Kilns " + tag);
			Insert("INSERT INTO ResourceType (name, inventoryClassId) VALUES (@n, 1)", "@n", "Ovens " + tag);
			Insert("INSERT INTO LocationType (name) VALUES (@n)", "@n", "Kilns " + tag);
			Insert("INSERT INTO LocationType (name) VALUES (@n)", "@n", "Ovens " + tag);
			Insert("INSERT INTO Resource (name, resourceTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Kilns " + tag, "@t", rt);
			Insert("INSERT INTO Resource (name, resourceTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Ovens " + tag, "@t", rt);
			// Each pair is a page and the table behind it; the same rename clash is tried on all
			// three grids.
			foreach (string[] page in new[] { new[] { "admin/LocationTypes.aspx", "LocationType" }, new[] { "resourcetypes.aspx", "ResourceType" }, new[] { "resources.aspx", "Resource" } })
			{
				Browser b = site.Admin(page[0]);
				// The resources grid shows one resource type at a time, so the type holding the
				// test's resources must be chosen first.
				if (page[1] == "Resource")
					b.Submit("__EVENTTARGET", "lstResourceTypeID", "lstResourceTypeID", rt.ToString());
				// Renaming to a name that already exists is expected to fail with KeyMessage while
				// leaving the row in edit mode.
				EditRow(b, "Kilns " + tag, "name", "Ovens " + tag);
				Assert.Contains(KeyMessage, b.Html);
				// Update is posted again on the row still open for editing, this time with a free
				// name.
				b.PostBack(b.Link("update"), "", ByIds(b, new[] { "name", "Forges " + tag }));
				// The table name goes into the SQL in brackets; it only comes from the fixed list
				// above.
				Assert.Equal(0, site.Count("SELECT COUNT(*) FROM [" + page[1] + "] WHERE name = @n", "@n", "Kilns " + tag));
				Assert.Equal(1, site.Count("SELECT COUNT(*) FROM [" + page[1] + "] WHERE name = @n", "@n", "Forges " + tag));
			}
		}

		[Fact]
		public void DeletingARecordInUseShowsWhatUsesIt()
		{
			int lt = Insert("INSERT INTO LocationType (name) VALUES (@n)", "@n", "Barn " + tag);
			int location = Insert("INSERT INTO Location (name, locationTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Farm " + tag, "@t", lt);
			int rt = Insert("INSERT INTO ResourceType (name, inventoryClassId) VALUES (@n, 1)", "@n", "Mowers " + tag);
			int mower = Insert("INSERT INTO Resource (name, resourceTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Mower " + tag, "@t", rt);
			// Rows linking into the chain: a location uses the type, the resource uses the
			// resource type, and both a link row and two inventory rows use the resource, one of
			// them with a NULL value.
			site.Scalar("INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (@l, @r)", "@l", lt, "@r", mower);
			site.Scalar("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, @r, 1001, 2)", "@l", location, "@r", mower);
			site.Scalar("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, @r, 1004, NULL)", "@l", location, "@r", mower);

			Browser b = site.Admin("admin/LocationTypes.aspx");
			b.PostBack(b.Link("delete", Cell("Barn " + tag)));
			Assert.Contains("ERROR: Cannot delete this location type as it is used by at least one location.", b.Html);
			// After the refused delete, the location type is expected to be still listed.
			b.Row(Cell("Barn " + tag));

			b = site.Admin("resourcetypes.aspx");
			b.PostBack(b.Link("delete", Cell("Mowers " + tag)));
			Assert.Contains("ERROR: Cannot delete this Resource Type as it is used by at least one resource.", b.Html);

			b = site.Admin("resources.aspx");
			b.Submit("__EVENTTARGET", "lstResourceTypeID", "lstResourceTypeID", rt.ToString());
			b.PostBack(b.Link("delete", Cell("Mower " + tag)));
			Assert.Contains("ERROR: Cannot delete this Resource as it is used by at least one inventory record.", b.Html);
			// the three deletes ran in one transaction: the empty inventory row and the link are back
			Assert.Equal(2, site.Count("SELECT COUNT(*) FROM Inventory WHERE resourceId = @r", "@r", mower));
			Assert.Equal(1, site.Count("SELECT COUNT(*) FROM XrefLocationTypeResource WHERE resourceId = @r", "@r", mower));
		}
	}
}
