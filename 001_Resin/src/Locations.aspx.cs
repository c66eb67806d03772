/*
 * Shows a page that lists locations in a grid you can sort, page and filter, and swaps to a detail
 * form for adding or editing one location. The handlers share the command com, the adapter sda
 * that wraps it and the connection conn. Each step sets com's text and opens and closes conn
 * around its own queries. SwitchPanels moves between the two views: from the list it fills the
 * form's lookup lists and shows the form, and from the form it blanks the form and rebinds the
 * list. What a user sees and may change depends on the privilege and organization in so.
 * Coordinates come from the zip code table or, when EsriObject.UseEsri is set, from a remote
 * address finder whose single match the user confirms in the browser.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;

using Resin.ArcWeb_Authentication;
using Resin.ArcWeb_AddressFinder;
using Jalsano.Data.SqlClient;
using Jalsano.Web.UI.WebControls;
using System.Drawing.Design;
using System.Text;

namespace Resin
{
	public class Locations : ResinPage
	{
		protected System.Web.UI.HtmlControls.HtmlTableCell headerCell;
		protected System.Web.UI.WebControls.TextBox name;
		protected System.Web.UI.WebControls.Panel listPanel;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.Button reportButton;
		protected System.Web.UI.WebControls.Button cancelButton;
		protected System.Web.UI.HtmlControls.HtmlInputHidden id;
		protected System.Web.UI.WebControls.Panel detailPanel;
		protected SqlCommand com;
		protected System.Data.SqlClient.SqlCommand sqlInsertCommand1;
		protected System.Web.UI.WebControls.Label actionLabel;
		/// <summary>
		/// Rebuilt from scratch on each BindListPanel call, so it holds only the current request's
		/// list.
		/// </summary>
		private DataTable dt;
		protected System.Data.SqlClient.SqlDataAdapter sda;
		protected System.Web.UI.WebControls.TextBox address;
		protected System.Web.UI.WebControls.TextBox longitude;
		protected System.Web.UI.WebControls.TextBox contactName;
		protected System.Web.UI.WebControls.TextBox contactPhoneNumber;
		protected System.Web.UI.WebControls.TextBox contactFaxNUmber;
		protected System.Web.UI.WebControls.TextBox contactEmail;
		protected System.Web.UI.WebControls.ListBox dataEntryOrganizationId;
		protected System.Web.UI.WebControls.ListBox resourceOwnerOrganizationId;
		protected System.Web.UI.WebControls.ListBox cityId;
		protected System.Web.UI.WebControls.ListBox countyId;
		protected System.Web.UI.WebControls.ListBox stateId;
		protected System.Web.UI.WebControls.ListBox zipCode;
		protected System.Web.UI.WebControls.ListBox locationTypeId;
		protected System.Web.UI.WebControls.TextBox latitude;
		protected System.Web.UI.HtmlControls.HtmlForm WebForm1;
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
		protected System.Web.UI.WebControls.Button addNewButton;
		protected System.Web.UI.WebControls.Button sendEmailButton;
		/// <summary>
		/// Reader field reused by BindLists, BindFilterControls and the coordinate lookups. Each
		/// use closes it before the next, because the connection serves one open reader at a time.
		/// </summary>
		private SqlDataReader dr;
		/// <summary>
		/// Inserted into a single-quoted JavaScript confirm call in dg_ItemDataBound, so the text
		/// must not contain a single quote.
		/// </summary>
		protected string deleteConfirmMessage = "Are you sure you want to delete this location?";
		protected System.Web.UI.WebControls.ListBox isActive;
		protected System.Web.UI.WebControls.Label message;
		protected System.Web.UI.WebControls.ValidationSummary valSum;
		/// <summary>
		/// Set by dg_DataBinding and read in dg_ItemDataBound. If the grid has no delete button
		/// column, the search loop leaves it equal to the column count.
		/// </summary>
		private int deleteButtonCellIndex;
		protected System.Web.UI.WebControls.Button filterButton;
		protected System.Web.UI.WebControls.ListBox locationTypeIdFilter;
		protected System.Web.UI.WebControls.ListBox countyIdFilter;
		protected System.Web.UI.WebControls.ListBox resultsPerPage;
		protected System.Web.UI.HtmlControls.HtmlContainerControl percentMessage;
		protected System.Web.UI.WebControls.Button getCoordsButton;
		/// <summary>
		/// Not kept in view state, so it holds only for the current request. It is set by the edit
		/// command or cleared by add new before SwitchPanels binds the form, and BindOrgControls
		/// reads it. An empty string marks a new location.
		/// </summary>
		private string detailLocationId;

		/// <summary>
		/// Kept in view state so the sort survives postbacks; with nothing stored yet, the list
		/// sorts by name.
		/// </summary>
		private string SortColumn
		{
			get
			{
				object o = this.ViewState["sortColumn"];
				return (o == null) ? "name" : o.ToString();
			}
			set
			{
				this.ViewState["sortColumn"] = value;
			}
		}

		/// <summary>
		/// Defaults to ascending when view state has no value yet.
		/// </summary>
		private bool SortAscend
		{
			get
			{
				object o = this.ViewState["sortAscend"];
				return (o == null) ? true : (bool)this.ViewState["sortAscend"];
			}
			set
			{
				this.ViewState["sortAscend"] = value;
			}
		}

		
		#region Web Form Designer generated code
		/// <summary>
		/// Wires every handler before Load, so postback events reach them. It also creates sda and
		/// com once per request, with com as the adapter's select command on conn, and the later
		/// queries reuse that command.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			requiredSessionVariables = new string [] {SessionKeys.HighestPrivilege, SessionKeys.OrganizationId, SessionKeys.OrganizationName};
			
			base.OnInit(e);
			this.addNewButton.Click +=new EventHandler(addNewButton_Click);
			this.DataGrid1.ItemCommand +=new DataGridCommandEventHandler(dg_Command);
			this.DataGrid1.ItemDataBound +=new DataGridItemEventHandler(dg_ItemDataBound);
			this.DataGrid1.SortCommand +=new DataGridSortCommandEventHandler(dg_SortCommand);
			this.Button1.Command +=new CommandEventHandler(submitButton_Click);
			this.cancelButton.Command +=new CommandEventHandler(cancelButton_Command);
			this.reportButton.Click += new EventHandler(reportButton_Click);
			sendEmailButton.Click +=new EventHandler(sendEmailButton_Click);
			this.filterButton.Click +=new EventHandler(filterButton_Click);
			this.getCoordsButton.Click +=new EventHandler(GetCoords);
			sda = new SqlDataAdapter();
			com = new SqlCommand();
			sda.SelectCommand = com;
			com.Connection = this.conn;
			this.InitializeComponent();
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
		 
		protected virtual void Page_Load(object sender, EventArgs e)
		{
			// Cleared on every request, so an error shows only on the request that raised it.
			this.message.Text = "";

			// Filters and list are bound only on the first request. On postbacks the controls
			// restore from view state, and the handlers rebind what they change.
			if (!Page.IsPostBack)
			{
				BindFilterControls();
				BindListPanel();
			}
		}

		/// <summary>
		/// The role picks the stored procedure. The two non-admin procedures also take the
		/// organization id, and all three take the two filter ids.
		/// </summary>
		private void BindListPanel()
		{
			if (so.HighestInputPrivilege <= InputPrivilege.DataManager)
			{
				this.reportButton.Visible = true;
			}
			dt = new DataTable();
			if (so.IsAdmin)
			{
				com.CommandText = "SelectLocationList";
			}
			else if (so.IsDataManager)
			{
				com.CommandText = "SelectLocationListByOrganization";
				com.Parameters.Add("@organizationId", so.OrganizationId);
			}
			else if (so.IsDataEnterer)
			{
				com.CommandText = "SelectActiveLocationListByOrganization";
				com.Parameters.Add("@organizationId", so.OrganizationId);
			}
			// The filter lists hold numeric ids, plus "-1" for the No Filter item, so int.Parse
			// succeeds on any selection.
			com.Parameters.Add("@locationTypeId", int.Parse(this.locationTypeIdFilter.SelectedValue));
			com.Parameters.Add("@countyId", int.Parse(this.countyIdFilter.SelectedValue));

			com.CommandType = System.Data.CommandType.StoredProcedure;
			sda.Fill(dt);
			
			// Added after Fill, so the column is computed here rather than returned by the
			// procedure.
			dt.Columns.Add(new DataColumn("percentAnswered", 0.0.GetType()));
			// An empty result gets one placeholder row with id -1 and the text "No Locations".
			// dg_ItemDataBound spots that id and spreads the text across the row.
			if (dt.Rows.Count == 0)
			{
				DataRow dr = dt.NewRow();
				dt.Rows.Add(dr);
				dt.Rows[0]["id"] = -1;
				dt.Rows[0]["name"] = "No Locations";
			}
			else
			{
				// The percentage is filled in only for data managers and above; for others the
				// column stays empty.
				if (so.HighestInputPrivilege >= InputPrivilege.DataManager)
				{
					foreach (DataRow row in dt.Rows)
					{					
						// A missing or zero question count counts as 100 percent, which avoids
						// dividing by zero.
						if (row["QuestionCount"] == System.DBNull.Value || int.Parse(row["QuestionCount"].ToString()) == 0)
						{
							row["percentAnswered"] = 100.0;
						}
						else
						{
							// Example: AnswerCount 7 and QuestionCount 9 give 0.7777…, times 100
							// is 77.77…, and rounding to one decimal gives 77.8.
							double percentAnswered = (float.Parse(row["AnswerCount"].ToString()) / float.Parse(row["QuestionCount"].ToString()));
							percentAnswered = System.Math.Round(percentAnswered * 100, 1);
							row["percentAnswered"] = percentAnswered;
						}
					}
				}
			}
			
			DataView dv = dt.DefaultView;
			// Produces a DataView sort string such as "name" or, when descending, "name DESC".
			dv.Sort = SortColumn;
			if (!SortAscend)
			{
				dv.Sort += " DESC";
			}

			this.DataGrid1.DataSource = dv;
			// DataKeyField is set to the id column of the list.
			this.DataGrid1.DataKeyField = "id";
			this.DataGrid1.DataBind();
			if (so.IsDataManager || so.IsDataEnterer)
			{
				// the header keeps its text in view state, so it is named once, on the first request
				if (!so.IsAdmin && !IsPostBack)
				{
					// Appended only on the first request. On later requests the header text comes
					// back from view state with the suffix already on it, so appending again would
					// repeat it.
					headerCell.InnerText += " for " + so.OrganizationName;
				}
			}

			// if the userType is DataEnterer, cut some things off the display
			if (so.HighestPrivilege == InputPrivilege.DataEnterer)	// this is the lowest (i.e. most limited) privilege level a user can have
			{
				// Hides the last four grid columns by position, whatever they are in the page
				// markup, so changing the column order changes what data enterers lose.
				this.DataGrid1.Columns[this.DataGrid1.Columns.Count - 1].Visible = false;
				this.DataGrid1.Columns[this.DataGrid1.Columns.Count - 2].Visible = false;
				this.DataGrid1.Columns[this.DataGrid1.Columns.Count - 3].Visible = false;
				this.DataGrid1.Columns[this.DataGrid1.Columns.Count - 4].Visible = false;
				this.percentMessage.Visible = false;
				this.sendEmailButton.Visible = false;
				this.addNewButton.Visible = false;
			}
		}

		private void BindDetailPanel()
		{
			BindOrgControls();
			BindLists();
		}

				/// <summary>
				/// Admins get the full organization list in both boxes, each with a blank first
				/// item. A data manager gets fixed items: for an edit, the location's current
				/// organizations; for a new location, its own organization.
				/// </summary>
				private void BindOrgControls()
				{
					if (so.IsAdmin)
					{
						com.CommandText = "select * from Organization ORDER BY name";
						if(conn.State != System.Data.ConnectionState.Open)
							conn.Open();
				
						SqlDataReader tdr = com.ExecuteReader();
                		
						dataEntryOrganizationId.DataSource = tdr;
						dataEntryOrganizationId.DataValueField = "id";
						dataEntryOrganizationId.DataTextField = "name";
						dataEntryOrganizationId.DataBind();
						dataEntryOrganizationId.Items.Insert(0, new ListItem("",""));
						tdr.Close();

						// The query runs again because the first reader is used up by the first
						// DataBind, and a reader moves only forward.
						tdr = com.ExecuteReader();
                		
						resourceOwnerOrganizationId.DataSource = tdr;
						resourceOwnerOrganizationId.DataValueField = "id";
						resourceOwnerOrganizationId.DataTextField = "name";
						resourceOwnerOrganizationId.DataBind();
						resourceOwnerOrganizationId.Items.Insert(0, new ListItem("",""));
						tdr.Close();
					}
					else if (so.IsDataManager)
					{
						dataEntryOrganizationId.Items.Clear();
						resourceOwnerOrganizationId.Items.Clear();

						// For an edit, the form offers only the location's current organizations.
						if (this.detailLocationId != "")
						{
							com.CommandText =
								@"select l.id, o1.id as dataOrgId, o1.name as dataOrgName, o2.id as resourceOrgId, o2.name as resourceOrgName
					FROM Location l
					JOIN Organization o1 ON l.dataEntryOrganizationId = o1.id
					JOIN Organization o2 ON l.resourceOwnerOrganizationId = o2.id
					WHERE l.id = " + int.Parse(detailLocationId);
							if(conn.State != System.Data.ConnectionState.Open)
								conn.Open();
				
							SqlDataReader tdr = com.ExecuteReader();
		
							if ( tdr.Read() )
							{
								string thisID = tdr.GetInt32(tdr.GetOrdinal("dataOrgId")).ToString();
								string thisName = tdr.GetString(tdr.GetOrdinal("dataOrgName"));
								dataEntryOrganizationId.Items.Insert(0, new ListItem(thisName, thisID));

								thisID = tdr.GetInt32(tdr.GetOrdinal("resourceOrgId")).ToString();
								thisName = tdr.GetString(tdr.GetOrdinal("resourceOrgName"));
								resourceOwnerOrganizationId.Items.Insert(0, new ListItem(thisName, thisID));
							}
							tdr.Close();
							conn.Close();
						}
						else
						{
							dataEntryOrganizationId.Items.Insert(0, new ListItem(so.OrganizationName, so.OrganizationId.ToString()));
							resourceOwnerOrganizationId.Items.Insert(0, new ListItem(so.OrganizationName, so.OrganizationId.ToString()));
						}
					}
				}

				/// <summary>
				/// Fills the five lookup lists one after another on the shared command, closing
				/// each reader before the next ExecuteReader. Each list gets a blank first item so
				/// that no value is selected.
				/// </summary>
				private void BindLists()
				{
					if(conn.State != System.Data.ConnectionState.Open)
						conn.Open();

					com.CommandText = "select id, name from LocationType";
					this.dr = com.ExecuteReader();
					locationTypeId.DataSource = dr;
					locationTypeId.DataValueField = "id";
					locationTypeId.DataTextField = "name";
					locationTypeId.DataBind();
					locationTypeId.Items.Insert(0, new ListItem("",""));
					dr.Close();

					// city
					com.CommandText = "select id, name from City order by name";
					this.dr = com.ExecuteReader();
					cityId.DataSource = dr;
					cityId.DataValueField = "id";
					cityId.DataTextField = "name";
					cityId.DataBind();
					cityId.Items.Insert(0, new ListItem("",""));
					dr.Close();


					// state
					com.CommandText = "select id, name from State order by name";
					this.dr = com.ExecuteReader();
					stateId.DataSource = dr;
					stateId.DataValueField = "id";
					stateId.DataTextField = "name";
					stateId.DataBind();
					stateId.Items.Insert(0, new ListItem("",""));
					dr.Close();


					// county
					com.CommandText = "select id, name from County order by name";
					this.dr = com.ExecuteReader();
					countyId.DataSource = dr;
					countyId.DataValueField = "id";
					countyId.DataTextField = "name";
					countyId.DataBind();
					countyId.Items.Insert(0, new ListItem("",""));
					dr.Close();


					// zipCode
					com.CommandText = "select code from ZipCode order by code";
					this.dr = com.ExecuteReader();
					zipCode.DataSource = dr;
					zipCode.DataValueField = "code";
					zipCode.DataTextField = "code";
					zipCode.DataBind();
					zipCode.Items.Insert(0, new ListItem("",""));
					dr.Close();


					conn.Close();
				}

				/// <summary>
				/// Reads one batch of two selects, moving from the location types to the counties
				/// with NextResult.
				/// </summary>
				private new void BindFilterControls()
				{					
					com.CommandText = 
						"SELECT id, name FROM LocationType ORDER BY name; " +
						"SELECT id, name FROM County ORDER BY name;";

						// Sets the text command type and clears the parameters, so settings left
						// on the shared com by earlier uses do not carry into this batch.
						com.CommandType = System.Data.CommandType.Text;
						com.Parameters.Clear();

						if(com.Connection.State != System.Data.ConnectionState.Open)
							com.Connection.Open();
				
						dr = com.ExecuteReader();


						locationTypeIdFilter.DataSource = dr;
						locationTypeIdFilter.DataTextField = "name";
						locationTypeIdFilter.DataValueField = "id";
						locationTypeIdFilter.DataBind();

						dr.NextResult();	// go to next select in batch for the county filter

						countyIdFilter.DataSource = dr;
						countyIdFilter.DataTextField = "name";
						countyIdFilter.DataValueField = "id";
						countyIdFilter.DataBind();

						dr.Close();	// close the Data Reader
						com.Connection.Close();	// close the connection

					// The "-1" value is what BindListPanel passes to the procedures when no filter
					// is chosen.
					ListItem emptyBoxListItem = new ListItem("No Filter", "-1");
					locationTypeIdFilter.Items.Insert(0, emptyBoxListItem);
					locationTypeIdFilter.SelectedIndex = 0;
					
					countyIdFilter.Items.Insert(0, emptyBoxListItem);
					countyIdFilter.SelectedIndex = 0;
				}

		private void addNewButton_Click(object sender, EventArgs e)
		{
			// Clearing the hidden id makes the id test in submitButton_Click fail, so saving takes
			// the insert branch.
			this.id.Value = "";
			detailLocationId = "";
			this.actionLabel.Text = "Add New Location";
			SwitchPanels();
		}

		private void AddNew_Command(object sender, CommandEventArgs e)
		{
			this.actionLabel.Text = "Add New Location";
			SwitchPanels();
		}

		private void submitButton_Click(object sender, CommandEventArgs e)
		{
			SqlCommand com;
			NameValueCollection nvc = this.Request.Form;
			if (so.HighestPrivilege < InputPrivilege.DataManager)
			{
				return;
			}
			System.Data.DataTable schema = SqlClientUtils.GetSchemaTable("Location", conn);
			schema.TableName = "Location";
			if (Regex.IsMatch(nvc["id"], "[0-9]+"))
			{
				// A data manager saves only a location of its organization, as on edit.
				if (so.HighestPrivilege == InputPrivilege.DataManager)
				{
					// A data manager may update only a location whose data-entry or resource-owner
					// organization is its own. With a count of zero, the page goes back to the
					// list with an error message.
					com = new SqlCommand("select COUNT(id) from Location where id = @id AND (dataEntryOrganizationId = @organizationId OR resourceOwnerOrganizationId = @organizationId);", conn);
					com.Parameters.Add("@id", nvc["id"]);
					com.Parameters.Add("@organizationId", so.OrganizationId);
					if(conn.State != System.Data.ConnectionState.Open)
						conn.Open();
					int numRecords = int.Parse(com.ExecuteScalar().ToString());
					conn.Close();
					if (numRecords < 1)
					{
						SwitchPanels();
						message.Text = "You are not authorized to edit that association.";
						message.ForeColor = Color.Red;
						return;
					}
				}
				com = SqlClientUtils.CreateUpdateCommand(schema);
				com.Parameters["@id"].Value = nvc["id"].ToString();
			}
			else
			{
				com = SqlClientUtils.CreateInsertCommand(schema);
			}
			SqlClientUtils.BindParameters(com.Parameters, nvc);
			com.Connection = conn;
			if(conn.State != System.Data.ConnectionState.Open)
				conn.Open();

			try
			{
				com.ExecuteNonQuery();
			}
			catch (SqlException se)
			{
				// This error number gets the message about a duplicate primary key; any other SQL
				// error is shown with its number and text. The message is shown in red.
				if (se.Number == 2627)
				{
					this.message.Text = "ERROR: A record already exists with the same primary key";
				}
				else
				{
					this.message.Text = "ERROR #" + se.Number + " - " + se.Message;
				}
				this.message.Style["color"] = "red";
			}
			finally
			{
				conn.Close();
			}
			SwitchPanels();
		}
		

		/// <summary>
		/// Visits only the direct children of detailPanel. Text boxes are emptied and list boxes
		/// lose their selection (SelectedIndex -1).
		/// </summary>
		private void BlankDetailPanel()
		{
			foreach (Control c in detailPanel.Controls)
			{
				if (c is TextBox)
				{
					((TextBox) c).Text = "";
				}
				if (c is ListBox)
				{
					((ListBox) c).SelectedIndex = -1;
				}
			}
		}

		/// <summary>
		/// Whether listPanel is visible decides the direction, so each call flips between the list
		/// and the form.
		/// </summary>
		private void SwitchPanels()
		{
			if (this.listPanel.Visible)
			{
				this.listPanel.Visible = false;
				BindDetailPanel();
				this.detailPanel.Visible = true;
			}
			else
			{
				BlankDetailPanel();
				this.detailPanel.Visible = false;
				BindListPanel();
				this.listPanel.Visible = true;
			}
		}

		private void cancelButton_Command(object sender, CommandEventArgs e)
		{
			SwitchPanels();
		}

		private void reportButton_Click(object sender, EventArgs e)
		{
			// The true argument ends the current response right after the redirect.
			Response.Redirect(Application["appPath"] + "analysis/LocationList.aspx", true);
		}
		
		/// <summary>
		/// Handles the grid's edit, inventory and delete commands. Cell 0 of the row holds the
		/// location id.
		/// </summary>
		private void dg_Command(object source, DataGridCommandEventArgs e)
		{
			int numRecords;
			SqlDataReader tdr;

			if (e.CommandName == "edit")
			{
				if (so.HighestPrivilege < InputPrivilege.DataManager)
				{
					return;
				}
				this.detailLocationId = e.Item.Cells[0].Text;
				this.actionLabel.Text = "Edit Location";
				// The form's lookup lists are bound before the record is loaded, so they already
				// hold their items when the record's values are bound into them. If the ownership
				// check fails, a second SwitchPanels goes back to the list.
				SwitchPanels();
				com.CommandType = System.Data.CommandType.Text;
				if (so.HighestPrivilege == InputPrivilege.DataManager)
				{
					// The same organization check as in submitButton_Click, with the ids written
					// into the SQL as parsed integers.
					com.CommandText = "select COUNT(id) from Location where id = " + int.Parse(this.detailLocationId);
					com.CommandText += " AND ( dataEntryOrganizationId = " + so.OrganizationId + " OR resourceOwnerOrganizationId = " + so.OrganizationId + ");";
					if(conn.State != System.Data.ConnectionState.Open)
						conn.Open();
					
					numRecords = int.Parse(com.ExecuteScalar().ToString());
					if (numRecords < 1)
					{
						conn.Close();
						SwitchPanels();
						message.Text = "You are not authorized to edit that association.";
						message.ForeColor = Color.Red;
						return;
					}
				}

				com.CommandText = "select * from Location where id = " + int.Parse(this.detailLocationId);
				com.Connection = this.conn;
				if(this.conn.State != System.Data.ConnectionState.Open)
					this.conn.Open();

				tdr = com.ExecuteReader();
				
				WebControlUtils.BindControls(this.detailPanel.Controls, tdr);
				tdr.Close();
				conn.Close();
			}
			else if (e.CommandName == "inventory")
			{
				// Stores the chosen location in the session before going to the inventory page.
				// The name comes from cell 2's link for lower privileges and from cell 3
				// otherwise, which matches the columns dg_DataBinding shows for each privilege.
				ResinSession s = (ResinSession) Session["obj"];
				s.SelectedLocationId = int.Parse(e.Item.Cells[0].Text);
				s.SelectedLocationName = e.Item.Cells[2].Text;
				if (s.HighestPrivilege < InputPrivilege.DataManager)
				{
					s.SelectedLocationName = ((LinkButton) e.Item.Cells[2].Controls[0]).Text;
				}
				else
				{
					s.SelectedLocationName = e.Item.Cells[3].Text;
				}
				Response.Redirect(Application["appPath"] + "dataentry/ResourceTypesByLocation2.aspx", true);
			}
			else if (e.CommandName == "delete")
			{
				if (so.HighestPrivilege < InputPrivilege.DataManager)
				{
					return;
				}
				// A data manager's delete also requires the resource owner to be its own
				// organization; otherwise the statement matches no row.
				com.CommandText = "delete Location where id = " + int.Parse(e.Item.Cells[0].Text);
				if (so.HighestPrivilege == InputPrivilege.DataManager)
				{
					com.CommandText += " AND resourceOwnerOrganizationId = " + so.OrganizationId + ";";
				}
				com.Connection = this.conn;
				if(this.conn.State != System.Data.ConnectionState.Open)
					this.conn.Open();
			
				try
				{
					com.ExecuteNonQuery();
				}
				catch (SqlException se)
				{
					// This error number gets the message about inventory records still using the
					// location.
					if (se.Number == 547)
					{
						this.message.Text = "ERROR: Cannot delete this Location as it is used by at least one inventory record.";
					}
					else
					{
						this.message.Text = "ERROR #" + se.Number + " - " + se.Message;
					}
					this.message.Style["color"] = "red";
				}
				finally
				{
					conn.Close();
				}

				// if this is the last item on the last page, take a step back in terms of pages
				if (this.DataGrid1.CurrentPageIndex > 0 && (this.DataGrid1.CurrentPageIndex == (this.DataGrid1.PageCount - 1)) && ((DataGrid1.Items.Count - 1) % (this.DataGrid1.PageSize) == 0))
				{
					DataGrid1.CurrentPageIndex --;
				}
				BindListPanel();
			}
		}

		/// <summary>
		/// Places the placeholder row's text in cell 1, which spans every column while the
		/// remaining cells are hidden. Real rows get a percent sign and a client-side handler on
		/// their delete button.
		/// </summary>
		private void dg_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			DataRowView drv = (DataRowView) e.Item.DataItem;

			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				if (drv["id"].ToString() == "-1")
				{
					e.Item.Cells[1].Controls.Clear();
					e.Item.Cells[1].Text = drv["name"].ToString();
					e.Item.Cells[1].HorizontalAlign = HorizontalAlign.Center;
					e.Item.Cells[1].ColumnSpan = ((DataGrid) sender).Columns.Count;
					e.Item.Cells[1].Font.Bold = true;
					e.Item.Cells[1].Visible = true;
					for (int t = 2; t < ((DataGrid) sender).Columns.Count; t++)
					{
						e.Item.Cells[t].Visible = false;
					}
				}
				else
				{
					//add % sign to the percentAnswered number
					e.Item.Cells[9].Text += "%";

					TableCell tc = e.Item.Cells[deleteButtonCellIndex];
					WebControl wc = (WebControl) tc.Controls[0];
					// For a data manager, a row whose cell 4 text differs from its own
					// organization name gets an alert in place of a delete. Both handlers end by
					// returning false, or the result of confirm, so no postback happens unless the
					// user agrees.
					if (so.HighestPrivilege == InputPrivilege.DataManager && e.Item.Cells[4].Text.CompareTo(so.OrganizationName) != 0)
					{
							wc.Attributes.Add("onclick", "alert('You may not delete this location because " + so.OrganizationName.Trim() + " does not control its resources.');return false;");
					}
					else
					{
							wc.Attributes.Add("onclick", "return confirm('" + deleteConfirmMessage + "');");
					}
				}
			}
		}

		/// <summary>
		/// Finds the delete column by comparing the column's type name and its CommandName. The
		/// privilege then decides which of columns 2 and 3 is shown, the one used as the location
		/// name.
		/// </summary>
		protected void dg_DataBinding(object sender, EventArgs e)
		{
			// iterate thru the columns until you find the delete button
			DataGridColumnCollection dgcc = ((DataGrid) sender).Columns;
			int t;
			for (t = 0; t < dgcc.Count; t++)
			{
				if (dgcc[t].GetType().ToString().CompareTo("System.Web.UI.WebControls.ButtonColumn") == 0)
				{
					string cName = ((System.Web.UI.WebControls.ButtonColumn) dgcc[t]).CommandName;
					if (cName.CompareTo("delete") == 0)
					{
						break;
					}
				}
			}
			deleteButtonCellIndex = t;
			
			if (so.HighestPrivilege < InputPrivilege.DataManager)
			{
				this.DataGrid1.Columns[2].Visible = false;
				this.DataGrid1.Columns[3].Visible = true;
			}
			else
			{
				this.DataGrid1.Columns[3].Visible = false;
				this.DataGrid1.Columns[2].Visible = true;
			}

		}

		protected void dg_PageIndexChanged(object sender, DataGridPageChangedEventArgs e)
		{
			this.DataGrid1.CurrentPageIndex = e.NewPageIndex;
			BindListPanel();
		}

		/// <summary>
		/// Clicking the current sort column flips the direction. A new column keeps the current
		/// direction: from "name" ascending, clicking name sorts descending, and then clicking
		/// another column also sorts descending.
		/// </summary>
		private void dg_SortCommand(object sender, DataGridSortCommandEventArgs e)
		{
			if (e.SortExpression.CompareTo(SortColumn) == 0)
			{
				SortAscend = !SortAscend;
			}
			SortColumn = e.SortExpression;

			BindListPanel();
		}

		/// <summary>
		/// Joins the values of every posted field whose key ends in "emailLocationId" with commas,
		/// for example "4,9". It stores the result in the session for the email page, then
		/// redirects.
		/// </summary>
		private void sendEmailButton_Click(object sender, EventArgs e)
		{
			NameValueCollection nvc = this.Request.Form;
			string allLocationIDs = "";
			foreach (string s in nvc.AllKeys)
			{
				if (s.EndsWith("emailLocationId"))
				{
					if (allLocationIDs.Length != 0)
					{
						allLocationIDs += ",";
					}
					allLocationIDs += nvc[s];
				}
			}
			Session["locationIDsToEmail"] = allLocationIDs;
			Response.Redirect(Application["appPath"] + "admin/SendEmail.aspx");
		}

		/// <summary>
		/// Returns to the first page. A page size of "-1" turns paging off; any other value becomes
		/// the page size.
		/// </summary>
		private void filterButton_Click(object sender, EventArgs e)
		{
			this.DataGrid1.CurrentPageIndex = 0;
			if (resultsPerPage.SelectedValue == "-1")
			{
				this.DataGrid1.AllowPaging = false;
			}
			else
			{
				this.DataGrid1.AllowPaging = true;
				this.DataGrid1.PageSize = int.Parse(resultsPerPage.SelectedValue);
			}
			BindListPanel();
		}
		
		/// <summary>
		/// When EsriObject.UseEsri is set, the address finder is used; otherwise the zip code
		/// table.
		/// </summary>
		private void GetCoords(object sender, EventArgs e)
		{
			if (EsriObject.UseEsri)
			{
				this.GetCoordsFromEsri(sender, e);
			}
			else
			{
				this.GetCoordsByZip(sender, e);
			}

		}
		protected void GetCoordsByZip(object sender, EventArgs e)
		{

			// A validator that always fails is added only when no zip is chosen, so Page.Validate
			// marks the page invalid and the summary shows its message.
			if (zipCode.SelectedItem.Text.Trim().Length == 0)
			{
				CustomValidator val = new CustomValidator();
				val.ServerValidate +=new ServerValidateEventHandler(this.val_ServerValidate);
				val.ErrorMessage = "Please provide a Zip code.";
				Page.Validators.Add(val);
			}

			Page.Validate();
			if(!Page.IsValid)
			{
				this.valSum.HeaderText = "Cannot search for coordinates:";
				valSum.Visible = true;
				return;
			}

			// The reader is opened with CloseConnection, so dr.Close also closes conn.
			dr = SelectCoordsByZip();
			if (dr.Read())
			{
				this.latitude.Text = dr.GetValue(dr.GetOrdinal("latitude")).ToString();
				this.longitude.Text = dr.GetValue(dr.GetOrdinal("longitude")).ToString();
			}
			else
			{
				string message = "The system could not find coordinates for this Zip code.";
				RegisterClientAlertScriptBlock("noMatch", message);
			}
			dr.Close();
		}

		private void GetCoordsFromEsri(object sender, EventArgs e)
		{
			CustomValidator val;
			
			// Needs a street address plus either a zip code or both a city and a state. Example:
			// an address with a city but no state and no zip fails.
			if (address.Text.Trim().Length == 0 || (zipCode.SelectedItem.Text.Trim().Length == 0 && (cityId.SelectedItem.Text.Trim().Length == 0 || stateId.SelectedItem.Text.Trim().Length == 0)))
			{
				val = new CustomValidator();
				val.ServerValidate +=new ServerValidateEventHandler(this.val_ServerValidate);
				val.ErrorMessage = "Please provide a street address and choose either a zip code or both a city and a state.";
				Page.Validators.Add(val);
			}
			
			Page.Validate();
			if(!Page.IsValid)
			{
				this.valSum.HeaderText = "Cannot search for coordinates:";
				valSum.Visible = true;
				return;
			}

			Authentication authSvc = new ArcWeb_Authentication.Authentication();
			// The token from the authentication service must be passed to findAddress.
			string token = authSvc.getToken(EsriObject.Username,EsriObject.Password);
		
			AddressFinder afService = new AddressFinder();
			Address addr = new Address();
		
			addr.street = address.Text;
			addr.city = cityId.SelectedItem.Text;
			addr.state_prov= stateId.SelectedItem.Text;
			addr.zone = zipCode.SelectedItem.Text;
			
			AddressFinderOptions afOptions = new AddressFinderOptions();
			afOptions.dataSource = "GDT.Streets.US";
			
			LocationInfo li = afService.findAddress(addr, afOptions, token);

			// With exactly one candidate, the browser's confirmaddress gets the entered address,
			// the candidate's description with its commas turned into line breaks, and the point's
			// x and y. The text values go through JsEncode because they sit inside single-quoted
			// script literals. No candidates, or several, lead to the fallback below.
			if (li.candidates != null && li.candidates.Length == 1)
			{
				string[] args = new String[4];
				args[0] = JsEncode(address.Text) + @"\n" + JsEncode(cityId.SelectedItem.Text) + @"\n" + JsEncode(stateId.SelectedItem.Text) + " " + JsEncode(zipCode.SelectedItem.Text);
				args[1] = JsEncode(li.candidates[0].description1).Replace(",", @"\n").Trim();
				args[2] = li.candidates[0].point.x.ToString();
				args[3] = li.candidates[0].point.y.ToString();
				RegisterStartupScript("callConfirmMethod", string.Format("<script>confirmaddress('{0}', '{1}', '{2}', '{3}');</script>", args));
			}
			else
			{
				string message = "No matching address could be found.";
				// Without a zip code the user only gets an alert. With one, the zip code's
				// coordinates fill the form, and cancelling the confirm dialog clears both fields
				// in the browser.
				if (addr.zone.Trim().Length == 0)
				{
					message += " Providing a Zip code may solve the problem.";
					RegisterClientAlertScriptBlock("noMatch", message);
				}
				else
				{
					dr = SelectCoordsByZip();
					if (dr.Read())
					{
						message += "The system will use the coordinates for this Zip codes.";
						this.latitude.Text = dr.GetValue(dr.GetOrdinal("latitude")).ToString();
						this.longitude.Text = dr.GetValue(dr.GetOrdinal("longitude")).ToString();
						RegisterStartupScript("confirmZip", string.Format(@"
						<script language='javascript'>
						<!--
							if (! confirm('{0}') )
							{{
								document.forms[0].latitude.value = '';
								document.forms[0].longitude.value = '';
							}}
						//-->
						</script>
					", message));
					}
					else
					{
						message += " Also, the system could not find coordinates for this Zip code.";
						RegisterClientAlertScriptBlock("noMatch", message);
					}
				dr.Close();
				}
			}
		}
		/// <summary>
		/// Escapes text for a single-quoted JavaScript string inside a script block. &lt;, &gt; and
		/// &amp; become hex escapes so the text cannot close the block, other characters below
		/// space become \xNN (tab becomes \x09), O'Neil becomes O\'Neil, and null gives an empty
		/// string.
		/// </summary>
		private static string JsEncode(string s)
		{
			if (s == null)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\': sb.Append(@"\\"); break;
					case '\'': sb.Append(@"\'"); break;
					case '"': sb.Append("\\\""); break;
					case '\n': sb.Append(@"\n"); break;
					case '\r': sb.Append(@"\r"); break;
					case '<': sb.Append(@"\x3C"); break;
					case '>': sb.Append(@"\x3E"); break;
					case '&': sb.Append(@"\x26"); break;
					case '\u2028': sb.Append(@"\u2028"); break;
					case '\u2029': sb.Append(@"\u2029"); break;
					default:
						if (c < ' ')
						{
							sb.Append(string.Format(@"\x{0:X2}", (int) c));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Replaces the shared com with a new command that takes the zip code as a parameter, so
		/// later uses of com in this request get this command. It opens conn without checking its
		/// state, and closing the returned reader closes conn.
		/// </summary>
		private SqlDataReader SelectCoordsByZip()
		{
			com = new SqlCommand("SELECT latitude, longitude from ZipCode where code = @code");
			com.Parameters.Add("@code", zipCode.SelectedItem.Value);
			this.com.Connection = conn;
			conn.Open();
			return this.com.ExecuteReader(CommandBehavior.CloseConnection);
		}
	
		/// <summary>
		/// Always reports failure; it is attached only when input is missing, so its presence alone
		/// makes the page invalid.
		/// </summary>
		private void val_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			args.IsValid = false;
		}
	}
}
