/*
 * Edits the Unit table through a DataGrid: rows can be edited in place, added or deleted, and each
 * change ends by rebinding the grid from a fresh select. Adding inserts a blank row at index 0 in
 * edit mode and registers a hidden addNew field, which the update handler reads to choose between
 * an insert and an update. HideColumns and ShowColumns toggle the fifth column and the add button
 * around editing. The grid's key field, code, identifies the row for updates and deletes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Jalsano.Data;
using Jalsano.Data.SqlClient;

namespace Resin.admin
{
	public class Units : ResinAdminPage
	{
	
		protected virtual void Page_Load(System.Object sender, System.EventArgs e) 
		{
			if(!IsPostBack)
				BindData();
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
			
			com = new SqlCommand();
			com.Connection = conn;
		}
		
		private void InitializeComponent()
		{    
			this.dg.CancelCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dg_CancelCommand);
			this.dg.EditCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dg_Edit);
			this.dg.UpdateCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dg_UpdateCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}


		/***************
		* GLOBAL VARS *
		***************/
		private SqlCommand com;
		private SqlDataReader dr; // for binding
		
		private int deleteButtonCellIndex;
		
		protected string deleteConfirmMessage = "Are you sure you want to delete this unit?";
		
		protected Button addNewButton;
		protected String newDefaultCode = "";
		protected String newDefaultName;
		protected String newDefaultAbbreviation;
		
		protected Label message;
		protected DataGrid dg;
		

		
		private void BindData()
		{
			BindData(false);
		}

		/// <summary>
		/// With addNew, the reader is copied into an RMDataTable so a row can be placed ahead of
		/// the data. The item array fills the first three columns in order with the default code,
		/// name and abbreviation.
		/// </summary>
		private void BindData(bool addNew)
		{
			com.CommandText = "select * from Unit";
			try 
			{
				if(com.Connection.State != System.Data.ConnectionState.Open)
					com.Connection.Open();
			
				dr = com.ExecuteReader();	
					
				if(addNew) 
				{
					DataTable dt = new RMDataTable(dr);
					DataRow newRow = dt.NewRow();
					newRow.ItemArray = new object[] {newDefaultCode,newDefaultName,newDefaultAbbreviation};
					dt.Rows.InsertAt(newRow,0);
					dg.DataSource = dt;
					dg.EditItemIndex = 0;
					((EditCommandColumn)dg.Columns[0]).UpdateText = "save new";
					this.Page.RegisterHiddenField("addNew","1");
				}
				else 
				{
					((EditCommandColumn)dg.Columns[0]).UpdateText = "update";
					dg.DataSource = dr;
				}
				dg.DataKeyField = "code";
				dg.DataBind();
			} 
			finally 
			{
				com.Connection.Close();
			}
		}

		private void dg_Edit(object source, DataGridCommandEventArgs e) 
		{
			dg.EditItemIndex = e.Item.ItemIndex;
			HideColumns();
			BindData();
		}

		private void dg_CancelCommand(Object source, DataGridCommandEventArgs e) 
		{
			dg.EditItemIndex = -1;
			ShowColumns();
			BindData();
		}
		
		private void dg_UpdateCommand(Object source, DataGridCommandEventArgs e)
		{			
			// The insert and update commands are generated from the Unit table's schema, and their
			// parameters are filled from the posted form values. Because com is replaced here, its
			// connection is set again before the command runs.
			DataTable dt = SqlClientUtils.GetSchemaTable("Unit",com.Connection);
			dt.TableName = "Unit";
			if(Request.Form["addNew"] != null) 
			{
				com = SqlClientUtils.CreateInsertCommand(dt);
			} 
			else 
			{
				com = SqlClientUtils.CreateUpdateCommand(dt);
				com.Parameters["@code"].Value = dg.DataKeys[e.Item.ItemIndex].ToString();
			}
			SqlClientUtils.BindParameters(com.Parameters,this.Request.Form);
			try  
			{
				com.Connection = conn;
				com.ExecuteNonQuery();	
				dg.EditItemIndex = -1;
				ShowColumns();
				BindData();
			} 
			catch(SqlException e2) 
			{
				// Error 2627 is SQL Server's duplicate-key violation. On any failure the grid
				// stays in edit mode, and the hidden field is registered again so that a retried
				// save still inserts.
				if (e2.Number == 2627)
					message.Text = "ERROR: A record already exists with the same primary key";
				else
					message.Text = "ERROR #" + e2.Number + " - " + e2.Message;
				message.Style["color"] = "red";
				if(Request.Form["addNew"] != null)
					this.RegisterHiddenField("addNew","1");
			} 
			finally 
			{
				com.Connection.Close();
			}
		}
		
		protected void dg_DataBinding(object sender, EventArgs e)
		{
			DataGridColumnCollection dgcc = ((DataGrid)sender).Columns;
			int i;
			for(i = 0; i < dgcc.Count; i++)
			{
				// If the grid has no delete button column, the loop ends with i equal to the
				// column count.
				if(dgcc[i].GetType().ToString().CompareTo("System.Web.UI.WebControls.ButtonColumn") == 0)
				{
					string cn = ((ButtonColumn)dgcc[i]).CommandName;
					if(cn.CompareTo("delete") == 0)
						break;
				}
			}
			
			// The stored index is used by dg_ItemDataBound to find the delete button in each row.
			deleteButtonCellIndex = i;
		}
		
		protected void dg_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			if(e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				WebControl b = (WebControl)e.Item.Cells[deleteButtonCellIndex].Controls[0];
				b.Attributes.Add("onclick", "return (confirm('" + deleteConfirmMessage + "'));");
			}
		
			if (e.Item.ItemType == ListItemType.EditItem)
			{
				TextBox code = (TextBox)e.Item.Cells[1].Controls[1];
			
				// The code field is made editable only on the new row at index 0 whose code still
				// equals the empty default, so the keys of existing rows stay fixed.
				if(code.Text == newDefaultCode && dg.EditItemIndex == 0)
					code.ReadOnly = false;
			}
		}
		 
		 protected void dg_ItemCommand(object source, DataGridCommandEventArgs e) 
		 {
		 
			if(e.CommandName == "delete") 
			{
	
				// Deletes by the row's data key. The grid is rebound afterward whether or not the
				// delete succeeded.
				SqlCommand command = new SqlCommand("delete Unit where code = @code;");
				command.Parameters.AddWithValue("@code", dg.DataKeys[e.Item.ItemIndex]);
				command.Connection = conn;
				if(conn.State != ConnectionState.Open)
					conn.Open();
				
				try 
				{
					command.ExecuteNonQuery();
				} 
				catch(SqlException e2) 
				{
					if (e2.Number == 2627)
						message.Text = "ERROR: A record already exists with the same primary key";
					else
						message.Text = "ERROR #" + e2.Number + " - " + e2.Message;
					message.Style["color"] = "red";
				} 
				finally 
				{
					conn.Close();
				}
				
				ShowColumns();
				BindData();
			}
		}
		
		protected void addNewButton_Click(Object sender, EventArgs e) 
		{
			HideColumns();
			BindData(true);
		}



		private void HideColumns()
		{
			dg.Columns[4].Visible = false;
			addNewButton.Visible = false;
		}
		
		private void ShowColumns()
		{
			dg.Columns[4].Visible = true;
			addNewButton.Visible = true;
		}

	}
}
