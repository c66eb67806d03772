/*
 * Shows the reports allowed for the current output privilege level in a DataGrid, grouped under
 * inserted category header rows, and lets admins edit a report's name, description, display order,
 * minimum role and category in place. OnInit builds one SqlCommand and adapter per request and
 * wires the grid events. BindData runs a stored procedure through that command, adds header rows
 * and binds. Binding raises dg_DataBinding, which locates columns and toggles them by edit mode,
 * then dg_ItemDataBound, which fills each row. Updates rebuild the command from the Report schema,
 * bind posted values and redirect.
 */
namespace Resin.common {
	#region Imports

	using System;
	using System.Data;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.UI.HtmlControls;
	using System.Data.Common;
	using System.Data.SqlClient;
	using System.Data.OleDb;

	using Jalsano.Data;
	using Jalsano.Data.SqlClient;

	#endregion

	public class Reports : ResinPage {

		#region Helper Attributes

		/// <summary>
		/// Shared by BindData, dg_ItemDataBound and dg_UpdateCommand; dg_UpdateCommand replaces it
		/// with a generated update command.
		/// </summary>
		private SqlCommand com;
		private SqlDataAdapter sda;
		private DataTable dt;

		protected DataGrid dg;

		/// <summary>
		/// Column positions found by dg_DataBinding from each column's SortExpression; they stay 0
		/// until that handler runs.
		/// </summary>
		private int htmlLinkCellIndex;
		private int excelLinkCellIndex;
		private int roleCellIndex;
		private int categoryCellIndex;
		private int displayOrderCellIndex;
		private int editCommandCellIndex;

		protected string htmlLinkText = "HTML";
		protected string excelLinkText = "Excel";

		#endregion
	
		#region Event Handlers

		/// <summary>
		/// Data is bound only on the first request, but column visibility is set on every request
		/// because it follows the IsAdmin check.
		/// </summary>
		protected virtual void Page_Load(Object sender, EventArgs e) {
			if (!IsPostBack) {
				BindData();
			}
			SetColumnVisibility();
		}

		#endregion

		#region Helper Methods

		private void BindData() {
			com.CommandText = "SelectReportsByPrivilegeLevel";
			com.CommandType = CommandType.StoredProcedure;
			com.Parameters.Add("@privilegeLevel", (int)so.HighestOutputPrivilege);
			// The map-report parameter is added only when UseEsri is set; otherwise the procedure
			// is called without it.
			if (EsriObject.UseEsri) {
				com.Parameters.Add("@includeMapReports", 1);
			}
			dt = new DataTable();
			sda.Fill(dt);
			// Header rows are added before binding so dg_ItemDataBound can render them as spanning
			// category titles.
			dt = AddCategoryHeaderRows(dt);
			dg.DataSource = dt;
			// DataKeys then hold report ids, which dg_UpdateCommand reads; header rows carry the
			// id -1.
			dg.DataKeyField = "id";
			dg.DataBind();
		}

		private void SetColumnVisibility() {
			if (so.IsAdmin) {
				dg.Columns[roleCellIndex].Visible = true;
				dg.Columns[displayOrderCellIndex].Visible = true;
				dg.Columns[editCommandCellIndex].Visible = true;
			}
			else {
				dg.Columns[roleCellIndex].Visible = false;
				dg.Columns[displayOrderCellIndex].Visible = false;
				dg.Columns[editCommandCellIndex].Visible = false;
			}
		}

		#endregion

		#region Override Event Handlers

		/// <summary>
		/// The edit column is recognised by its type, the rest by SortExpression. While a row is in
		/// edit, the category column shows and the two link columns hide; otherwise the reverse.
		/// </summary>
		private void dg_DataBinding(Object sender, EventArgs e) {
			for (int i = 0; i < dg.Columns.Count; i++) {
				DataGridColumn column = dg.Columns[i];
				if (column.SortExpression.CompareTo("htmlLink") == 0) {
					htmlLinkCellIndex = i;
				}
				else if (column.SortExpression.CompareTo("excelLink") == 0) {
					excelLinkCellIndex = i;
				}
				else if (column.SortExpression.CompareTo("roleName") == 0) {
					roleCellIndex = i;
				}
				else if (column.SortExpression.CompareTo("categoryName") == 0) {
					categoryCellIndex = i;
				}
				else if (column.SortExpression.CompareTo("displayOrder") == 0) {
					displayOrderCellIndex = i;
				}
				else if (column is EditCommandColumn) {
					editCommandCellIndex = i;
				}
			}
			if (dg.EditItemIndex != -1) {
				dg.Columns[categoryCellIndex].Visible = true;
				dg.Columns[htmlLinkCellIndex].Visible = false;
				dg.Columns[excelLinkCellIndex].Visible = false;
			}
			else {
				dg.Columns[categoryCellIndex].Visible = false;
				dg.Columns[htmlLinkCellIndex].Visible = true;
				dg.Columns[excelLinkCellIndex].Visible = true;
			}
		}

		private void dg_ItemDataBound(Object sender, DataGridItemEventArgs e) {
			DataRowView dr = (DataRowView)e.Item.DataItem;
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) {
				// A header row hides every cell after the first and widens the first to span them
				// all, so with 8 cells, cell 0 gets ColumnSpan 8 and the header style.
				if (dr["id"].ToString().CompareTo("-1") == 0) {
					for (int i = 1; i < e.Item.Cells.Count; i++) {
						e.Item.Cells[i].Visible = false;
					}
					e.Item.Cells[0].ColumnSpan = e.Item.Cells.Count;
					e.Item.Cells[0].CssClass = "DataGridHeader";
				}
				else {
					if ((bool)dr["isInHtmlFormat"]) {
						HyperLink link = (HyperLink)e.Item.Cells[htmlLinkCellIndex].Controls[0];
						// Links point to fileName under the application's analysis folder; the
						// Excel link adds reporttype=excel to the same URL.
						link.NavigateUrl = Application["appPath"] + "analysis/" + dr["fileName"].ToString();
						link.Text = htmlLinkText;
					}
					if ((bool)dr["isInExcelFormat"]) {
						HyperLink link = (HyperLink)e.Item.Cells[excelLinkCellIndex].Controls[0];
						link.NavigateUrl = Application["appPath"] + "analysis/" + dr["fileName"].ToString() + "?reporttype=excel";
						link.Text = excelLinkText;
					}
				}
			}
			else if (e.Item.ItemType == ListItemType.EditItem) {
				((TextBox)e.Item.FindControl("name")).Text = dr["name"].ToString();
				((TextBox)e.Item.FindControl("description")).Text = dr["description"].ToString();
				((TextBox)e.Item.FindControl("displayOrder")).Text = dr["displayOrder"].ToString();

				// Fills the role list with output roles and selects the report's current minimum
				// role. That role must appear in the list, since FindByValue gives null when
				// nothing matches.
				com.CommandText = "SELECT id, name FROM Role WHERE type = 'output';";
				com.Parameters.Clear();
				com.CommandType = CommandType.Text;
				if (com.Connection.State != ConnectionState.Open) com.Connection.Open();
				SqlDataReader temp = com.ExecuteReader();
				ListBox lb = (ListBox)e.Item.FindControl("minimumRoleId");
				lb.DataSource = temp;
				lb.DataTextField = "name";
				lb.DataValueField = "id";
				lb.DataBind();
				lb.Items.FindByValue(dr["minimumRoleId"].ToString()).Selected = true;
				temp.Close();

				com.CommandText = "SELECT id, name FROM ReportCategory ORDER BY id;";
				com.Parameters.Clear();
				com.CommandType = CommandType.Text;
				if (com.Connection.State != ConnectionState.Open) com.Connection.Open();
				temp = com.ExecuteReader();
				lb = (ListBox)e.Item.FindControl("reportCategoryId");
				lb.DataSource = temp;
				lb.DataTextField = "name";
				lb.DataValueField = "id";
				lb.DataBind();
				temp.Close();
				// The connection is closed once both lists have been read.
				com.Connection.Close();
				lb.Items.FindByValue(dr["reportCategoryId"].ToString()).Selected = true;
			}
		}

		private void dg_EditCommand(Object sender, DataGridCommandEventArgs e) {
			dg.EditItemIndex = (int)e.Item.ItemIndex;
			BindData();
		}

		private void dg_CancelCommand(Object sender, DataGridCommandEventArgs e) {
			dg.EditItemIndex = -1;
			BindData();
		}

		private void dg_UpdateCommand(Object sender, DataGridCommandEventArgs e) {
			string[] checkboxFields = new string[3] { "fileName", "isInHtmlFormat", "isInExcelFormat" };
			com.CommandText = "SELECT * FROM Report";
			if (com.Connection.State != ConnectionState.Open) com.Connection.Open();
			// SchemaOnly returns column metadata without rows. Naming the schema table Report
			// gives the generated update command its table.
			SqlDataReader dr = com.ExecuteReader(CommandBehavior.SchemaOnly);
			DataTable schemaTable = dr.GetSchemaTable();
			dr.Close();
			schemaTable.TableName = "Report";
			// The generated command has no connection of its own, so the page's connection is
			// assigned again.
			com = Jalsano.Data.SqlClient.SqlClientUtils.CreateUpdateCommand(schemaTable, checkboxFields);
			com.Connection = conn;
			Jalsano.Data.SqlClient.SqlClientUtils.BindParameters(com.Parameters, Request.Form);
			// The key comes from the grid's DataKeys for the edited row, not from the posted form.
			com.Parameters["@id"].Value = dg.DataKeys[e.Item.ItemIndex];
			if (com.Connection.State != ConnectionState.Open) com.Connection.Open();
			com.ExecuteNonQuery();
			com.Connection.Close();
			// Redirecting to the same script gives a fresh GET, so Page_Load rebinds with no row
			// in edit.
			Response.Redirect(Request.ServerVariables["SCRIPT_NAME"]);
		}

		/// <summary>
		/// Expects rows ordered by category. For categories 1,1,2: at i=0 a header is inserted and
		/// i moves to the pushed-down row; at i=3 another header goes in, giving H1, r, r, H2, r.
		/// The header's ItemArray fills only the first two columns, so id must be the first column
		/// for the -1 marker to land in it.
		/// </summary>
		private DataTable AddCategoryHeaderRows(DataTable dt) {
			DataRow newRow;
			int lastCategory = -1;
			for (int i=0; i < dt.Rows.Count; i++) {
				int currentCategory = int.Parse(dt.Rows[i]["reportCategoryId"].ToString());
				if (currentCategory != lastCategory) {
					newRow = dt.NewRow();
					newRow.ItemArray = new object[2] { -1, dt.Rows[i]["categoryName"] };
					dt.Rows.InsertAt(newRow, i);
					// Skips past the data row the insert pushed down and reads its category, so
					// that row does not get a second header.
					i++;
					lastCategory = int.Parse(dt.Rows[i]["reportCategoryId"].ToString());
				}
			}
			return dt;
		}

		#endregion

		#region Web Form Designer generated code

		/// <summary>
		/// A new command and adapter are made on every request; the grid handlers are wired here so
		/// they exist before Load and binding.
		/// </summary>
		override protected void OnInit(EventArgs e) {
			InitializeComponent();
			base.OnInit(e);
			com = new SqlCommand();
			com.Connection = conn;
			sda = new SqlDataAdapter(com);
			dg.DataBinding += new System.EventHandler(dg_DataBinding);
			dg.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(dg_ItemDataBound);
			dg.EditCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(dg_EditCommand);
			dg.CancelCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(dg_CancelCommand);
			dg.UpdateCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(dg_UpdateCommand);
		}

		private void InitializeComponent() {
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion
	}
}
