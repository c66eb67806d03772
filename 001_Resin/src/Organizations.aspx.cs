/*
 * Lists organizations from the Organization table in a paged DataGrid and lets the user add, edit
 * and delete them in place, with a detail panel and submit button as a second way to save one row.
 * Every action handler does its SQL work on the inherited connection conn, closes it, and then
 * calls BindListPanel to reload the whole table and rebind the grid. Adding inserts a blank row
 * with id -1 into the bound table and registers a hidden addNew field, which dg_Update reads to
 * choose insert over update. dg_DataBinding finds the delete button column before items bind, and
 * dg_ItemDataBound uses that index to attach a confirmation prompt to each row.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Jalsano.Web.UI.WebControls;
using Jalsano.Data.SqlClient;


namespace Resin
{
	/// <summary>
	/// Summary description for Organizations.
	/// </summary>
	public class Organizations : ResinPage
	{
		protected System.Web.UI.WebControls.TextBox name;
		protected System.Web.UI.WebControls.Panel listPanel;
		protected System.Web.UI.WebControls.Button addNewButton;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.HtmlControls.HtmlInputHidden id;
		protected System.Web.UI.WebControls.Panel detailPanel;
		protected System.Web.UI.WebControls.ListBox isDataEnterer;
		protected System.Web.UI.WebControls.ListBox isResourceOwner;
		
		protected System.Data.SqlClient.SqlCommand com;
		protected System.Data.SqlClient.SqlDataAdapter sda;
		protected System.Data.DataTable dt;

		protected System.Web.UI.WebControls.DataGrid DataGrid1;

		/// <summary>
		/// Cell index of the delete button column, found by dg_DataBinding before each bind and
		/// read by dg_ItemDataBound for every row.
		/// </summary>
		private int deleteButtonCellIndex;

		/// <summary>
		/// Defaults for the blank row that BindListPanel(true) inserts; nothing here assigns them,
		/// so they hold null and false unless set elsewhere.
		/// </summary>
		protected string newDefaultName;
		/// <summary>
		/// Placed inside a single-quoted JavaScript string by dg_ItemDataBound, so it must not
		/// contain an unescaped apostrophe.
		/// </summary>
		protected string deleteConfirmMessage = "Are you sure you want to delete this organization?";
		protected bool newDefaultDataEnterer;
		protected bool newDefaultResourceOwner;
		protected System.Web.UI.WebControls.Label message;
		protected System.Web.UI.WebControls.Label actionLabel;

		protected virtual void Page_Load(object sender, System.EventArgs e)
		{
			// Cleared on every request so an error message shows only on the response to the
			// action that caused it.
			message.Text = "";
			// Only the first request loads data; on postbacks the grid comes from view state and
			// each handler rebinds after changing data.
			if (!IsPostBack)
			{
				BindListPanel();
			}
		}

		#region BindListPanel
		private void BindListPanel()
		{
			BindListPanel(false);
		}

		private void BindListPanel(bool addNew)
		{
			// The column order here must match the four values BindListPanel puts into a new row's
			// ItemArray.
			SqlDataAdapter sda = new SqlDataAdapter("Select id, name, isDataEnterer, isResourceOwner from Organization ORDER BY name", conn);
			dt = new DataTable();
			sda.Fill(dt);

			// Fill leaves the connection in the state it found it, so this close matters when conn
			// was already open.
			sda.SelectCommand.Connection.Close();

			if (addNew)
			{
				DataRow newRow = dt.NewRow();
				// Id -1 marks a row that is not yet in the database.
				newRow.ItemArray = new object[] {-1, newDefaultName, newDefaultDataEnterer, newDefaultResourceOwner};
				// Offset of the first row on the current page, so the new row shows at the top of
				// that page; with PageSize 10 on page index 2 it goes in at row 20, which is item
				// 0 of the page and matches EditItemIndex 0 below.
				int length = DataGrid1.PageSize*DataGrid1.CurrentPageIndex;
				dt.Rows.InsertAt(newRow, length);
				DataGrid1.DataSource = dt;
				DataGrid1.EditItemIndex=0;
				//Customize the update text of the edit column to signify that it's save and new.
				((EditCommandColumn)DataGrid1.Columns[0]).UpdateText = "save new";
				// Tells dg_Update on the next postback to insert instead of update.
				this.Page.RegisterHiddenField("addNew","1");
			}
			else
			{
				((EditCommandColumn)DataGrid1.Columns[0]).UpdateText = "update";
			}
			DataGrid1.DataSource = dt;
			// DataKeys then holds each row's id, which the delete and update handlers read by item
			// index.
			DataGrid1.DataKeyField="id";
			DataGrid1.CurrentPageIndex = WebControlUtils.FixCurrentPageIndex(DataGrid1);
			DataGrid1.DataBind();
		}
		#endregion

		private void submitButton_Click(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			SqlCommand cmd = new SqlCommand();
			NameValueCollection form = Request.Form;
			cmd.Connection = conn;

			if (cmd.Connection.State != ConnectionState.Open)
			{
				cmd.Connection.Open();
			}
			// Only the schema of Organization is used; KeyInfo makes the reader add key column
			// details to the schema table handed to SqlClientUtils.
			cmd.CommandText = "Select * from Organization";
			SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.KeyInfo);
			DataTable dt = dr.GetSchemaTable();
			dt.TableName = "Organization";

			// Any digit in the posted id selects an update of that id, otherwise an insert is
			// built; the id comes from the hidden field that dg_Command fills on edit.
			if (Regex.IsMatch(form["id"], "[0-9]+"))
			{
				cmd = SqlClientUtils.CreateUpdateCommand(dt);
				cmd.Parameters["@id"].Value = form["id"].ToString();
			}
			else
			{
				cmd = SqlClientUtils.CreateInsertCommand(dt);
			}
			// The reader must be closed before the command below runs on the same connection.
			dr.Close();

			// Parameter values come from the posted form fields.
			SqlClientUtils.BindParameters(cmd.Parameters, form);
			cmd.Connection = conn;
			if (conn.State != ConnectionState.Open)
			{
				conn.Open();
			}
			cmd.ExecuteNonQuery();
			conn.Close();
			// Leaves edit mode, shows the hidden column and button again and reloads the list;
			// dg_CancelCommand does not read its event argument, so null is passed.
			dg_CancelCommand(sender, null);
		}

		/// <summary>
		/// Command names are compared case-sensitively, so only "edit" and "delete" spelled exactly
		/// this way act here.
		/// </summary>
		private void dg_Command(object source, DataGridCommandEventArgs e)
		{
			if(e.CommandName == "edit")
			{
				actionLabel.Text = "Edit Organization";
				SqlCommand cmd = new SqlCommand("select * from Organization where id = @id");
				cmd.Parameters.Add(new SqlParameter("@id", System.Data.SqlDbType.Int));
				// The second cell (after the edit column) holds the row id as text; SQL Server
				// converts it to the int parameter.
				cmd.Parameters["@id"].Value = e.Item.Cells[1].Text;
				cmd.Connection = conn;
				if (conn.State != ConnectionState.Open)
				{
					conn.Open();
				}
				SqlDataReader dr = cmd.ExecuteReader();
				// Saved so a later submit through submitButton_Click updates this same row.
				id.Value = e.Item.Cells[1].Text;
				// Fills the detail panel's controls from the selected row.
				WebControlUtils.BindControls(detailPanel.Controls, dr);
				dr.Close();
				conn.Close();
			}
			
			if(e.CommandName == "delete")
			{
				SqlCommand cmd = new SqlCommand("delete Organization where id = @id");
				cmd.Parameters.Add(new SqlParameter("@id", System.Data.SqlDbType.Int));
				// The key comes from DataKeys, so it is the id bound in BindListPanel rather than
				// cell text.
				cmd.Parameters["@id"].Value = DataGrid1.DataKeys[e.Item.ItemIndex];
				cmd.Connection = conn;
				if (conn.State != ConnectionState.Open)
				{
					conn.Open();
				}
				try
				{
					cmd.ExecuteNonQuery();
				}
				catch (SqlException ex)
				{
					// 547 is SQL Server's constraint conflict error, raised when a foreign key
					// still points at this row.
					if (ex.Number == 547)
					{
						message.Text = "ERROR: Cannot delete this Organization as it is referenced by at least one location.";
					}
					else
					{
						message.Text = "ERROR #" + ex.Number + " - " + ex.Message;
					}
					message.Style["color"] = "red";
				}
				finally
				{
					conn.Close();
				}

				// Rebinds whether or not the delete worked, so the list matches the database.
				BindListPanel();
			}
		}

		#region dg_ inits
		/// <summary>
		/// Runs before items bind, so the index is ready when dg_ItemDataBound handles the first
		/// row.
		/// </summary>
		protected void dg_DataBinding(object sender, System.EventArgs e)
		{
			DataGrid grid = (DataGrid)sender;
			DataGridColumnCollection cols = grid.Columns;

			// locate the last ButtonColumn that had its CommandName set to "Delete"
			// so we can attach the JavaScript appropriately
			int i = 0;
			for(; i < cols.Count; i++)
			{
				// Compares the exact type name, so a class derived from ButtonColumn is not
				// matched.
				if (cols[i].GetType().ToString().CompareTo("System.Web.UI.WebControls.ButtonColumn") == 0)
				{
					ButtonColumn bc = (ButtonColumn)cols[i];
					string command = bc.CommandName;
                    if (command.CompareTo("delete") == 0)
                    {
                        break;
                    }
                }
            }
            // Holds the first matching column; if none matches, i ends equal to the column count.
            deleteButtonCellIndex = i;
        }

        protected void dg_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                // grab the table cell containing the Delete button and attach a confirmation script
                TableCell deleteButtonCell = e.Item.Cells[deleteButtonCellIndex];

                // instead of control.FindControl, we have to use its way of getting embedded controls
                WebControl button = (WebControl)deleteButtonCell.Controls[0];
                // A false return from confirm cancels the click, so the delete postback happens
                // only when the user agrees.
                button.Attributes.Add("onclick", "return confirm('" + deleteConfirmMessage + "');");
            }
            // Selects the True or False entry in the list boxes in cells 3 and 4 to match the
            // row's isDataEnterer and isResourceOwner values.
            if (e.Item.ItemType == ListItemType.EditItem)
            {
            	DataRowView rowView = (DataRowView)e.Item.DataItem;
            	bool dataEnterer = (bool)rowView["isDataEnterer"];
            	if (dataEnterer)
            	{
            		((ListBox)e.Item.Cells[3].Controls[1]).Items.FindByValue("True").Selected = true;
            	}
            	else
            	{
            		((ListBox)e.Item.Cells[3].Controls[1]).Items.FindByValue("False").Selected = true;
            	}
            	bool resourceOwner = (bool)rowView["isResourceOwner"];
            	if (resourceOwner)
            	{
            		((ListBox)e.Item.Cells[4].Controls[1]).Items.FindByValue("True").Selected = true;
            	}
            	else
            	{
            		((ListBox)e.Item.Cells[4].Controls[1]).Items.FindByValue("False").Selected = true;
            	}
            }
        }
		#endregion

		protected void dg_EditCommand(object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// EditItemIndex is relative to the current page.
			DataGrid1.EditItemIndex = e.Item.ItemIndex;
			//Hide the delete column and Add New button just in case they also decide to edit an existing cell
			HideColumns();
            BindListPanel();
		}

        protected void dg_CancelCommand(object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// -1 takes the grid out of edit mode.
			DataGrid1.EditItemIndex=-1;
			ShowColumns();
			BindListPanel();
		}

        protected void dg_Update(object sender, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// The schema is read on each update and named so the generated command targets the
			// Organization table.
			DataTable schema = SqlClientUtils.GetSchemaTable("Organization", conn);
			schema.TableName = "Organization";
			// The hidden field is only present when the edited row was added through addNewButton,
			// and is put back when that insert fails so a retry still inserts.
			if (Request.Form["addNew"] != null)
			{
				com = SqlClientUtils.CreateInsertCommand(schema);
			}
			else
			{
				com = SqlClientUtils.CreateUpdateCommand(schema, "resourceTypeId");
				com.Parameters["@id"].Value = (int)DataGrid1.DataKeys[e.Item.ItemIndex];
			}
			// Values are read from the controls in the edited grid row.
			SqlClientUtils.BindParameters(com.Parameters, e.Item.Controls);
			com.Connection = conn;
			try
			{
				if (com.Connection.State != ConnectionState.Open)
				{
					com.Connection.Open();
				}
				com.ExecuteNonQuery();
				// Edit mode ends only after the write succeeds.
				DataGrid1.EditItemIndex=-1;
				ShowColumns();
				BindListPanel();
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
				// On failure the grid is not rebound, so the row stays in edit mode with what was
				// typed; a failed insert keeps its flag.
				if (Request.Form["addNew"] != null)
					RegisterHiddenField("addNew","1");
			}
			finally
			{
				com.Connection.Close();
			}
		}

        protected void dg_PageIndexChanged(object sender, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			// Edit mode is cleared first because the edit index would otherwise apply to a row on
			// the new page.
			DataGrid1.EditItemIndex=-1;
			DataGrid1.CurrentPageIndex=e.NewPageIndex;
			BindListPanel();
		}

		private void addNewButton_Click(object sender, System.EventArgs e)
		{
			// Reloads with the blank row in edit mode at the top of the current page.
			BindListPanel(true);
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent has already attached the handlers before the base initialization
			// runs.
			base.OnInit(e);
			SqlCommand command = new SqlCommand();
			command.Connection = conn;
		}

		private void HideColumns()
		{
			//*NOTE: To set the columns, use the columns index of the DataGrid NOT the row.Cells index
			DataGrid1.Columns[5].Visible=false;
			addNewButton.Visible=false;
		}

		private void ShowColumns()
		{
			DataGrid1.Columns[5].Visible=true;
			addNewButton.Visible=true;
		}


		private void InitializeComponent()
		{    
			this.addNewButton.Click += new System.EventHandler(this.addNewButton_Click);
			this.Button1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.submitButton_Click);
            this.DataGrid1.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dg_Command);
			this.DataGrid1.DataBinding += new System.EventHandler(this.dg_DataBinding);
			this.Load += new System.EventHandler(this.Page_Load);

		}
	}
}
