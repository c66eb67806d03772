/*
 * Maintains resource types in a paged grid: editing, deleting, and adding a new type through a
 * temporary row inserted into the bound table. A hidden addNew field carries the "this edit is an
 * insert" state from BindGrid(true) to MyDataGrid_Update. Changing a type's inventory class clears
 * its inventory data and rebuilds its data-descriptor links from the new class. dg_ItemDataBound
 * locks the class list for types that already hold inventory counts.
 */
namespace Resin
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	
	public class resourcetypes : Resin.admin.ResinAdminPage
	{
		protected Label message;
		protected Jalsano.Web.UI.WebControls.DataGridPlus MyDataGrid;
		protected SqlDataAdapter sqlDataAdapter1;
		protected SqlCommand com;
		protected SqlDataAdapter sda;
		protected DataTable dt;
		protected Label Label1;
		protected Button btnAddNew;
		protected Label Label2;
		protected SqlConnection myConnection;
		protected string newDefaultName ;
		protected string deleteConfirmMessage;
		protected Jalsano.Web.UI.WebControls.DataGridPlus DataGridPlus1;
	
		protected virtual void Page_Load(Object Src, EventArgs E )
		{
			message.Text = "";
			if( !IsPostBack ) 
			{
				BindGrid();
			}
		}

		protected void BindGrid() {
			BindGrid(false);
		}
		
		protected void BindGrid(bool addNew)
		{
			// The inner join with NonNullInventoryCountByResourceType keeps only types that have a
			// row in that view; inventoryCount later decides whether the class may change.
			sda = new SqlDataAdapter("select rt.id, rt.name as name, ic.name as inventoryClassName, ic.id as inventoryClassId, reportFrequency, rt.displayOrder, v.inventoryCount from ResourceType rt LEFT OUTER JOIN InventoryClass ic ON rt.inventoryClassId = ic.id INNER JOIN NonNullInventoryCountByResourceType v ON v.resourceTypeId = rt.id order by rt.name", conn);
			
			dt = new DataTable();
			sda.Fill(dt);

			if( addNew)
			{
				DataRow dr = dt.NewRow();
				// Only the first four columns get values; the rest stay null, so inventoryCount is
				// null and dg_ItemDataBound leaves the class list unlocked.
				dr.ItemArray = new object[]{-1, newDefaultName, System.DBNull.Value, System.DBNull.Value};
				
				// insert the row at the top of the displayed page
				int rowIndex = MyDataGrid.PageSize * MyDataGrid.CurrentPageIndex;
				// With PageSize 10 on page index 2, the row goes to index 20, which is item 0 of
				// that page, hence EditItemIndex 0.
				dt.Rows.InsertAt(dr, rowIndex);
				MyDataGrid.EditItemIndex = 0;
				((EditCommandColumn)MyDataGrid.Columns[0]).UpdateText = "save new";
				MyDataGrid.DataBind();
				// The hidden field makes the next posted update an insert.
				Page.RegisterHiddenField("addNew", "1");
			}
			else
			{
				((EditCommandColumn)MyDataGrid.Columns[0]).UpdateText = "update" ;
			}

			MyDataGrid.DataSource = dt;
			MyDataGrid.DataKeyField = "id";
			MyDataGrid.CurrentPageIndex = Jalsano.Web.UI.WebControls.WebControlUtils.FixCurrentPageIndex(MyDataGrid);
			MyDataGrid.DataBind();
		}

		protected void MyDataGrid_Edit(object sender, DataGridCommandEventArgs e)
		{
			this.HideColumns();
			// Cell 1 holds the type id as text, and the row is marked for editing through
			// EditItemId using that id.
			MyDataGrid.EditItemId = int.Parse(((TableRow)e.Item).Cells[1].Text);
			BindGrid();
		}

		protected void MyDataGrid_Cancel(object sender, DataGridCommandEventArgs e)
		{
			MyDataGrid.EditItemIndex = -1;
			MyDataGrid.EditItemId = -1;
			ShowColumns();
			BindGrid();
		}

		protected void MyDataGrid_Delete(object sender, DataGridCommandEventArgs e)
		{
			com.CommandText = "DELETE ResourceType where id = @id";
			com.Parameters.Add(new SqlParameter("@id", SqlDbType.NVarChar, 11));
			// The key comes from DataKeys, which BindGrid fills from the id column.
			com.Parameters["@id"].Value = MyDataGrid.DataKeys[e.Item.ItemIndex];
			
			com.Connection.Open();
			try
			{
				com.ExecuteNonQuery();
				MyDataGrid.EditItemIndex = -1;
				MyDataGrid.EditItemId = -1;
			}
			catch (SqlException ex)
			{
				// SQL Server error 547 is a constraint conflict, reported here as a resource still
				// using the type.
				if (ex.Number == 547)
				{
					message.Text = "ERROR: Cannot delete this Resource Type as it is used by at least one resource.";
				}
				else
				{
					message.Text = "ERROR #" + ex.Number + " - " + ex.Message;
				}
				message.Style["color"] = "red";
			}
			finally
			{
				com.Connection.Close();
			}
			BindGrid();	


		}




		protected void MyDataGrid_Update(object sender, DataGridCommandEventArgs e)
		{
			DataTable schema = Jalsano.Data.SqlClient.SqlClientUtils.GetSchemaTable("ResourceType", conn);
			schema.TableName = "ResourceType";
			
			if (Request.Form["addNew"] != null)
			{
				com = Jalsano.Data.SqlClient.SqlClientUtils.CreateInsertCommand(schema);
				// SCOPE_IDENTITY puts the new row's id in @id, so the statements appended below
				// can use the same @id name for both insert and update.
				com.CommandText += "DECLARE @id int; SET @id = SCOPE_IDENTITY();";
			}
			else
			{
				com = Jalsano.Data.SqlClient.SqlClientUtils.CreateUpdateCommand(schema);
				com.Parameters["@id"].Value = MyDataGrid.DataKeys[e.Item.ItemIndex];
			}

			// The class counts as changed when the posted list value differs from the hidden
			// original; a new type always takes this branch, so it gets descriptor links.
			if (
				Request.Form["addNew"] != null ||
				((ListBox)e.Item.FindControl("inventoryClassId")).SelectedValue
					!= ((HtmlInputHidden)e.Item.FindControl("origInventoryClassId")).Value 
				)
			{
				// The order matters: inventory and old descriptor links are removed first, then
				// the new class's descriptors are copied in, all in one command text.
				com.CommandText+=
					"DELETE Inventory WHERE resourceId IN ( SELECT id FROM Resource WHERE resourceTypeId = @id); " + 
					" DELETE XrefResourceTypeDataDescriptor WHERE resourceTypeId = @id;";
				com.CommandText += 
					@"INSERT INTO XrefResourceTypeDataDescriptor SELECT @id as resourceTypeId, dataDescriptorId FROM XrefInventoryClassDataDescriptor WHERE inventoryClassId = @inventoryClassId;";

			}
			

			com.Connection = conn;
			// BindParameters is given the posted form values to fill the command's parameters.
			Jalsano.Data.SqlClient.SqlClientUtils.BindParameters(com.Parameters, Request.Form);
			if (com.Connection.State != ConnectionState.Open)
			{
				com.Connection.Open() ;
			}
			try
			{		
				com.ExecuteNonQuery();
				// Edit mode is left and the grid rebound only on success; on failure the grid is
				// not rebound and the error shows in message.
				MyDataGrid.EditItemIndex = -1;
				MyDataGrid.EditItemId = -1;
				ShowColumns();
				BindGrid();
			}
			catch (SqlException ex)
			{
				// 2627 is duplicate key on the primary key.
				if (ex.Number == 2627)
				{
					message.Text = "ERROR: A record already exists with the same primary key";
				}
				else
				{
					message.Text = "ERROR #" + ex.Number + " - " + ex.Message;
				}
				message.Style["color"] = "red";
				// After a failed insert the add-new flag is posted again, so a retry is still
				// treated as an insert.
				if (Request.Form["addNew"] != null)
					RegisterHiddenField("addNew", "1");
			}
			finally
			{
				com.Connection.Close();
			}
						
		}

		protected void btnAddNew_Click(object sender, System.EventArgs e)
		{
			HideColumns();
			MyDataGrid.EditItemId = -1;
			BindGrid(true);
		}

		private void dg_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			if( e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem )
			{
				WebControl b = (WebControl)((TableCell)e.Item.Cells[6]).Controls[0];
				b.Attributes.Add("onclick", "return confirm('Are you sure you want to delete this resource type?')");
			}
			if( e.Item.ItemType == ListItemType.EditItem )
			{
				// bind the inventoryclass dropdown
				
				// get the data
				
				DataRowView dr = (DataRowView)e.Item.DataItem;
				// The class list is filled fresh for the row being edited; the connection is
				// closed once the reader has been bound.
				SqlCommand cm = new SqlCommand("select id, name from InventoryClass order by name");
				cm.Connection = conn;
				if (conn.State != ConnectionState.Open)
				{
					conn.Open() ;
				}
				SqlDataReader rdr = cm.ExecuteReader();
				
				ListBox lb = (ListBox)((TableCell)e.Item.Cells[3]).Controls[1];
				lb.DataSource = rdr ;
				lb.DataTextField = "name";
				lb.DataValueField = "id";
				lb.DataBind();
				rdr.Close();
				conn.Close();
				// select the current value

				ListItem selectedItem = lb.Items.FindByText(dr["inventoryClassName"].ToString());
				if (selectedItem != null)
				{
					selectedItem.Selected = true;
				}
				

				// to change the inventory class of an existing rt, you must delete all inventory data
				// and any xref rows that the classes have in common.
				if( dr["inventoryCount"] != System.DBNull.Value && int.Parse(dr["inventoryCount"].ToString()) > 0)
				{
					// assign the original inventory class id to every listbox value
					foreach (ListItem li in lb.Items)
					{
						li.Value = dr["inventoryClassId"].ToString();
					}

					// assign an event handler to the listbox that disallows changing its value.
					lb.Attributes.Add("onChange",
						string.Format(@"alert('This Resource Type is associated with non-null inventory data. You will need to remove this data before changing the inventory class.');this.selectedIndex = {0};",
						lb.SelectedIndex));

				}
				else
				{
					// Types without inventory counts can change class freely.
					lb.Attributes.Remove("onChange");
				}
			}

		}

		private void HideColumns()
		{
			
			// Column 6 is the delete column; it and the add button stay hidden while a row is
			// being edited or added.
			MyDataGrid.Columns[6].Visible = false ;
			btnAddNew.Visible = false;
			
		}

		private void ShowColumns()
		{
			MyDataGrid.Columns[6].Visible = true;
			btnAddNew.Visible = true;
		}

		private void dg_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
		{
			// Changing page leaves any edit or add mode.
			MyDataGrid.CurrentPageIndex = e.NewPageIndex;
			MyDataGrid.EditItemIndex = -1;
			MyDataGrid.EditItemId = -1;
			ShowColumns();
			BindGrid();
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
			// These handlers are attached after base.OnInit; the shared command created next
			// serves MyDataGrid_Delete.
			this.MyDataGrid.PageIndexChanged += new DataGridPageChangedEventHandler(this.dg_PageIndexChanged);
			this.MyDataGrid.ItemDataBound += new DataGridItemEventHandler(this.dg_ItemDataBound);
			
			com = new SqlCommand();
			com.Connection = conn ;			
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			
			this.sqlDataAdapter1 = new System.Data.SqlClient.SqlDataAdapter();
			this.btnAddNew.Click += new System.EventHandler(this.btnAddNew_Click);			
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
