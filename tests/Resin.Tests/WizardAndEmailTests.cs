/*
 * Drives the admin's new-location wizard and the send-email page through Browser, then checks the
 * outcome in the database through site.Scalar and in the .eml files under MailDir. Each test puts
 * a random six-character id into its names, because every test of the collection shares one
 * database. Wizard fills step 1, a test then picks or creates the organization, and SaveUser
 * completes the user step. ChooseLocations seeds an organization with a manager and two locations
 * and ticks them on Locations.aspx to reach SendEmail.aspx. Received then picks the sent messages
 * out by subject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Resin.Tests
{
	/// <summary>
	/// admin/NewLocationWizard.aspx and admin/SendEmail.aspx (reached from Locations.aspx) driven as
	/// an admin drives them.
	/// </summary>
	[Collection("site")]
	public class WizardAndEmailTests
	{
		readonly SiteFixture site;
		public WizardAndEmailTests(SiteFixture site) { this.site = site; }

		/// <summary>
		/// Fills step 1 with fixed lookup ids and leaves the browser on step 2, the organization
		/// step.
		/// </summary>
		Browser Wizard(string location)
		{
			Browser b = site.Admin("admin/NewLocationWizard.aspx");
			b.Submit("locationName", location, "locationTypeId", "3", "cityId", "2", "stateId", "1",
				"countyId", "1", "contactName", "Shelter Desk", "continueButton", "continue >");
			Assert.Contains("Step 2", b.Html);
			return b;
		}

		/// <summary>
		/// Fills the last step with matching passwords. The roles are looked up by name rather than
		/// by fixed ids.
		/// </summary>
		void SaveUser(Browser b, string login, string password)
		{
			b.Submit("username", "User " + login, "email", login + "@wizard.example", "credName", login, "credPass", password,
				"credPass2", password, "roleId", RoleId("DataManager"), "outputRoleId", RoleId("ResponseDirector"), "continueButton", "save");
		}

		/// <summary>
		/// Scalar gives null when no role has the name, and ToString then throws.
		/// </summary>
		string RoleId(string name) { return site.Scalar("SELECT id FROM Role WHERE name = @n", "@n", name).ToString(); }

		/// <summary>
		/// Null when no location has the name, which lets the rollback and validator tests prove
		/// nothing was saved.
		/// </summary>
		object LocationOrg(string location)
		{
			return site.Scalar("SELECT dataEntryOrganizationId FROM Location WHERE name = @n", "@n", location);
		}

		[Fact]
		public void WizardAddsLocationNewOrganizationAndUserWhoCanSignIn()
		{
			string id = Guid.NewGuid().ToString("N").Substring(0, 6);
			Browser b = Wizard("Wizard Shelter " + id);
			// The postback switches step 2 to the form for a new organization.
			b.PostBack("toggleOrgPanel");
			Assert.Contains("or choose an existing organization", b.Html);
			b.Submit("newOrganzationName", "Wizard Org " + id, "continueButton", "continue >");
			Assert.Contains("Step 3", b.Html);
			// Going back and checking the field's value shows that step 2 kept the organization
			// name entered before.
			b.Submit("backButton", "< back");
			Assert.Contains("value=\"Wizard Org " + id + "\"", b.Html);
			b.Submit("continueButton", "continue >");
			SaveUser(b, "wiz" + id, "pw" + id);

			Assert.Contains("Your new location, organization, and user have been added.", b.Html);
			object org = site.Scalar("SELECT id FROM Organization WHERE name = @n", "@n", "Wizard Org " + id);
			Assert.Equal(Convert.ToInt64(org), Convert.ToInt64(LocationOrg("Wizard Shelter " + id)));
			Assert.Equal(1L, Convert.ToInt64(site.Scalar("SELECT isActive FROM Location WHERE name = @n", "@n", "Wizard Shelter " + id)));
			Assert.Equal(Convert.ToInt64(org), Convert.ToInt64(site.Scalar("SELECT organizationId FROM [User] WHERE credName = @n", "@n", "wiz" + id)));
			// DataManager brings DataEnterer; ResponseDirector brings ExternalVIP
			Assert.Equal(4L, Convert.ToInt64(site.Scalar("SELECT COUNT(*) FROM XrefUserRole x JOIN [User] u ON u.id = x.userId WHERE u.credName = @n", "@n", "wiz" + id)));

			// Signing in with the wizard's credentials shows that the saved password matches what
			// the sign-in page checks.
			Browser user = new Browser(site.BaseUrl).Login("wiz" + id, "pw" + id);
			Assert.EndsWith("/manager/default.aspx", user.Url);
		}

		[Fact]
		public void WizardWithExistingOrganizationAddsNoOrganization()
		{
			string id = Guid.NewGuid().ToString("N").Substring(0, 6);
			// Counted before the wizard runs. The later count must equal it, as both are boxed
			// values of the same type.
			object orgs = site.Scalar("SELECT COUNT(*) FROM Organization");
			Browser b = Wizard("Wizard Station " + id);
			// Organization 1 is the id that LocationOrg must give afterwards.
			b.Submit("existingOrganizationId", "1", "continueButton", "continue >");
			SaveUser(b, "wiz" + id, "pw" + id);

			Assert.Contains("Your new location and user have been added.", b.Html);
			Assert.Equal(1L, Convert.ToInt64(LocationOrg("Wizard Station " + id)));
			Assert.Equal(orgs, site.Scalar("SELECT COUNT(*) FROM Organization"));
		}

		[Fact]
		public void WizardFailingInsertRollsBackLocationAndOrganization()
		{
			string id = Guid.NewGuid().ToString("N").Substring(0, 6);
			Browser b = Wizard("Wizard Clinic " + id);
			b.PostBack("toggleOrgPanel");
			b.Submit("newOrganzationName", "Wizard Org " + id, "continueButton", "continue >");
			// Reusing the existing admin login makes the save fail. The asserts then require that
			// neither the location nor the new organization was left behind.
			SaveUser(b, "admin", "pw");

			Assert.Contains("Error occured while inserting data", b.Html);
			Assert.DoesNotContain("Error occured while performing rollback", b.Html);
			Assert.DoesNotContain("have been added", b.Html);
			Assert.Contains("Step 3", b.Html);
			Assert.Null(LocationOrg("Wizard Clinic " + id));
			Assert.Null(site.Scalar("SELECT id FROM Organization WHERE name = @n", "@n", "Wizard Org " + id));
		}

		[Fact]
		public void WizardValidatorsStopEachStep()
		{
			string id = Guid.NewGuid().ToString("N").Substring(0, 6);
			Browser b = site.Admin("admin/NewLocationWizard.aspx");
			// An empty step 1 must stop on its location-type validator.
			b.Submit("continueButton", "continue >");
			Assert.Contains("Please choose the location type.", b.Html);
			Assert.Contains("Step 1", b.Html);

			b = Wizard("Wizard Depot " + id);
			b.Submit("continueButton", "continue >");
			Assert.Contains("Please choose an organization.", b.Html);
			b.Submit("existingOrganizationId", "1", "continueButton", "continue >");
			// The passwords differ, so the step stays at 3 and the location is never saved.
			b.Submit("username", "User " + id, "credName", "wiz" + id, "credPass", "one", "credPass2", "two", "continueButton", "save");
			Assert.Contains("The passwords do not match.", b.Html);
			Assert.Contains("Step 3", b.Html);
			Assert.Null(LocationOrg("Wizard Depot " + id));
		}

		/// <summary>
		/// An organization with a data manager who has an e-mail address, and two of its locations
		/// with emergency contacts; chosen on Locations.aspx, which opens admin/SendEmail.aspx.
		/// </summary>
		Browser ChooseLocations(string id)
		{
			// The manager's address also serves as its login name.
			string m = "m" + id + "@mail.example";
			// One batch, where each insert finds the organization or user by name. The id in the
			// names keeps those lookups to the rows made here.
			site.Scalar("INSERT INTO Organization (name, isDataEnterer, isResourceOwner) VALUES (@o, 1, 1);"
				+ "INSERT INTO [User] (name, email, credName, credPass, organizationId) SELECT 'Manager', @m, @m, 'x', id FROM Organization WHERE name = @o;"
				+ "INSERT INTO XrefUserRole (userId, roleId) SELECT u.id, r.id FROM [User] u, Role r WHERE u.credName = @m AND r.name = 'DataManager';"
				+ "INSERT INTO Location (name, locationTypeId, contactName, contactEmail, isActive, dataEntryOrganizationId, resourceOwnerOrganizationId) SELECT @a, 1, 'Desk A', @ma, 1, id, id FROM Organization WHERE name = @o;"
				+ "INSERT INTO Location (name, locationTypeId, contactName, contactEmail, isActive, dataEntryOrganizationId, resourceOwnerOrganizationId) SELECT @b, 1, 'Desk B', @mb, 1, id, id FROM Organization WHERE name = @o;",
				"@o", "Mail Org " + id, "@m", m, "@a", "Mail Org " + id + " A", "@ma", "a" + m, "@b", "Mail Org " + id + " B", "@mb", "b" + m);
			Browser b = site.Admin("Locations.aspx");
			// The test relies on this listing showing both new locations, so their checkboxes can
			// be found.
			b.Submit("resultsPerPage", "-1", "filterButton", "Filter");
			List<string> checks = new List<string>();
			foreach (string suffix in new[] { " A", " B" })
			{
				string location = site.Scalar("SELECT id FROM Location WHERE name = @n", "@n", "Mail Org " + id + suffix).ToString();
				// The checkbox is found by its value, the location id. Sending its name with that
				// value ticks it.
				Match box = Regex.Match(b.Html, "<input name=\"([^\"]*emailLocationId)\"[^>]*value=\"" + location + "\"");
				checks.AddRange(new[] { box.Groups[1].Value, location });
			}
			// Including the button's name is what marks it as clicked. Its value is not otherwise
			// used here.
			checks.AddRange(new[] { "sendEmailButton", "x" });
			b.Submit(checks.ToArray());
			Assert.EndsWith("/admin/SendEmail.aspx", b.Url);
			Assert.Contains("Mail Org " + id + " A", b.Html);
			Assert.Contains("Mail Org " + id + " B", b.Html);
			return b;
		}

		/// <summary>The envelope recipients of each message the receiver got with the subject.</summary>
		List<string> Received(string subject)
		{
			List<string> to = new List<string>();
			foreach (string file in Directory.GetFiles(site.MailDir, "*.eml"))
			{
				string text = File.ReadAllText(file);
				// Matching "\nSubject: " through "\r" takes only a whole CRLF-ended header line,
				// so a longer subject doesn't match.
				if (text.Contains("\nSubject: " + subject + "\r"))
				{
					Assert.Contains("X-Envelope-From: resin@localhost", text);
					Assert.Contains("Please check your inventory.", text);
					to.Add(Regex.Match(text, "X-Envelope-To: (.*?)\r").Groups[1].Value);
				}
			}
			// Sorting makes the order of files irrelevant. The expected lists are written in
			// sorted order.
			to.Sort();
			return to;
		}

		[Fact]
		public void SendEmailMailsEachContactOfTheChosenLocationsOnce()
		{
			string id = Guid.NewGuid().ToString("N").Substring(0, 6), m = "m" + id + "@mail.example";
			Browser b = ChooseLocations(id);
			Assert.Contains("resin@localhost", b.Html);
			b.Submit("subject", "Drill " + id, "message", "Please check your inventory.", "btnSend", "Send");

			// By default both contacts and the manager get the message once each. Sorted, that
			// gives "a…", "b…", then "m…".
			Assert.Equal(new List<string> { "a" + m, "b" + m, m }, Received("Drill " + id));
			Assert.Contains("The message was sent to:", b.Html);
			Assert.Contains("Desk A", b.Html);
			Assert.Contains("Manager", b.Html);
		}

		[Fact]
		public void SendEmailRecipientChoiceAndRequiredFields()
		{
			string id = Guid.NewGuid().ToString("N").Substring(0, 6), m = "m" + id + "@mail.example";
			Browser b = ChooseLocations(id);
			// Blank subject and message must show both required-field messages.
			b.Submit("subject", "", "message", "", "btnSend", "Send");
			Assert.Contains("Please enter a subject.", b.Html);
			Assert.Contains("Please enter a message.", b.Html);

			b.Submit("subject", "Contacts " + id, "message", "Please check your inventory.", "recipients", "emergencyContactRadioButton", "btnSend", "Send");
			Assert.Equal(new List<string> { "a" + m, "b" + m }, Received("Contacts " + id));

			// A fresh organization gives a manager whose address differs from the first one.
			// Filtering by subject keeps earlier messages out.
			b = ChooseLocations(id + "x");
			b.Submit("subject", "Managers " + id, "message", "Please check your inventory.", "recipients", "dataManagerRadioButton", "btnSend", "Send");
			Assert.Equal(new List<string> { "m" + id + "x@mail.example" }, Received("Managers " + id));
		}
	}
}
