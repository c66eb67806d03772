/*
 * Unit tests of the SqlClientUtils command builders and the web control helpers, run without the
 * site or a database. Schema builds a DataTable shaped like a schema table for a User table whose
 * key id is an identity. The builder tests check the SQL text and parameters produced from it. The
 * control tests build controls in memory and bind them to small DataTables.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using Jalsano.Data.SqlClient;
using Jalsano.Web.UI.WebControls;
using Xunit;

namespace Resin.Tests
{
	public class LibraryTests
	{
		/// <summary>
		/// One row per column, with its name, its SqlDbType stored as int, its size and its
		/// identity and key flags.
		/// </summary>
		static DataTable Schema()
		{
			DataTable dt = new DataTable("User");
			dt.Columns.Add("ColumnName", typeof(string));
			dt.Columns.Add("ProviderType", typeof(int));
			dt.Columns.Add("ColumnSize", typeof(int));
			dt.Columns.Add("IsIdentity", typeof(bool));
			dt.Columns.Add("IsKey", typeof(bool));
			dt.Rows.Add("id", (int)SqlDbType.Int, 4, true, true);
			dt.Rows.Add("name", (int)SqlDbType.NVarChar, 50, false, false);
			dt.Rows.Add("organizationId", (int)SqlDbType.Int, 4, false, false);
			dt.Rows.Add("isActiveRecord", (int)SqlDbType.Bit, 1, false, false);
			return dt;
		}

		[Fact]
		public void InsertLeavesOutTheIdentityAndSkippedColumns()
		{
			// The identity id and the skipped isActiveRecord are left out, leaving two columns and
			// two parameters.
			SqlCommand com = SqlClientUtils.CreateInsertCommand(Schema(), new[] { "isActiveRecord" });
			Assert.Equal("INSERT INTO [User] ([name], [organizationId]) VALUES (@name, @organizationId);", com.CommandText);
			Assert.Equal(2, com.Parameters.Count);
		}

		[Fact]
		public void UpdateKeysOnIdAndLeavesOutExcludedColumns()
		{
			// The key id goes to the WHERE clause, and the excluded organizationId is missing from
			// SET.
			SqlCommand com = SqlClientUtils.CreateUpdateCommand(Schema(), "organizationId");
			Assert.Equal("UPDATE [User] SET [name] = @name, [isActiveRecord] = @isActiveRecord WHERE [id] = @id;", com.CommandText);
			Assert.True(com.Parameters.Contains("@id"));
		}

		[Fact]
		public void BindParametersTakesFormValuesButKeepsValuesAlreadySet()
		{
			SqlCommand com = SqlClientUtils.CreateUpdateCommand(Schema());
			// A parameter that already has a value keeps it, so the form's id 99 is ignored. An
			// empty string becomes DBNull, and the bit column absent from the form becomes false,
			// as an unticked checkbox would.
			com.Parameters["@id"].Value = 7;
			NameValueCollection form = new NameValueCollection { { "id", "99" }, { "name", "Ann" }, { "organizationId", "" } };
			SqlClientUtils.BindParameters(com.Parameters, form);
			Assert.Equal(7, com.Parameters["@id"].Value);
			Assert.Equal("Ann", com.Parameters["@name"].Value);
			Assert.Equal(DBNull.Value, com.Parameters["@organizationId"].Value);
			Assert.Equal(false, com.Parameters["@isActiveRecord"].Value);
		}

		[Fact]
		public void FixCurrentPageIndexMovesBackToTheLastPage()
		{
			DataTable rows = new DataTable();
			rows.Columns.Add("id", typeof(int));
			for (int i = 0; i < 10; i++)
				rows.Rows.Add(i);
			// Ten rows at 5 per page make pages 0 and 1, so page index 3 is moved back to 1, and
			// an index already in range stays as it is.
			DataGrid grid = new DataGrid { AllowPaging = true, PageSize = 5, CurrentPageIndex = 3, DataSource = rows };
			Assert.Equal(1, WebControlUtils.FixCurrentPageIndex(grid));
			grid.CurrentPageIndex = 1;
			Assert.Equal(1, WebControlUtils.FixCurrentPageIndex(grid));
		}

		[Fact]
		public void DataGridPlusMovesToThePageAndRowOfEditItemId()
		{
			DataTable rows = new DataTable();
			rows.Columns.Add("id", typeof(int));
			for (int i = 0; i < 30; i++)
				rows.Rows.Add(100 + i);
			// Id 123 is row 23 of the data; at 10 per page that is page 2, row 3 within the page.
			DataGridPlus grid = new DataGridPlus { AllowPaging = true, PageSize = 10, DataKeyField = "id", DataSource = rows, EditItemId = 123 };
			grid.DataBind();
			Assert.Equal(2, grid.CurrentPageIndex);
			Assert.Equal(3, grid.EditItemIndex);
		}

		[Fact]
		public void DoubleListRaisesItsLoadEventAndSetsButtonTextsAfterTheButtonTypeChanges()
		{
			DoubleList list = new DoubleList();
			bool loaded = false;
			list.Load += delegate { loaded = true; };
			// OnLoad is protected, so it is invoked by reflection to raise Load.
			typeof(System.Web.UI.Control).GetMethod("OnLoad", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(list, new object[] { EventArgs.Empty });
			Assert.True(loaded);
			list.AddToChosenButtonText = "Add";
			// Changing the button type between setting the two texts must not lose the text set
			// afterwards.
			list.ButtonType = Jalsano.Web.UI.WebControls.ButtonType.LinkButton;
			list.RemoveFromChosenButtonText = "Remove";
			Assert.Equal("Remove", ((Button)list.FindControl("removeFromChosenButton")).Text);
		}

		[Fact]
		public void DoubleListJoinsTheChosenValues()
		{
			DoubleList list = new DoubleList();
			list.ChosenListBox.Items.Clear();
			list.ChosenListBox.Items.Add(new ListItem("Adams", "3"));
			list.ChosenListBox.Items.Add(new ListItem("Brown", "5"));
			// Values are joined by a bare comma and texts by a comma and a space.
			Assert.Equal("3,5", list.ChosenListValueString);
			Assert.Equal("Adams, Brown", list.ChosenListTextString);
		}
	}
}
