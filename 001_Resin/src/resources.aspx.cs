/*
 * Lets an administrator manage resources of one resource type at a time: a drop-down of resource
 * types filters a paged, editable DataGrid filled by the AdminSelectResources stored procedure.
 * Page_Load fills the drop-down first because BindGrid reads its selected value, and each handler
 * changes data or grid state and then calls BindGrid to reload. Adding inserts a blank row in edit
 * mode and registers a hidden addNew field, which MyDataGrid_Update reads to choose between insert
 * and update. While a row is added or edited, column 6 and the add button are hidden; cancel, a
 * successful update and page changes show them again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Jalsano.Web.UI.WebControls;
using Jalsano.Data.SqlClient;

using Resin.admin;


namespace Resin
{
	/// <summary>
	/// Summary description for resources.
	/// </summary>
	public class resources : ResinAdminPage
	{
        protected System.Web.UI.WebControls.Label message;
        protected System.Web.UI.WebControls.DataGrid MyDataGrid;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Button btnAddNew;
		protected System.Web.UI.WebControls.DropDownList lstResourceTypeID;
        protected Label lblNewResource;
	
		
		protected System.Data.SqlClient.SqlDataAdapter sda;
		protected System.Data.SqlClient.SqlCommand com;
		protected System.Data.DataTable dt;

		protected System.Data.SqlClient.SqlDataReader dr;

		/// <summary>
		/// Default name for the blank row; nothing here assigns it, so it stays null unless set
		/// elsewhere.
		/// </summary>
		protected string newDefaultName;
		/// <summary>
		/// Goes inside a single-quoted JavaScript string, so it must not contain an unescaped
		/// apostrophe.
		/// </summary>
		protected string deleteConfirmMessage = "Are you sure you want to delete this resource?";


        
		protected virtual void Page_Load(Object Src, EventArgs E)
		{
			message.Text = "";
			if (!IsPostBack)
			{
				// The drop-down must be bound before BindGrid, which passes its selected value to
				// the stored procedure.
				SqlCommand cmd = new SqlCommand("select ID,Name from ResourceType ORDER BY name");
				cmd.Connection = conn;
				if (conn.State != ConnectionState.Open)
				{
					conn.Open();
				}
				SqlDataReader reader = cmd.ExecuteReader();

				lstResourceTypeID.DataSource = reader;
				lstResourceTypeID.DataValueField = "id";
				lstResourceTypeID.DataTextField = "name";
				lstResourceTypeID.DataBind();
				// Selects the first type so the grid starts with that type's resources.
				lstResourceTypeID.SelectedIndex = 0;
				
				reader.Close();

				BindGrid();
			}
		}

		#region BindGrid
		private void BindGrid()
		{
			BindGrid(false);
		}

		public void BindGrid(bool addNew)
		{
			sda = new SqlDataAdapter("AdminSelectResources", conn);
			sda.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
			sda.SelectCommand.Parameters.Clear();
			// The filter is the current drop-down value, so changing the type changes which rows
			// the grid shows.
			sda.SelectCommand.Parameters.Add("@resourceTypeID", lstResourceTypeID.SelectedItem.Value);
			dt = new DataTable();
			sda.Fill(dt);
			
			if (addNew)
			{
				DataRow newRow = dt.NewRow();
				// Id -1 marks a row not yet saved; the seven values must match the count and order
				// of the procedure's columns.
				newRow.ItemArray = new object[] {-1, newDefaultName,null,null,true,null,null};
				// Offset of the current page's first row; for PageSize 10 on page index 1 the row
				// goes in at 10 and shows as item 0, the index put into edit mode.
				int length = MyDataGrid.PageSize*MyDataGrid.CurrentPageIndex;
				dt.Rows.InsertAt(newRow, length);
				MyDataGrid.DataSource = dt;
				MyDataGrid.EditItemIndex=0;
				//Customize the update text of the edit column to signify that it's save and new.
				((EditCommandColumn)MyDataGrid.Columns[0]).UpdateText = "save new";
				// Marks the next update postback as an insert.
				this.Page.RegisterHiddenField("addNew","1");
			}
			else
			{
				((EditCommandColumn)MyDataGrid.Columns[0]).UpdateText = "update";
			}
			MyDataGrid.DataSource = dt;
 			// DataKeys then hold each row's id, read by the delete and update handlers.
 			MyDataGrid.DataKeyField = "id";
			// The page index is corrected for any result; with no rows it goes back to the first
			// page, so an empty result never asks for a page that cannot exist.
			MyDataGrid.CurrentPageIndex = WebControlUtils.FixCurrentPageIndex(MyDataGrid);
			MyDataGrid.DataBind();
		}
		#endregion
		
		/* Start MyDataGrid */
		
        public void MyDataGrid_Edit(Object sender, DataGridCommandEventArgs e)
		{
			MyDataGrid.EditItemIndex = e.Item.ItemIndex;
			//Hide the delete column and Add New button just in case they also decide to edit an existing cell
			HideColumns();
            BindGrid();
		}
		
		public void MyDataGrid_Cancel(Object sender, DataGridCommandEventArgs e)
		{
			MyDataGrid.EditItemIndex = -1;
    		ShowColumns();
   			BindGrid();
		}
		
		public void MyDataGrid_Delete(Object sender, DataGridCommandEventArgs e)
		{
			// Removes inventory rows with no value and the location-type links before the resource
			// itself, so those rows do not block the final delete.
			string str_delete = @"
				DELETE Inventory 
				WHERE resourceId = @id 
				AND value is null; 
				DELETE XrefLocationTypeResource 
				WHERE resourceId = @id; 
				DELETE Resource 
				WHERE id = @id;";
		    SqlCommand command = new SqlCommand(str_delete, conn);
		    command.Parameters.Add(new SqlParameter("@id",System.Data.SqlDbType.Int,4));
            command.Parameters["@id"].Value = MyDataGrid.DataKeys[e.Item.ItemIndex];

			command.Connection.Open();

			// The three statements share one transaction: if the last delete fails, for example
			// because an inventory row with a value still refers to the resource, the rollback
			// also restores the rows the first two statements removed.
			command.Transaction = command.Connection.BeginTransaction();
			try
			{
				command.ExecuteNonQuery();
				command.Transaction.Commit();
				MyDataGrid.EditItemIndex = -1;
			}
			catch (SqlException ex)
			{
				command.Transaction.Rollback();
				// 547 is SQL Server's constraint conflict error.
				if (ex.Number == 547)
				{
					message.Text = "ERROR: Cannot delete this Resource as it is used by at least one inventory record.";
				}
				else
				{
					message.Text = "ERROR #" + ex.Number + " - " + ex.Message;
				}
				message.Style["color"] = "red";
			}

			command.Connection.Close();
		
			// Rebinds whether or not the delete worked.
			BindGrid();
		}

        public void MyDataGrid_PageIndexChanged(Object sender, DataGridPageChangedEventArgs e)
		{
			MyDataGrid.CurrentPageIndex = e.NewPageIndex;
			// Edit mode is cleared because the edit index is page-relative.
			MyDataGrid.EditItemIndex = -1;
		    ShowColumns();
			BindGrid();
		}

        public void MyDataGrid_Update(Object sender, DataGridCommandEventArgs e)
		{
			DataTable schema = SqlClientUtils.GetSchemaTable("Resource", conn);
			schema.TableName = "Resource";
			if (Request.Form["addNew"] != null)
			{
				com = SqlClientUtils.CreateInsertCommand(schema);
				// A new resource takes the type currently selected in the drop-down, since the
				// grid only shows that type.
				com.Parameters["@resourceTypeId"].Value = lstResourceTypeID.SelectedItem.Value;
			}
			else
			{
				com = SqlClientUtils.CreateUpdateCommand(schema, "resourceTypeId");
				com.Parameters["@id"].Value = (int)MyDataGrid.DataKeys[e.Item.ItemIndex];
			}
			// Parameter values come from the posted form fields.
			SqlClientUtils.BindParameters(com.Parameters, Request.Form);
			com.Connection = conn;
			try
			{
				if (com.Connection.State != ConnectionState.Open)
				{
					com.Connection.Open();
				}
				com.ExecuteNonQuery();
				// Leaves edit mode only once the write succeeds.
				MyDataGrid.EditItemIndex = -1;
				ShowColumns();
				BindGrid();
			}
			catch(SqlException ex)
			{
				// 2627 is SQL Server's unique key violation.
				if (ex.Number == 2627)
				{
					message.Text = "ERROR: A record already exists with the same primary key";
				}
				else
				{
					message.Text = "ERROR #" + ex.Number + " - " + ex.Message;
				}
				message.Style["color"] = "red";
				// The grid is not rebound on failure, so registering the flag again keeps a failed
				// insert an insert on retry.
				if (Request.Form["addNew"] != null)
					RegisterHiddenField("addNew","1");
			}
			finally
			{
				com.Connection.Close();
			}
		}

		/* End MyDataGrid */

		#region MyLstResourceType_SelectedIndexChanged
		protected void lstResourceTypeID_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Cancels any edit, then reloads for the newly chosen type.
			MyDataGrid.EditItemIndex = -1;
			BindGrid();
		}
		#endregion
		
		#region dg_ and btn_ inits
        private void dg_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.EditItem)
			{
				//set up the units dropdown box
				SqlCommand cmd = new SqlCommand("select code, abbreviation from Unit order by abbreviation");
				cmd.Connection = conn;
				if (conn.State != ConnectionState.Open)
				{
					conn.Open();
				}
				SqlDataReader dr = cmd.ExecuteReader();
				ListBox unitList = (ListBox)e.Item.Cells[3].Controls[1];

				unitList.DataSource = dr;
				unitList.DataTextField = "abbreviation";
				unitList.DataValueField = "code";
				unitList.DataBind();
				dr.Close();
				conn.Close();
				// The blank entry is added after binding, since DataBind replaces the items, and
				// lets a resource have no unit.
				unitList.Items.Insert(0,new ListItem("",""));

				//Select the correct Unit for the tools
				DataRowView rowView = (DataRowView)e.Item.DataItem;
				// FindByValue returns null when no entry has the row's unit code, and then nothing
				// is selected.
				ListItem unitSelected = ((ListBox)e.Item.Cells[3].Controls[1]).Items.FindByValue(rowView["unitCode"].ToString());
				if (unitSelected != null)
				{
					unitSelected.Selected = true;
				}

				//selected the correct boolean on the is_active col
				if ((bool)rowView["isActive"])
				{
					((ListBox)e.Item.Cells[4].Controls[1]).Items.FindByValue("True").Selected = true;
				}
				else
				{
					((ListBox)e.Item.Cells[4].Controls[1]).Items.FindByValue("False").Selected = true;
				}
			}

			// The edit row is included as well, so the button in cell 6 asks for confirmation on
			// every data row.
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.EditItem)
            {
                // grab the table cell containing the Delete button and attach a confirmation script
                WebControl button = (WebControl)e.Item.Cells[6].Controls[0];
                // A false return from confirm cancels the click and its postback.
                button.Attributes.Add("onclick", "return confirm('" + deleteConfirmMessage + "')");
			}
        }

        protected void btnAddNew_Click(object sender, System.EventArgs e)
		{
			// Hides column 6 and the add button before binding the new row in edit mode.
			HideColumns();
			BindGrid(true);
		}
		#endregion

		private void HideColumns()
		{
			//*NOTE: To set the columns, use the columns index of the DataGrid NOT the row.Cells index
			MyDataGrid.Columns[6].Visible=false;
			btnAddNew.Visible=false;
		}

		private void ShowColumns()
		{
			MyDataGrid.Columns[6].Visible=true;
			btnAddNew.Visible=true;
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
	    	// These handlers are attached here, after InitializeComponent, rather than inside it.
	    	MyDataGrid.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dg_ItemDataBound);
           	btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);
			base.OnInit(e);
			// MyDataGrid_Update replaces this command with a generated insert or update command.
			com = new SqlCommand();
			com.Connection = conn;
		}
		#region CODE
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}	
}
