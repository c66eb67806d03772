/*
 * Lets an administrator list, add, edit and delete rows of the LocationType table in a paged
 * DataGrid, and open the resources of one type. Each grid event handler sets the edit state, runs
 * its SQL on the shared connection conn from the base page, then calls BindGrid to reload the
 * table from the database. Adding a row inserts a placeholder row with id -1 into the bound table
 * and registers a hidden addNew field. MyDataGrid_Update reads that field to choose an insert over
 * an update. While a row is in edit mode, columns 2 and 4 and the add button are hidden.
 */
using System;

using Jalsano.Data.SqlClient;
using Jalsano.Web.UI.WebControls;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data;

namespace Resin
{
	public class LocationTypes : Resin.admin.ResinAdminPage
	{
		protected System.Web.UI.WebControls.Label			message;
		protected System.Web.UI.WebControls.DataGrid		MyDataGrid;
		protected System.Data.SqlClient.SqlDataAdapter		sda;
		protected System.Data.SqlClient.SqlCommand			com;
		protected System.Data.DataTable						dt;
		protected System.Web.UI.WebControls.Label			Label1;
		protected System.Web.UI.WebControls.Button			btnAddNew;
		protected System.Web.UI.WebControls.Label			Label2;

		protected System.Data.SqlClient.SqlConnection		myConnection;
		protected string									newDefaultName;
		/// <summary>
		/// Placed inside a JavaScript confirm() by dg_ItemDataBound, so it must not contain a
		/// single quote.
		/// </summary>
		protected string deleteConfirmMessage = "Are you sure you want to delete this location type?";




		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// base.OnInit must run before the command is built, because the base page creates conn
			// from the session's connection string key. The command only borrows that connection;
			// each handler sets its own text and parameters.
			base.OnInit(e);
	
			com = new SqlCommand();
			com.Connection = conn;

		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
			this.MyDataGrid.ItemDataBound += new DataGridItemEventHandler(dg_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		protected virtual void Page_Load(Object Src, EventArgs E)
		{
			so =(ResinSession)Session["obj"];
			// Cleared on every request so an error from an earlier postback is not shown again.
			message.Text ="";

			// On postbacks the grid is rebuilt by the handler that fired, not here.
			if (!IsPostBack)
				BindGrid();
		}

		private void BindGrid()
		{
			BindGrid(false);
		}

		protected void BindGrid(bool addNew)
		{
			// Create sql statement
			sda = new SqlDataAdapter("select id, name from LocationType ORDER BY name", conn);

			// Create and fill dataset
			dt = new DataTable();
			sda.Fill(dt);
			
			// Close connection
			sda.SelectCommand.Connection.Close();
			
			if (addNew)
			{
				DataRow newRow =dt.NewRow();
				newRow.ItemArray =new object[] {-1, newDefaultName};
				
				// This is the first row of the current page in the full table. With PageSize 10 on
				// page index 2, the row goes to index 20, which the grid shows as item 0 of that
				// page, matching EditItemIndex 0 below.
				int index = MyDataGrid.PageSize * MyDataGrid.CurrentPageIndex;
				dt.Rows.InsertAt(newRow,index);
				
				MyDataGrid.EditItemIndex =0;
				((EditCommandColumn)MyDataGrid.Columns[0]).UpdateText ="save new";

				// Read back by MyDataGrid_Update on the save postback; its presence alone, not its
				// value, selects the insert command.
				this.Page.RegisterHiddenField("addNew","1");
			}
			else
			{
				((EditCommandColumn)MyDataGrid.Columns[0]).UpdateText ="update";
			}
			

			// Set source, key and bind
			MyDataGrid.DataSource = dt;
			MyDataGrid.DataKeyField = "id";
			MyDataGrid.CurrentPageIndex = WebControlUtils.FixCurrentPageIndex(MyDataGrid);
			MyDataGrid.DataBind();
		}

		protected void MyDataGrid_Edit(object sender, DataGridCommandEventArgs e)
		{
			// ItemIndex is relative to the current page, as EditItemIndex expects.
			MyDataGrid.EditItemIndex = e.Item.ItemIndex;
			// Hiding the delete column and the add button keeps a second action from starting
			// while a row is being edited.
			HideColumns();
			BindGrid();
		}

		protected void MyDataGrid_Cancel(object sender, DataGridCommandEventArgs e)
		{
			MyDataGrid.EditItemIndex = -1;
			ShowColumns();
			BindGrid();
		}

		protected void MyDataGrid_Delete(object sender, DataGridCommandEventArgs e)
		{
			com.CommandText = "DELETE LocationType where id = @id";
			com.Parameters.Add(new SqlParameter("@id", SqlDbType.NVarChar, 11));
			// The key comes from DataKeys, filled from the id column that BindGrid sets as
			// DataKeyField.
			com.Parameters["@id"].Value = MyDataGrid.DataKeys[e.Item.ItemIndex];

			com.Connection.Open();

			try
			{
				com.ExecuteNonQuery();
				MyDataGrid.EditItemIndex = -1;
			}
			catch(SqlException se)
			{
				if(se.Number == 547)
				{
					// foreign key constraint
					message.Text= "ERROR: Cannot delete this location type as it is used by " +
						"at least one location.";
				}
				else
				{
					message.Text = "ERROR #" + se.Number + " - " + se.Message;
				}
				message.Style["color"] = "red";
			}
			finally
			{
				com.Connection.Close();
			}
	
			// Rebinding after both success and failure keeps the grid in step with the table; a
			// failed delete leaves its row in place beside the error.
			BindGrid();
		}

		protected void MyDataGrid_Update(object sender, DataGridCommandEventArgs e)
		{
			// The schema of LocationType is used to generate the insert or update command, so the
			// parameter set follows the table's columns.
			DataTable dt = SqlClientUtils.GetSchemaTable("LocationType", conn);
			dt.TableName = "LocationType";

			if(Request.Form["addNew"] != null)
			{
				com = SqlClientUtils.CreateInsertCommand(dt);
			}
			else
			{
				com = SqlClientUtils.CreateUpdateCommand(dt);
				com.Parameters["@id"].Value =MyDataGrid.DataKeys[e.Item.ItemIndex];
			}
			com.Connection =conn;


			// loop through params and add the associated values from the controls
			SqlClientUtils.BindParameters(com.Parameters, Request.Form);

			try
			{
				if(com.Connection.State != System.Data.ConnectionState.Open)
					com.Connection.Open();
				com.ExecuteNonQuery();
				// Only a successful save leaves edit mode. On failure the grid is not rebound, and
				// the edited row stays in place with the error.
				MyDataGrid.EditItemIndex = -1;
				ShowColumns();
				BindGrid();
			}
			catch(SqlException se)
			{
				if(se.Number == 2627)
				{
					message.Text ="ERROR: A record already exists with the same primary key";
				}
				else
				{
					message.Text = "ERROR #" + se.Number + " - " + se.Message;
				}
				message.Style["color"] = "red";
				// The addNew flag of a failed insert is registered again so that a retried save is
				// still treated as an insert.
				if(Request.Form["addNew"] != null)
					this.RegisterHiddenField("addNew","1");
			}
			finally
			{
				com.Connection.Close();
			}
		}

		protected void MyDataGrid_ItemCommand(Object sender, DataGridCommandEventArgs e)
		{
			if (e.CommandName == "resources")
			{
				// Cell 1 must hold a numeric id, or int.Parse throws; the first control of cell 3
				// carries the bound name text.
				so.LocationTypeId = int.Parse(e.Item.Cells[1].Text);
				so.LocationTypeName = ((System.Web.UI.DataBoundLiteralControl)e.Item.Cells[3].Controls[0]).Text;
				// Passing true ends the response here, so nothing after the redirect runs.
				Response.Redirect("ResourcesByLocationType.aspx", true);
			}
		}

		protected void MyDataGrid_PageIndexChanged(object sender, DataGridPageChangedEventArgs e)
		{
			MyDataGrid.CurrentPageIndex = e.NewPageIndex;
			// Edit mode is dropped because an edit index refers to a row of the old page.
			MyDataGrid.EditItemIndex = -1;
			ShowColumns();
			BindGrid();
		}

		private void HideColumns()
		{
			MyDataGrid.Columns[2].Visible = false;
			MyDataGrid.Columns[4].Visible = false;
			btnAddNew.Visible = false;
		}

		private void ShowColumns()
		{
			MyDataGrid.Columns[2].Visible = true;
			MyDataGrid.Columns[4].Visible = true;
			btnAddNew.Visible = true;
		}

		protected void btnAddNew_Click(object sender, EventArgs e)
		{
			HideColumns();
			BindGrid(true);
		}

		private void dg_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			// Only data rows get the prompt; header, footer, pager and edit rows are skipped.
			if (e.Item.ItemType != ListItemType.AlternatingItem && e.Item.ItemType != ListItemType.Item) 
				return;
			WebControl wc =(WebControl)e.Item.Cells[4].Controls[0];
			// Returning the confirm result from onclick cancels the delete postback when the user
			// declines.
			wc.Attributes.Add("onclick", "return confirm('" + deleteConfirmMessage + "')");
		}
	}
}
