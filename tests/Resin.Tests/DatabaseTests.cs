/*
 * Runs the application's data-access helpers and stored procedures against the test site's
 * database through SqlClient. Results are read both on the test's own connection and through
 * site.Scalar. Each test opens its own connection with Open and disposes it. Rows inserted outside
 * a rolled-back transaction stay in the database afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using Jalsano.Data.SqlClient;
using Xunit;

namespace Resin.Tests
{
	/// <summary>
	/// The database script through the SQL Server stand-in, as the application's own code uses it.
	/// </summary>
	[Collection("site")]
	public class DatabaseTests
	{
		/// <summary>
		/// Shared site of the "site" collection, giving the connection string and direct SQL.
		/// </summary>
		readonly SiteFixture site;
		public DatabaseTests(SiteFixture site) { this.site = site; }

		/// <summary>
		/// The caller owns the returned open connection and must dispose it.
		/// </summary>
		SqlConnection Open()
		{
			SqlConnection conn = new SqlConnection(site.ConnString);
			conn.Open();
			return conn;
		}

		[Fact]
		public void GeneratedInsertReturnsTheNewIdAndDuplicatesFailWith2627()
		{
			using (SqlConnection conn = Open())
			{
				// The insert is built from the Organization columns and filled from form-style
				// values, where "on", as a ticked checkbox sends, is stored as true.
				DataTable schema = SqlClientUtils.GetSchemaTable("Organization", conn);
				SqlCommand com = SqlClientUtils.CreateInsertCommand(schema);
				SqlClientUtils.BindParameters(com.Parameters, new NameValueCollection { { "name", "Db Test Org" }, { "isDataEnterer", "on" } });
				// Appending SELECT @@IDENTITY makes ExecuteScalar return the new row's id.
				com.CommandText += "SELECT @@IDENTITY;";
				com.Connection = conn;
				int id = Convert.ToInt32(com.ExecuteScalar());
				Assert.Equal("Db Test Org", site.Scalar("SELECT name FROM Organization WHERE id = @id", "@id", id));
				Assert.Equal(true, site.Scalar("SELECT isDataEnterer FROM Organization WHERE id = @id", "@id", id));

				// Running the same command again inserts the same name, and the database refuses
				// it with error 2627, a unique key violation.
				SqlException e = Assert.Throws<SqlException>(() => com.ExecuteScalar());
				Assert.Equal(2627, e.Number);
			}
		}

		[Fact]
		public void SignInProceduresKnowTheSeededAdmin()
		{
			// The password is the MD5 of its UTF-16 bytes, written by BitConverter as
			// hyphen-separated hex pairs; this string is what the procedures are given.
			string hash = BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.Unicode.GetBytes("admin")));
			using (SqlConnection conn = Open())
			{
				SqlCommand com = new SqlCommand("Auth_DataUserType", conn) { CommandType = CommandType.StoredProcedure };
				com.Parameters.Add(new SqlParameter("@credName", "admin"));
				com.Parameters.Add(new SqlParameter("@credPass", hash));
				Assert.Equal(false, com.ExecuteScalar());

				// The same command and credential parameters are reused for Auth; only the
				// procedure name changes.
				com.CommandText = "Auth";
				using (SqlDataReader dr = com.ExecuteReader())
				{
					Assert.True(dr.Read());
					Assert.Equal(1, dr.GetInt32(dr.GetOrdinal("id")));
					Assert.Equal(1, dr.GetInt32(dr.GetOrdinal("organizationId")));
					Assert.False(string.IsNullOrEmpty(dr.GetString(dr.GetOrdinal("organizationName"))));
				}

				com.CommandText = "SelectUserRoles";
				// SelectUserRoles takes only @userId, so the credential parameters are cleared
				// first.
				com.Parameters.Clear();
				com.Parameters.Add(new SqlParameter("@userId", 1));
				List<int> roles = new List<int>();
				using (SqlDataReader dr = com.ExecuteReader())
					while (dr.Read())
						roles.Add(dr.GetInt32(dr.GetOrdinal("roleId")));
				Assert.Contains(1002, roles);
				Assert.Contains(1007, roles);
			}
		}

		[Fact]
		public void AggregateByCountySumsTheEnteredInventory()
		{
			// A new type with one resource and one descriptor gets values 5 and 7 at two new
			// locations in county 1.
			int type = Convert.ToInt32(site.Scalar("INSERT INTO ResourceType (name) VALUES ('Db Test Type'); SELECT SCOPE_IDENTITY();"));
			int resource = Convert.ToInt32(site.Scalar("INSERT INTO Resource (name, resourceTypeId) VALUES ('Db Test Cots', @t); SELECT SCOPE_IDENTITY();", "@t", type));
			int descriptor = Convert.ToInt32(site.Scalar("SELECT MIN(id) FROM DataDescriptor"));
			site.Scalar("INSERT INTO XrefResourceTypeDataDescriptor (resourceTypeId, dataDescriptorId) VALUES (@t, @d)", "@t", type, "@d", descriptor);
			foreach (int value in new[] { 5, 7 })
			{
				int location = Convert.ToInt32(site.Scalar("INSERT INTO Location (name, locationTypeId, countyId) VALUES (@n, 1, 1); SELECT SCOPE_IDENTITY();", "@n", "Db Test Site " + value));
				site.Scalar("INSERT INTO Inventory (locationId, resourceId, dataDescriptorId, value) VALUES (@l, @r, @d, @v)", "@l", location, "@r", resource, "@d", descriptor, "@v", value);
			}
			using (SqlConnection conn = Open())
			{
				SqlCommand com = new SqlCommand("SelectAggregateInventoryByCounty", conn) { CommandType = CommandType.StoredProcedure };
				com.Parameters.Add(new SqlParameter("@resourceTypeId", type));
				com.Parameters.Add(new SqlParameter("@countyIds", "1"));
				DataSet ds = new DataSet();
				new SqlDataAdapter(com).Fill(ds);
				// The procedure returns more than one result set; the second holds the per-county
				// totals, here 5 + 7 = 12 over 2 locations.
				DataRow row = ds.Tables[1].Rows[0];
				Assert.Equal(12, row["value"]);
				Assert.Equal(2, row["locationCount"]);
			}
		}

		[Fact]
		public void RolledBackTransactionLeavesNoRow()
		{
			using (SqlConnection conn = Open())
			{
				// Every command on this connection must carry the transaction while it is open.
				SqlTransaction trans = conn.BeginTransaction();
				new SqlCommand("INSERT INTO Unit (code, name) VALUES ('dbtx', 'Rolled back')", conn, trans).ExecuteNonQuery();
				Assert.Equal(1, new SqlCommand("SELECT COUNT(*) FROM Unit WHERE code = 'dbtx'", conn, trans).ExecuteScalar());
				trans.Rollback();
			}
			// The count is taken through site.Scalar after the connection is disposed, so it sees
			// only committed data.
			Assert.Equal(0, site.Scalar("SELECT COUNT(*) FROM Unit WHERE code = 'dbtx'"));
		}
	}
}
