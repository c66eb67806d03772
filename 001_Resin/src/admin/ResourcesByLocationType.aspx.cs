/*
 * Lists the resource types linked to the session's location type and lets an admin link more,
 * unlink one, or expand one to choose which of its resources are linked. Expanding sets
 * dg.EditItemIndex, and BindGrid then inserts a blank row under the chosen one. That blank row
 * becomes the edit item, spans the whole grid and hosts the nested dgResources grid. Every command
 * handler first changes EditItemIndex or the database and then calls BindGrid, which reloads both
 * lists and, when a row is expanded, the nested grid.
 */
namespace Resin.admin
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Resin.admin;
	using System.Data.SqlClient;
	using Jalsano.Data.ConnectionManager;
	using System.Text.RegularExpressions;
	using Jalsano.Utilities.Validation;
	using System.Text;
	
	public class ResourcesByLocationType : ResinAdminPage
	{
		/// <summary>
		/// Id of the expanded resource type, read from grid cell text in BindGrid and again in
		/// dgResources_ItemCommand.
		/// </summary>
		string resourceTypeId = "" ;
		protected DataGrid dg;
		protected DataGrid dgResources;
		SqlCommand com ;
		SqlDataAdapter sda ;
		SqlDataReader dr ;
		protected ListBox nonRelatedResourceTypeId ;
		protected Button addNewResourceTypeId ;
		DataTable dt ;
		protected string deleteConfirmMessage = "Are you sure you want to remove this resource type and its resources from the location type?";
		protected string addNewListMessage = "-- Select a resource type --";
		protected string inactiveResourceColor;
		
		protected virtual void Page_Load(object sender, EventArgs e)
		{
			// Put user code to initialize the page here
			if( ! IsPostBack ) 
			{
				BindGrid();
			}
		}

		private void BindGrid()
		{
			resourceTypeId = "" ;
			if( dg.EditItemIndex != -1 )
			{
				// Items still hold the previous rendering here, so the id is read from the row now
				// at the edit index. When that row is the blank expansion row, its cell is empty
				// and the id is taken from the row after it.
				resourceTypeId = ((TableCell)((TableRow)dg.Items[dg.EditItemIndex]).Cells[0]).Text ;
				if( resourceTypeId == "" )
				{
					resourceTypeId = ((TableCell)((TableRow)dg.Items[dg.EditItemIndex+1]).Cells[0]).Text ;
				}
				// The delete column is hidden while a type is expanded.
				dg.Columns[4].Visible = false ;
			}
			else
			{
				dg.Columns[4].Visible = true ;
			}
			
			com = new SqlCommand();
			com.CommandType = CommandType.StoredProcedure ;
			com.Connection = conn ;
			sda = new SqlDataAdapter(com);
			com.CommandText = "NonRelatedResourceTypesByLocationType";
			// This one parameter also serves the second procedure, which runs below through the
			// same command.
			com.Parameters.Add("@locationTypeId", so.LocationTypeId);
			dt = new DataTable();
			sda.Fill(dt);
			// A prompt row with id -1 heads the list; addNewResourceTypeId_Click ignores it
			// because -1 fails its digits-only test.
			dt.Rows.InsertAt(dt.NewRow(), 0);
			dt.Rows[0].ItemArray = new Object[]{-1, addNewListMessage} ;
			nonRelatedResourceTypeId.DataSource = dt ;
			nonRelatedResourceTypeId.DataValueField = "id" ;
			nonRelatedResourceTypeId.DataTextField = "name" ;
			nonRelatedResourceTypeId.DataBind();
					
			dt = new DataTable();
			com.CommandText = "ResourceTypesByLocationType";
			sda.Fill(dt);
			conn.Close();
			
			if( dg.EditItemIndex != -1 )
			{
				// The blank row goes right after the chosen one and becomes the edit item. For
				// example, choosing row 2 inserts the blank at 3 and sets EditItemIndex to 3, and
				// dg_ItemDataBound then shades row 2 as EditItemIndex - 1.
				dt.Rows.InsertAt(dt.NewRow(), dg.EditItemIndex + 1);
				dg.EditItemIndex += 1 ;
			}
			
			dg.DataSource = dt;
			dg.DataKeyField = "id";
			dg.DataBind();
			
			if( dg.EditItemIndex != -1 )
			{	
				((TableRow)dg.Items[dg.EditItemIndex]).Cells[2].HorizontalAlign = HorizontalAlign.Right ;
				// The nested grid sits in cell 2 of the edit row, which dg_ItemDataBound stretches
				// across the whole row.
				dgResources = (DataGrid)((TableRow)dg.Items[dg.EditItemIndex]).Cells[2].FindControl("dgResources");
				dgResources.Width = Unit.Percentage(95);
				com.CommandText = "ResourcesByResourceType";
				com.Parameters.Clear();
				com.Parameters.Add( "@resourceTypeId", resourceTypeId);
				com.Parameters.Add("@locationTypeId", so.LocationTypeId);
				// The reader is bound directly, so the connection stays open until DataBind has
				// read it. Each bound item's DataItem is then a DbDataRecord, as
				// dgResources_ItemDataBound expects.
				conn.Open() ;
				dr = com.ExecuteReader();
				dgResources.DataSource = dr ;
				dgResources.DataBind();
				dr.Close();
				conn.Close();
			}
		}

		private void dg_ItemCommand(object source, DataGridCommandEventArgs e)
		{
			if( e.CommandName == "expand" )
			{
				// Item indexes below an open expansion are one higher than the data row because of
				// the blank row. For example, with row 1 expanded (blank at 2), clicking item 4
				// sets EditItemIndex to 3, the data position of that type.
				if( dg.EditItemIndex != -1 && e.Item.ItemIndex > dg.EditItemIndex ) 
				{
					dg.EditItemIndex = e.Item.ItemIndex - 1;
				}
				else
				{
					dg.EditItemIndex = e.Item.ItemIndex;
				}
			}
			else if( e.CommandName == "deleteResourceType" )
			{
				com = new SqlCommand();
				com.CommandText = "DeleteLocationTypeResourceXrefByResourceType";
				com.CommandType = CommandType.StoredProcedure;
				// Cell 0 holds the resource type id as text.
				com.Parameters.Add("@resourceTypeId", ((TableRow)e.Item).Cells[0].Text);
				com.Parameters.Add("@locationTypeId", so.LocationTypeId);
				com.Connection = conn;
				conn.Open();
				com.ExecuteNonQuery();
				conn.Close();
			}
			BindGrid();
		}

		protected void dgResources_ItemCommand(object source, DataGridCommandEventArgs e)
		{
			// cancel
			if( e.CommandName == "cancel" )
			{
				// Collapsing only needs EditItemIndex reset; BindGrid then draws no blank row.
				dg.EditItemIndex = -1;
			}
			// update
			else if( e.CommandName == "submit" )
			{
				// The expanded type's row sits just above the blank edit row, hence EditItemIndex
				// - 1.
				resourceTypeId = ((TableCell)((TableRow)dg.Items[dg.EditItemIndex-1]).Cells[0]).Text ;

				com = new SqlCommand();
				com.Connection = conn;

				StringBuilder qry = new StringBuilder();
				// Deleting the old links and inserting the checked ones go out as one batch inside
				// one transaction, so the set of links for the type is replaced as a whole.
				// XACT_ABORT makes a failing insert roll back the whole batch.
				qry.Append(@"
					SET XACT_ABORT ON;
					BEGIN TRANSACTION;
					DELETE FROM XrefLocationTypeResource
					WHERE LocationTypeId = @locationTypeId
					AND resourceId IN (SELECT id from Resource WHERE resourceTypeId = @resourceTypeId);");

				com.Parameters.Add("@locationTypeId", so.LocationTypeId);
				com.Parameters.Add("@resourceTypeId", resourceTypeId);
				
				// source is the nested grid that raised the command; only its data rows carry
				// checkboxes.
				foreach( DataGridItem i in ((DataGrid)source).Items )
				{
					if( i.ItemType == ListItemType.Item || i.ItemType == ListItemType.AlternatingItem )
					{
						if(((CheckBox)((TableCell)i.Cells[2]).Controls[1]).Checked)
						{
							// Naming each parameter after its item index keeps the names unique,
							// e.g. @resourceId0, @resourceId3. With no box checked the batch only
							// deletes, so none of the type's resources stay linked.
							string resourceIdParam = "@resourceId" + i.ItemIndex;
							qry.Append(String.Format(@"INSERT INTO XrefLocationTypeResource 
								(locationTypeId, resourceId)
								VALUES (@locationTypeId, {0});", resourceIdParam));
							com.Parameters.Add(resourceIdParam, ((TableCell)i.Cells[0]).Text);
						}
					}
				}
				qry.Append("COMMIT;");
				com.CommandText = qry.ToString();
				conn.Open();
				com.ExecuteNonQuery();
				conn.Close();
				dg.EditItemIndex = -1;
			}
			BindGrid();
		}

		private void dg_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			if( e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem )
			{
				// Cell 4 holds the delete button, which asks for confirmation in the browser
				// before posting.
				WebControl b = (WebControl)((TableCell)e.Item.Cells[4]).Controls[0];
				b.Attributes.Add("onclick", "return confirm('" + deleteConfirmMessage + "')");
				
				// The row just above the blank edit row is the expanded type: two of its cells are
				// blanked and the row is shaded.
				if( e.Item.ItemIndex == dg.EditItemIndex - 1 )
				{
					((TableCell)e.Item.Cells[1]).Text = "" ;
					((TableCell)e.Item.Cells[2]).Style.Add("font-weight", "bold");
					((TableCell)e.Item.Cells[3]).Text = "";

					foreach( TableCell c in e.Item.Cells )
					{
						c.Style.Add("background-color", "Bisque");
					}
				}
			}
			
			if( e.Item.ItemType == ListItemType.EditItem )
			{
				// The edit row keeps only cell 2, stretched across all columns so the nested grid
				// gets the full width.
				e.Item.Cells[2].ColumnSpan = e.Item.Cells.Count;
				for( int i = 0 ; i < e.Item.Cells.Count ; i++ )
				{
					if( i != 2 )
					{
						((TableCell)e.Item.Cells[i]).Visible = false ;
					}
				}
			}
		}

		protected void dgResources_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			if( e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem )
			{
				DbDataRecord rec = (DbDataRecord)e.Item.DataItem ;
					
				// A null isActive leaves the default color.
				if( ! rec.IsDBNull(rec.GetOrdinal("isActive")) )
				{
					bool isActive = rec.GetBoolean(rec.GetOrdinal("isActive")) ;
					if( ! isActive )
					{
						((TableCell)(e.Item.Cells[1])).Style.Add("color", this.inactiveResourceColor );
					}
				}
				
				// A non-null locationTypeId in the procedure's result marks the resource as
				// already linked, so its box starts checked.
				if( ! rec.IsDBNull(rec.GetOrdinal("locationTypeId")) ) 
				{
					((CheckBox)((TableCell)e.Item.Cells[e.Item.Cells.Count-1]).Controls[1]).Checked = true;
				}
			}

			if( e.Item.ItemType == ListItemType.Header )
			{
				// The header keeps only its last cell, stretched over the row and right-aligned.
				e.Item.Cells[e.Item.Cells.Count-1].ColumnSpan = e.Item.Cells.Count;
				for( int i = 0 ; i < e.Item.Cells.Count - 1 ; i++ )
				{
					((TableCell)e.Item.Cells[i]).Visible = false ;
				}
				e.Item.Cells[e.Item.Cells.Count-1].HorizontalAlign = HorizontalAlign.Right ;
			}
		}

		protected void addNewResourceTypeId_Click(object sender, EventArgs e)
		{
			// Any open expansion is closed before the lists are rebuilt.
			dg.EditItemIndex = -1 ;

			// Only a chosen type's id is added; the prompt entry (-1), or no choice, adds nothing.
			if( Regex.IsMatch(nonRelatedResourceTypeId.SelectedValue , "^[0-9]+$" ) )
			{
				com = new SqlCommand();
				com.CommandType = CommandType.StoredProcedure ;
				com.Connection = conn ;
				com.CommandText = "AddLocationTypeResourceTypeXref";
				com.Parameters.Clear();
				com.Parameters.Add("@locationTypeId", so.LocationTypeId );
				com.Parameters.Add("@resourceTypeId", nonRelatedResourceTypeId.SelectedItem.Value );
				com.Connection.Open();
				com.ExecuteNonQuery();
				com.Connection.Close();
			}
			
			BindGrid();
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The page declares the session values it depends on before base.OnInit runs.
			requiredSessionVariables = new string[]{ SessionKeys.LocationTypeId, SessionKeys.LocationTypeName };
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.addNewResourceTypeId.Click += new System.EventHandler(this.addNewResourceTypeId_Click);
			this.dg.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dg_ItemCommand);
			this.dg.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dg_ItemDataBound);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
