using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;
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
		const string KeyMessage = "ERROR: A record already exists with the same primary key";
		readonly SiteFixture site;
		readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 6);

		public ReferenceDataTests(SiteFixture site) { this.site = site; }

		Browser Admin(string page)
		{
			Browser b = new Browser(site.BaseUrl).Login("admin", "admin");
			b.Get(site.BaseUrl + page);
			return b;
		}

		int Count(string sql, params object[] nameValues)
		{
			return Convert.ToInt32(site.Scalar(sql, nameValues));
		}

		int Insert(string sql, params object[] nameValues)
		{
			return Convert.ToInt32(site.Scalar(sql + "; SELECT SCOPE_IDENTITY();", nameValues));
		}

		static string Row(Browser b, string text)
		{
			foreach (Match m in Regex.Matches(b.Html, "<tr[^>]*>.*?</tr>", RegexOptions.Singleline))
				if (m.Value.Contains(">" + text + "<"))
					return m.Value;
			throw new Exception("no row " + text + " in " + b.Url);
		}

		/// <summary>The postback target of the link, in the row showing rowText or anywhere.</summary>
		static string Link(Browser b, string rowText, string linkText)
		{
			Match m = Regex.Match(rowText == null ? b.Html : Row(b, rowText), "__doPostBack\\(&#39;([^&]*)&#39;[^>]*>" + linkText + "</a>");
			Assert.True(m.Success, "no link " + linkText + " in " + b.Url);
			return m.Groups[1].Value;
		}

		/// <summary>The form name of the control with the ID (in a grid row: grid$ctl03$id).</summary>
		static string Field(Browser b, string id, string rowText = null)
		{
			return Regex.Match(rowText == null ? b.Html : Row(b, rowText), "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
		}

		/// <summary>Posts the form as a browser does: each list with its selected option's value.</summary>
		static void Submit(Browser b, params string[] nameValues)
		{
			List<string> all = new List<string>();
			foreach (Match m in Regex.Matches(b.Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
			{
				Match o = Regex.Match(m.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
				if (o.Success)
					all.AddRange(new[] { m.Groups[1].Value, HttpUtility.HtmlDecode(o.Groups[1].Value) });
			}
			all.AddRange(nameValues);
			b.Submit(all.ToArray());
		}

		static void PostBack(Browser b, string target, params string[] nameValues)
		{
			List<string> all = new List<string> { "__EVENTTARGET", target, "__EVENTARGUMENT", "" };
			all.AddRange(nameValues);
			Submit(b, all.ToArray());
		}

		/// <summary>Add new, then save new with the values of the new row's controls by ID.</summary>
		static void AddRow(Browser b, string button, string buttonText, params string[] idValues)
		{
			Submit(b, button, buttonText);
			List<string> fields = new List<string>();
			for (int i = 0; i < idValues.Length; i += 2)
				fields.AddRange(new[] { Field(b, idValues[i]), idValues[i + 1] });
			PostBack(b, Link(b, null, "save new"), fields.ToArray());
		}

		/// <summary>Edit the row, then update it with the values of its controls by ID.</summary>
		static void EditRow(Browser b, string rowText, params string[] idValues)
		{
			PostBack(b, Link(b, rowText, "edit"));
			List<string> fields = new List<string>();
			for (int i = 0; i < idValues.Length; i += 2)
				fields.AddRange(new[] { Field(b, idValues[i]), idValues[i + 1] });
			PostBack(b, Link(b, null, "update"), fields.ToArray());
		}

		[Fact]
		public void LocationTypesAreAddedEditedAndDeleted()
		{
			Browser b = Admin("admin/LocationTypes.aspx");
			AddRow(b, "btnAddNew", "Add new location type", "name", "Depot A " + tag);
			AddRow(b, "btnAddNew", "Add new location type", "name", "Depot B " + tag);
			Row(b, "Depot A " + tag);
			Row(b, "Depot B " + tag);

			EditRow(b, "Depot A " + tag, "name", "Depot C " + tag);
			Row(b, "Depot C " + tag);
			Assert.DoesNotContain("Depot A " + tag, b.Html);

			PostBack(b, Link(b, "Depot B " + tag, "delete"));
			Assert.DoesNotContain("Depot B " + tag, b.Html);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM LocationType WHERE name LIKE @n", "@n", "Depot _ " + tag));
		}

		[Fact]
		public void ResourcesCommandOpensTheLocationTypeWhoseResourcesAreTickedByType()
		{
			int lt = Insert("INSERT INTO LocationType (name) VALUES (@n)", "@n", "Yard " + tag);
			int rt = Insert("INSERT INTO ResourceType (name, inventoryClassId) VALUES (@n, 1)", "@n", "Tools " + tag);
			int saw = Insert("INSERT INTO Resource (name, resourceTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Saw " + tag, "@t", rt);
			int drill = Insert("INSERT INTO Resource (name, resourceTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Drill " + tag, "@t", rt);
			string held = "SELECT COUNT(*) FROM XrefLocationTypeResource WHERE locationTypeId = @lt AND resourceId = @r";
			Browser b = Admin("admin/LocationTypes.aspx");
			PostBack(b, Link(b, "Yard " + tag, "resources"));
			Assert.EndsWith("admin/ResourcesByLocationType.aspx", b.Url);
			Assert.Contains("location type Yard " + tag, b.Html);

			Submit(b, "nonRelatedResourceTypeId", rt.ToString(), "addNewResourceTypeId", "Add");
			Row(b, "Tools " + tag);
			Assert.Equal(1, Count(held, "@lt", lt, "@r", saw));
			Assert.Equal(1, Count(held, "@lt", lt, "@r", drill));

			PostBack(b, Link(b, "Tools " + tag, "expand"));
			string save = Regex.Match(b.Html, "name=\"([^\"]*dgResources[^\"]*)\" value=\"save\"").Groups[1].Value;
			Submit(b, Field(b, "ctl00", "Saw " + tag), null, save, "save");
			Assert.Equal(0, Count(held, "@lt", lt, "@r", saw));
			Assert.Equal(1, Count(held, "@lt", lt, "@r", drill));

			PostBack(b, Link(b, "Tools " + tag, "remove"));
			Assert.Equal(0, Count(held, "@lt", lt, "@r", drill));
			Assert.Contains("value=\"" + rt + "\">Tools " + tag + "</option>", b.Html);
		}

		[Fact]
		public void ResourceTypesAreAddedEditedAndDeletedAndTakeTheirClassDescriptors()
		{
			string descriptors = "SELECT COUNT(*) FROM XrefResourceTypeDataDescriptor x JOIN ResourceType t ON t.id = x.resourceTypeId WHERE t.name = @n";
			Browser b = Admin("resourcetypes.aspx");
			AddRow(b, "btnAddNew", "Add new resource type", "name", "Boats " + tag, "inventoryClassId", "1", "reportFrequency", "14", "displayOrder", "50");
			AddRow(b, "btnAddNew", "Add new resource type", "name", "Cranes " + tag, "inventoryClassId", "2", "reportFrequency", "", "displayOrder", "");
			Assert.Contains(">Boats " + tag + "</td><td>Equipment</td><td>14</td><td>50<", b.Html);
			Row(b, "Cranes " + tag);
			Assert.Equal(3, Count(descriptors, "@n", "Boats " + tag));

			EditRow(b, "Cranes " + tag, "name", "Hoists " + tag, "inventoryClassId", "3", "reportFrequency", "7", "displayOrder", "5");
			Assert.Contains(">Hoists " + tag + "</td><td>Personnel</td><td>7</td><td>5<", b.Html);
			Assert.Equal(2, Count(descriptors, "@n", "Hoists " + tag));

			PostBack(b, Link(b, "Boats " + tag, "delete"));
			Assert.DoesNotContain("Boats " + tag, b.Html);
			Assert.Equal(0, Count("SELECT COUNT(*) FROM ResourceType WHERE name = @n", "@n", "Boats " + tag));
		}

		[Fact]
		public void ResourcesAreListedByTypeAddedEditedAndDeleted()
		{
			int rt = Insert("INSERT INTO ResourceType (name, inventoryClassId) VALUES (@n, 1)", "@n", "Pumps " + tag);
			Browser b = Admin("resources.aspx");
			Submit(b, "__EVENTTARGET", "lstResourceTypeID", "lstResourceTypeID", "2");
			Row(b, "Ambulances");
			Submit(b, "__EVENTTARGET", "lstResourceTypeID", "lstResourceTypeID", rt.ToString());
			Assert.DoesNotContain(">Ambulances<", b.Html);
			AddRow(b, "btnAddNew", "Add new resource", "name", "Pump A " + tag, "unitCode", "EA", "isActive", "True");
			AddRow(b, "btnAddNew", "Add new resource", "name", "Pump B " + tag, "unitCode", "", "isActive", "False");
			Assert.Contains(">Pump A " + tag + "</td><td>ea</td><td>True</td><td>Pumps " + tag + "<", b.Html);
			Row(b, "Pump B " + tag);
			Assert.Equal(2, Count("SELECT COUNT(*) FROM Resource WHERE resourceTypeId = @t", "@t", rt));

			EditRow(b, "Pump B " + tag, "name", "Pump C " + tag, "unitCode", "GAL", "isActive", "True");
			Assert.Contains(">Pump C " + tag + "</td><td>gal</td><td>True<", b.Html);

			PostBack(b, Link(b, "Pump A " + tag, "delete"));
			Assert.DoesNotContain("Pump A " + tag, b.Html);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM Resource WHERE resourceTypeId = @t", "@t", rt));
		}

		[Fact]
		public void UnitsAreAddedEditedAndDeleted()
		{
			Browser b = Admin("admin/Units.aspx");
			AddRow(b, "addNewButton", "Add new unit", "code", "K" + tag, "name", "Keg", "abbreviation", "keg");
			AddRow(b, "addNewButton", "Add new unit", "code", "L" + tag, "name", "Litre", "abbreviation", "l");
			Assert.Contains(">K" + tag + "</td><td>Keg</td><td>keg<", b.Html);
			Row(b, "L" + tag);

			PostBack(b, Link(b, "K" + tag, "edit"));
			Assert.Contains("readonly", Regex.Match(b.Html, "<input[^>]*\\$code\"[^>]*>").Value);
			PostBack(b, Link(b, null, "update"), Field(b, "name"), "Keg of 50", Field(b, "abbreviation"), "keg50");
			Assert.Contains(">K" + tag + "</td><td>Keg of 50</td><td>keg50<", b.Html);

			PostBack(b, Link(b, "L" + tag, "delete"));
			Assert.DoesNotContain("L" + tag, b.Html);
			Assert.Equal(0, Count("SELECT COUNT(*) FROM Unit WHERE code = @c", "@c", "L" + tag));
		}

		[Fact]
		public void SystemParametersDeleteAllEmergencyInventoryOnly()
		{
			int location = Insert("INSERT INTO Location (name, locationTypeId, isActive) VALUES (@n, 1, 1)", "@n", "Store " + tag);
			int emergency = Insert("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, 1, 1004, 3)", "@l", location);
			int onHand = Insert("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, 1, 1001, 9)", "@l", location);
			Browser b = Admin("admin/SystemParameters.aspx");
			b.Submit("deleteEmergencyRecordsButton", "Delete all emergency inventory");
			Assert.Matches("alert\\('SUCCESS: [1-9][0-9]* record\\(s\\) deleted.'\\)", b.Html);
			Assert.Equal(0, Count("SELECT COUNT(*) FROM Inventory WHERE id = @i", "@i", emergency));
			Assert.Equal(1, Count("SELECT COUNT(*) FROM Inventory WHERE id = @i", "@i", onHand));
		}

		[Fact]
		public void DuplicateKeysShowThePrimaryKeyMessage()
		{
			Insert("INSERT INTO LocationType (name) VALUES (@n)", "@n", "Silo " + tag);
			int rt = Insert("INSERT INTO ResourceType (name, inventoryClassId) VALUES (@n, 1)", "@n", "Sheds " + tag);
			Insert("INSERT INTO Resource (name, resourceTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Shed " + tag, "@t", rt);
			site.Scalar("INSERT INTO Unit (code, name, abbreviation) VALUES (@c, 'Drum', 'dr')", "@c", "D" + tag);
			Browser b = Admin("admin/LocationTypes.aspx");
			AddRow(b, "btnAddNew", "Add new location type", "name", "Silo " + tag);
			Assert.Contains(KeyMessage, b.Html);

			b = Admin("resourcetypes.aspx");
			AddRow(b, "btnAddNew", "Add new resource type", "name", "Sheds " + tag, "inventoryClassId", "1", "reportFrequency", "", "displayOrder", "");
			Assert.Contains(KeyMessage, b.Html);

			b = Admin("resources.aspx");
			Submit(b, "__EVENTTARGET", "lstResourceTypeID", "lstResourceTypeID", rt.ToString());
			AddRow(b, "btnAddNew", "Add new resource", "name", "Shed " + tag, "unitCode", "", "isActive", "True");
			Assert.Contains(KeyMessage, b.Html);

			b = Admin("admin/Units.aspx");
			AddRow(b, "addNewButton", "Add new unit", "code", "D" + tag, "name", "Drum again", "abbreviation", "dr");
			Assert.Contains(KeyMessage, b.Html);
			// the failed insert stays an insert: saving again with another code adds the unit
			PostBack(b, Link(b, null, "save new"), Field(b, "code"), "E" + tag, Field(b, "name"), "Drum again", Field(b, "abbreviation"), "dr");
			Assert.Contains(">E" + tag + "</td><td>Drum again<", b.Html);
			Assert.Equal("Drum", site.Scalar("SELECT name FROM Unit WHERE code = @d", "@d", "D" + tag));
		}

		[Fact]
		public void DeletingARecordInUseShowsWhatUsesIt()
		{
			int lt = Insert("INSERT INTO LocationType (name) VALUES (@n)", "@n", "Barn " + tag);
			int location = Insert("INSERT INTO Location (name, locationTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Farm " + tag, "@t", lt);
			int rt = Insert("INSERT INTO ResourceType (name, inventoryClassId) VALUES (@n, 1)", "@n", "Mowers " + tag);
			int mower = Insert("INSERT INTO Resource (name, resourceTypeId, isActive) VALUES (@n, @t, 1)", "@n", "Mower " + tag, "@t", rt);
			site.Scalar("INSERT INTO XrefLocationTypeResource (locationTypeId, resourceId) VALUES (@l, @r)", "@l", lt, "@r", mower);
			site.Scalar("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, @r, 1001, 2)", "@l", location, "@r", mower);
			site.Scalar("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, @r, 1004, NULL)", "@l", location, "@r", mower);

			Browser b = Admin("admin/LocationTypes.aspx");
			PostBack(b, Link(b, "Barn " + tag, "delete"));
			Assert.Contains("ERROR: Cannot delete this location type as it is used by at least one location.", b.Html);
			Row(b, "Barn " + tag);

			b = Admin("resourcetypes.aspx");
			PostBack(b, Link(b, "Mowers " + tag, "delete"));
			Assert.Contains("ERROR: Cannot delete this Resource Type as it is used by at least one resource.", b.Html);

			b = Admin("resources.aspx");
			Submit(b, "__EVENTTARGET", "lstResourceTypeID", "lstResourceTypeID", rt.ToString());
			PostBack(b, Link(b, "Mower " + tag, "delete"));
			Assert.Contains("ERROR: Cannot delete this Resource as it is used by at least one inventory record.", b.Html);
			// the three deletes ran in one transaction: the empty inventory row and the link are back
			Assert.Equal(2, Count("SELECT COUNT(*) FROM Inventory WHERE resourceId = @r", "@r", mower));
			Assert.Equal(1, Count("SELECT COUNT(*) FROM XrefLocationTypeResource WHERE resourceId = @r", "@r", mower));
		}
	}
}
