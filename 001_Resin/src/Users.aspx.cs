using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

using Jalsano.Web.UI.WebControls;
using Jalsano.Data.SqlClient;

namespace Resin
{
	/// <summary>
	/// Lists active users and adds, edits or deactivates them. A data manager sees, saves and
	/// deactivates only users of its own organization; an admin gets every organization and can
	/// pick roles.
	/// </summary>
	public class Users : ResinPage
	{
		protected System.Web.UI.WebControls.TextBox name;
		protected System.Web.UI.WebControls.TextBox email;
		protected System.Web.UI.WebControls.TextBox telephone;
		protected System.Web.UI.WebControls.TextBox fax;
		protected System.Web.UI.WebControls.TextBox mailingAddress;
		protected System.Web.UI.WebControls.TextBox mailingAddress2;
		protected System.Web.UI.WebControls.TextBox mailingCity;
		protected System.Web.UI.WebControls.TextBox mailingState;
		protected System.Web.UI.WebControls.TextBox mailingZip;
		protected System.Web.UI.WebControls.TextBox credName;
		protected System.Web.UI.WebControls.TextBox credPass;
		protected System.Web.UI.WebControls.Panel listPanel;
		protected System.Web.UI.WebControls.Button addNewButton;
		protected System.Web.UI.WebControls.Button Button1;
		protected System.Web.UI.WebControls.ListBox organizationId;
		protected System.Web.UI.WebControls.Button cancelButton;
		protected System.Web.UI.HtmlControls.HtmlInputHidden id;
		protected System.Web.UI.WebControls.ListBox roleId;
		protected System.Web.UI.WebControls.ListBox outputRoleId;
		protected System.Web.UI.WebControls.Panel detailPanel;
		protected System.Web.UI.WebControls.Label Label10;
		protected System.Web.UI.WebControls.Label actionLabel;
		protected System.Web.UI.HtmlControls.HtmlForm WebForm1;
		protected System.Web.UI.WebControls.DataGrid DataGrid1;
		protected System.Web.UI.WebControls.Label message;
		protected System.Web.UI.WebControls.Label listMessage;
		/// <summary>
		/// Placed inside a single-quoted JavaScript string in dg_ItemDataBound, so it must not
		/// contain an apostrophe.
		/// </summary>
		protected string deleteConfirmMessage = "Are you sure you want to deactivate this user?";
		protected string passwordRequiredMessage = "Please enter a password.";
		protected string password2RequiredMessage = "Please type the password again.";
		protected string errorFlag = "*";
		protected System.Data.SqlClient.SqlCommand com;
		protected System.Data.SqlClient.SqlDataAdapter sda;
		protected DataTable dt;
		protected System.Data.SqlClient.SqlDataReader dr;
		protected System.Web.UI.WebControls.ValidationSummary valSum;
		protected System.Web.UI.WebControls.RequiredFieldValidator nameReqVal;
		protected System.Web.UI.WebControls.RegularExpressionValidator emailRegVal;
		protected System.Web.UI.WebControls.RequiredFieldValidator credNameReqVal;
		protected System.Web.UI.WebControls.CompareValidator credPassCompVal;
		protected System.Web.UI.WebControls.CompareValidator credPass2CompVal;
		protected System.Web.UI.WebControls.TextBox credPass2;
		/// <summary>
		/// Set by dg_DataBinding on every DataBind and read by dg_ItemDataBound for each row.
		/// </summary>
		private int deleteButtonCellIndex;
		protected System.Web.UI.HtmlControls.HtmlTableCell credPassCell;
		protected System.Web.UI.HtmlControls.HtmlTableCell credPass2Cell;
		protected System.Web.UI.HtmlControls.HtmlTableCell inputRoleCell;
		protected System.Web.UI.HtmlControls.HtmlTableCell outputRoleCell;
		protected System.Web.UI.WebControls.Label passwordMessage;
		/// <summary>
		/// Matched against list item text and Role.name, so it must equal the role's name exactly.
		/// </summary>
		protected string defaultRoleText = "DataEnterer";
		protected string defaultOutputRoleText = "ExternalVIP";
		/// <summary>
		/// A private field that is only set by the edit command, so it is null again on every new
		/// request. Null or empty means add mode.
		/// </summary>
		private string userId;

		protected virtual void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				BindListPanel();
			}
		}

		private void BindListPanel()
		{
			// Returns one row per active user. Each subquery takes the highest-privilege role of
			// its type, so a user holding levels 1 to 3 shows only level 3, and a user with no
			// role of that type gets null. The LEFT JOIN keeps users who have no organization.
			com.CommandText = @"
				SELECT DISTINCT u.id, u.name, o.name as organizationName, telephone, email,
				(
					SELECT TOP 1 name FROM Role JOIN XrefUserRole x ON Role.id = x.roleId AND x.userId = u.id WHERE type = 'input' ORDER BY privilegeLevel DESC
				) as roleName,
				(
					SELECT TOP 1 privilegeLevel FROM Role JOIN XrefUserRole x ON Role.id = x.roleId AND x.userId = u.id WHERE type = 'input' ORDER BY privilegeLevel DESC
				) as privilegeLevel,
				(
					SELECT TOP 1 name FROM Role JOIN XrefUserRole x ON Role.id = x.roleId AND x.userId = u.id WHERE type = 'output' ORDER BY privilegeLevel DESC
				) as outputRoleName
				FROM [User] u
				LEFT OUTER JOIN Organization o
				ON u.organizationId = o.id 
				WHERE u.isActiveRecord = 1";

			if (so.HighestPrivilege == InputPrivilege.DataManager)
				com.CommandText += " AND u.organizationId = " + so.OrganizationId;

			com.CommandText += " ORDER BY u.name;";

			if (so.HighestPrivilege == InputPrivilege.DataManager)
				DataGrid1.Columns[2].Visible = false;

			// Fill opens a closed connection itself. The finally block closes com.Connection even
			// when Fill throws.
			sda = new SqlDataAdapter(com);
			dt = new DataTable();
			try
			{
				sda.Fill(dt);
				DataGrid1.DataSource = dt;
				DataGrid1.DataKeyField = "id";
				DataGrid1.DataBind();
			}
			finally { com.Connection.Close(); }
		}

		/// <summary>
		/// Passwords are required only when adding. On edit, a blank password tells
		/// submitButton_Click to keep the stored one.
		/// </summary>
		private void BindDetailPanel()
		{
			BindListBoxes();

			// if no id, we are adding a new user, so make passwords required
			if (userId == null || userId == "")
			{
				RequiredFieldValidator credReqVal = new RequiredFieldValidator();
				credReqVal.ControlToValidate = "credPass";
				credReqVal.ErrorMessage = passwordRequiredMessage;
				credReqVal.Text = errorFlag;
				credPassCell.Controls.Add(credReqVal);

				credReqVal = new RequiredFieldValidator();
				credReqVal.ControlToValidate = "credPass2";
				credReqVal.ErrorMessage = password2RequiredMessage;
				credReqVal.Text = errorFlag;
				credPass2Cell.Controls.Add(credReqVal);
			}
		}

		/// <summary>
		/// An admin gets all organizations and both role lists from one batch. A data manager gets
		/// only its own organization and the default input role.
		/// </summary>
		private void BindListBoxes()
		{
			if (so.IsAdmin)
			{
				// get Organization and Role data
				com.CommandText = @"select * from Organization ORDER BY name; 
					SELECT * FROM Role WHERE type = 'input' ORDER BY privilegeLevel DESC ;
					SELECT * FROM Role WHERE type = 'output' ORDER BY privilegeLevel DESC ;";
				com.Connection = conn;
				if (conn.State != ConnectionState.Open)
					conn.Open();
				// The reader's result sets arrive in query order: organizations, input roles, then
				// output roles. The NextResult calls below must follow that order.
				dr = com.ExecuteReader();

				// Bind Organization List box
				organizationId.DataSource = dr;
				organizationId.DataValueField = "id";
				organizationId.DataTextField = "name";
				organizationId.DataBind();

				// Bind Role List box and, for a new user, select the default role
				dr.NextResult();
				roleId.DataSource = dr;
				roleId.DataTextField = "name";
				roleId.DataValueField = "id";
				roleId.DataBind();

				// Defaults are only selected for a new user. On edit, the user's stored roles are
				// bound later in dg_Command.
				if (userId == null || userId == "")
				{
					ListItem defaultRoleId = roleId.Items.FindByText(defaultRoleText);

					if (defaultRoleId != null)
						defaultRoleId.Selected = true;
				}

				// Bind Output Role List box and, for a new user, select the default output role
				dr.NextResult();
				outputRoleId.DataSource = dr;
				outputRoleId.DataTextField = "name";
				outputRoleId.DataValueField = "id";
				outputRoleId.DataBind();

				if (userId == null || userId == "")
				{
					ListItem defaultOutputRoleId = outputRoleId.Items.FindByText(defaultOutputRoleText);

					if (defaultOutputRoleId != null)
						defaultOutputRoleId.Selected = true;
				}

				dr.Close();
				conn.Close();
			}
			// for a non-admin, simulate a listbox with 1 entry, their organization
			else if (so.HighestPrivilege == InputPrivilege.DataManager)
			{
				organizationId.Items.Clear();
				organizationId.Items.Insert(0, new ListItem(so.OrganizationName, so.OrganizationId.ToString()));

				com.Parameters.Clear();
				com.Parameters.Add("@roleName", defaultRoleText);
				com.CommandText = "select id from Role where name = @roleName;";
				if (com.Connection.State != ConnectionState.Open)
					com.Connection.Open();
				// A Role named defaultRoleText must exist. With none, ExecuteScalar returns null
				// and the cast throws.
				int userRoleId = (int)com.ExecuteScalar();

				roleId.Items.Clear();
				roleId.Items.Add(new ListItem(defaultRoleText, userRoleId.ToString()));

				com.Connection.Close();
			}
		}

		private void AddNew_Command(Object sender, CommandEventArgs e)
		{
			// An id with no digit makes submitButton_Click insert instead of update.
			id.Value = "";
			actionLabel.Text = "Add New User";
			passwordMessage.Visible = false;
			SwitchPanels();
		}
	
		private void submitButton_Click(Object sender, CommandEventArgs e)
		{
			// Get a pointer to the Request.Form NameValueCollection inherited from the Page class.
			NameValueCollection formData = Request.Form;

			Validate();

			if (!Page.IsValid)
				valSum.Visible = true;
			else
			{
				SqlCommand com = new SqlCommand();
				DataTable schemaTable = SqlClientUtils.GetSchemaTable("User", conn);
				schemaTable.TableName = "User";
				conn.Close();
				// True when the posted id contains at least one digit. For example, "" inserts and
				// "42" updates.
				bool isUpdate = Regex.IsMatch(formData["id"], @"[0-9]+");

				// The empty last slot is a placeholder. It becomes "credPass" when an update
				// leaves the password blank, so the stored hash is left unchanged.
				string[] excludeColumns = {"isActiveRecord","usesDemoData",""};

				// A data manager saves only a user of its organization, the users its list shows.
				if (isUpdate && so.HighestPrivilege == InputPrivilege.DataManager)
				{
					// Runs before any command is built. With a count of 0, nothing is written.
					com.CommandText = "SELECT COUNT(*) FROM [User] WHERE id = @id AND organizationId = @organizationId;";
					com.Parameters.Add("@id", formData["id"]);
					com.Parameters.Add("@organizationId", so.OrganizationId);
					com.Connection = conn;
					conn.Open();
					int count = int.Parse(com.ExecuteScalar().ToString());
					conn.Close();
					if (count < 1)
					{
						message.Text = "ERROR: You are not authorized to edit that user.";
						message.Style["color"] = "red";
						message.Visible = true;
						return;
					}
				}

				if (isUpdate)
				{
					// remove the credPass column from the update if no value was supplied, implying "do not change"
					if (formData["credPass"].Trim() == "")
					{
						excludeColumns[excludeColumns.Length - 1] = "credPass";
						com = SqlClientUtils.CreateUpdateCommand(schemaTable, excludeColumns);
					}
					else
					{
						com = SqlClientUtils.CreateUpdateCommand(schemaTable, excludeColumns);				
						// Stored as the MD5 of the UTF-16 bytes, written by BitConverter as 16 hex
						// pairs joined by dashes (47 characters). To match, a password has to be
						// hashed the same way.
						com.Parameters["@credPass"].Value = BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(new UnicodeEncoding().GetBytes(formData["credPass"])));
					}

					com.Parameters["@id"].Value = formData["id"].ToString();
				}
				else
				{
					com = SqlClientUtils.CreateInsertCommand(schemaTable);
					com.Parameters["@credPass"].Value = BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(new UnicodeEncoding().GetBytes(formData["credPass"])));
					com.Parameters["@isActiveRecord"].Value = 1;  // we are adding a new user, so set IsActiveRecord to "True"
					com.Parameters["@usesDemoData"].Value = 0;  // we are adding a new user, so set usesDemoData to "False"
				}

				// a data manager's user stays in its organization
				if (so.HighestPrivilege == InputPrivilege.DataManager)
					com.Parameters["@organizationId"].Value = so.OrganizationId;
				SqlClientUtils.BindParameters(com.Parameters, formData);

				// terminate variables and start executing the query string
				if (isUpdate)
					com.CommandText += @"DELETE FROM XrefUserRole
										WHERE userId = @id;";

				// declare a SQL variable to hold the new id
				if (!isUpdate)
					com.CommandText += "DECLARE @myid int; SET @myid = @@IDENTITY;";

				// On an update, the DELETE appended above clears all of the user's roles before
				// they are re-added. On an insert, @myid takes @@IDENTITY from the user row
				// inserted earlier in the same batch. An admin's choice inserts every role of that
				// type at or below the chosen privilegeLevel, so picking a level-3 input role also
				// grants levels 1 and 2. If no role of a type is posted on an update, the user is
				// left without one, because the DELETE has already run.
				if (so.IsAdmin)
				{
					// insert the Input Role the admin chose
					if (formData["roleId"] != null)
					{
						com.Parameters.Add("@selectedRoleId", formData["roleId"]);
						com.CommandText +=	@"INSERT INTO XrefUserRole (roleId, userId)
										SELECT id, ";
						if (isUpdate)
							com.CommandText += "@id";
						else
							com.CommandText += "@myid";

						com.CommandText +=	@" as userId 
										FROM Role 
										WHERE privilegeLevel <= (
											SELECT privilegeLevel
											FROM Role
											WHERE type = 'input'
											AND id = @selectedRoleId
										)
										AND type = 'input';";
					}

					// insert the Output Role the admin chose
					if (formData["outputRoleId"] != null)
					{
						com.Parameters.Add("@selectedOutputRoleId", formData["outputRoleId"]);
						com.CommandText +=	@"INSERT INTO XrefUserRole (roleId, userId)
										SELECT id, ";
						if (isUpdate)
							com.CommandText += "@id";
						else
							com.CommandText += "@myid";

						com.CommandText +=	@" as userId 
										FROM Role 
										WHERE privilegeLevel <= (
											SELECT privilegeLevel
											FROM Role
											WHERE type = 'output'
											AND id = @selectedOutputRoleId
										)
										AND type = 'output';";
					}
				}
				// For a non-admin, add the fixed input role (1004) and output role (1010)
				//   for the user they are adding
				else if (so.HighestPrivilege == InputPrivilege.DataManager)
				{
					com.CommandText += @"INSERT XrefUserRole (roleId, userId)
										VALUES (1004, ";

					if (isUpdate)
						com.CommandText += "@id";
					else
						com.CommandText += "@myid";

					com.CommandText += ");";

					com.CommandText += @"INSERT XrefUserRole (roleId, userId)
										VALUES (1010, ";

					if (isUpdate)
						com.CommandText += "@id";
					else
						com.CommandText += "@myid";

					com.CommandText += ");";
				}

				// execute the constructed SqlCommand
				com.Connection = conn;
				if (conn.State != ConnectionState.Open)
					conn.Open();

				// The user row, the role delete and the role inserts run as one batch in one
				// transaction, so a failure rolls them all back together.
				com.Transaction = conn.BeginTransaction();
				try
				{
					com.ExecuteNonQuery();
					com.Transaction.Commit();
					// Only after a commit does the page return to the list. On error, the detail
					// panel stays up with the message.
					SwitchPanels();
				}
				catch (SqlException sqlEx)
				{
					// catch the most common error, adding a User with a username that already exists
					if (sqlEx.Number == 2627)
					{
						message.Text = "ERROR: That username already exists. Please choose another.";
					}
					else
					{
						message.Text = "ERROR #" + sqlEx.Number + " - " + sqlEx.Message;
					}				

					message.Style["color"] = "red";
					message.Visible = true;
					com.Transaction.Rollback();
				}
				finally { conn.Close(); }	
			}
		}

		/// <summary>
		/// Only direct children of detailPanel are reset; controls nested deeper keep their values.
		/// </summary>
		private void BlankDetailPanel()
		{
			foreach (Control c in detailPanel.Controls)
			{
				if (c is TextBox)
					((TextBox)c).Text = "";

				if (c is ListBox)
					((ListBox)c).SelectedIndex = -1;
			}

			/**
			 * I can't explain this strange form behavior - when you go into "Detail" mode, then back to "Search" mode
			 * and then into "Detail" mode again, the TextBox controls fail to render the User's ID correctly for some reason.
			 * Even though binding them with the Detail data seems to work just fine.  Something screwy going on possibly with
			 * ViewState or a caching issue.
			 * Interestingly, it renders the User's ID just fine when you go back into "Detail" mode and then click "Update".
			 * To fix this, I chose to just blank out the TextBox controls when you switch to search mode.
			 */
		}

		/// <summary>
		/// Toggles on listPanel.Visible, so each call flips to the other panel. Callers depend on
		/// which panel is showing now.
		/// </summary>
		private void SwitchPanels()
		{
			message.Visible = false;

			// switch panels
			if (listPanel.Visible)
			{
				// hide list panel and show detail panel
				listPanel.Visible = false;
				BindDetailPanel();
				detailPanel.Visible = true;

				// if not admin, hide Roles listbox
				if (!so.IsAdmin)
				{
					roleId.Visible = false;
					outputRoleId.Visible = false;
					inputRoleCell.Visible = false;
					outputRoleCell.Visible = false;
				}
			}
			else
			{
				// hide details panel and show list panel
				BlankDetailPanel();
				detailPanel.Visible = false;
				BindListPanel();
				listPanel.Visible = true;
			}
		}

		private void cancelButton_Command(Object sender, CommandEventArgs e)
		{
			SwitchPanels(); 
		}

		private void dg_Command(System.Object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// edit command
			if (e.CommandName == "edit")
			{
				actionLabel.Text = "Edit User";
				// The first grid cell must hold the id text. It is set before SwitchPanels because
				// BindDetailPanel and BindListBoxes read it to skip password validators and
				// default roles.
				userId = e.Item.Cells[0].Text;
				SwitchPanels();

				SqlCommand comm = new SqlCommand("SelectUserDetails");
				comm.CommandType = CommandType.StoredProcedure;
				comm.Parameters.Add("@userId", userId);
				comm.Connection = conn;
				if (conn.State != ConnectionState.Open)
					conn.Open();
				SqlDataReader dr = comm.ExecuteReader();

				// Runs after SwitchPanels has filled the list boxes.
				WebControlUtils.BindControls(detailPanel.Controls, dr);

				dr.Close();
				conn.Close();				
			}
			// delete command
			else if (e.CommandName == "delete")
			{
				// A data manager deactivates only a data enterer of its organization, as the list's alert says.
				if (so.HighestPrivilege == InputPrivilege.DataManager)
				{
					// The count is 1 only for a user in the manager's organization who holds no
					// input role above DataEnterer's level. This is the same rule the list's alert
					// shows, checked again on the server.
					SqlCommand check = new SqlCommand(@"SELECT COUNT(*) FROM [User] u WHERE u.id = @userId AND u.organizationId = @organizationId
						AND NOT EXISTS (SELECT * FROM XrefUserRole x JOIN Role r ON r.id = x.roleId WHERE x.userId = u.id AND r.type = 'input' AND r.privilegeLevel > @privilegeLevel);", conn);
					check.Parameters.Add("@userId", e.Item.Cells[0].Text);
					check.Parameters.Add("@organizationId", so.OrganizationId);
					check.Parameters.Add("@privilegeLevel", (int)InputPrivilege.DataEnterer);
					conn.Open();
					int count = int.Parse(check.ExecuteScalar().ToString());
					conn.Close();
					if (count < 1)
					{
						listMessage.Text = "You do not have privileges to delete this user.";
						listMessage.Style["color"] = "red";
						listMessage.Visible = true;
						return;
					}
				}
				// set user.isActiveRecord = 0
				SqlCommand com = new SqlCommand("DeactivateUser");
				com.CommandType = CommandType.StoredProcedure;
				com.Parameters.Add("@userId", e.Item.Cells[0].Text);
				com.Connection = conn;
				if (conn.State != ConnectionState.Open)
					conn.Open();

				try
				{
					com.ExecuteNonQuery();
				}
				catch (SqlException sqlEx)
				{
					// catch the most common error, trying to delete a User with dependent data
					if (sqlEx.Number == 547)
					{
						listMessage.Text = "ERROR: This user has associated data, most likely inventory items, and can not be deleted.";
					}
					else
					{
						listMessage.Text = "ERROR #" + sqlEx.Number + " - " + sqlEx.Message;
					}				

					listMessage.Style["color"] = "red";
					listMessage.Visible = true;

				}
				finally { conn.Close(); }

				// The list is rebound even when deactivation failed, so the error shows above a
				// refreshed list.
				BindListPanel();
			}
		}

		private void dg_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.AlternatingItem || e.Item.ItemType == ListItemType.Item)
			{
				// Only data rows reach this point; header, footer and pager rows are skipped. A
				// user with no input role has a null privilegeLevel and gets the confirm prompt.
				// The delete button must be the first control in its cell.
				DataRowView drv = (DataRowView)e.Item.DataItem;  

				// add confirm code to delete button
				WebControl deleteButton = (WebControl)e.Item.Cells[deleteButtonCellIndex].Controls[0];

				// add a special message if the user is not allowed to edit this user's record
				if (so.HighestPrivilege == InputPrivilege.DataManager && drv["privilegeLevel"] != DBNull.Value && int.Parse(drv["privilegeLevel"].ToString()) > InputPrivilege.DataEnterer)
					deleteButton.Attributes.Add("onclick", "alert('You do not have privileges to delete this user.'); return false;");
				else
					deleteButton.Attributes.Add("onclick", "return (confirm('" + deleteConfirmMessage + "'));");
				
			}
		}

		/// <summary>
		/// Finds the ButtonColumn whose CommandName is exactly "delete". The type name must match
		/// exactly, so subclasses are not found. With no match, the index is Columns.Count, one
		/// past the last cell.
		/// </summary>
		private void dg_DataBinding(object sender, EventArgs e)
		{
			DataGrid myGrid = (DataGrid)sender;
			DataGridColumnCollection dgcc = myGrid.Columns;

			int index = dgcc.Count;
			for (int ix = 0; ix < dgcc.Count; ix++)
			{
				if (dgcc[ix].GetType().ToString().CompareTo("System.Web.UI.WebControls.ButtonColumn") == 0)
				{
					string tempCommandName = ((ButtonColumn)dgcc[ix]).CommandName;
					if (tempCommandName.CompareTo("delete") == 0)
					{
						index = ix;
						break;
					}
				}
			}

			deleteButtonCellIndex = index;
		}  

		/// <summary>
		/// Rebinding is needed because the grid keeps no data across postbacks.
		/// </summary>
		protected void dg_PageIndexChanged(object sender, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			// Set CurrentPageIndex to the page the user clicked.
			DataGrid1.CurrentPageIndex = e.NewPageIndex;
			// Re-bind the data source with the selected page's content.
			BindListPanel();
		}  

		#region Web Form Designer generated code

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			requiredSessionVariables = new string[] { SessionKeys.OrganizationId, SessionKeys.OrganizationName };
			base.OnInit(e);
			// Shares the page's conn. Each method closes it after use, so later calls reopen it
			// when it is not open.
			com = new SqlCommand();
			com.Connection = conn;
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.addNewButton.Command += new System.Web.UI.WebControls.CommandEventHandler(this.AddNew_Command);
			this.DataGrid1.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dg_Command);
			this.DataGrid1.DataBinding += new System.EventHandler(this.dg_DataBinding);
			this.DataGrid1.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dg_ItemDataBound);
			this.Button1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.submitButton_Click);
			this.cancelButton.Command += new System.Web.UI.WebControls.CommandEventHandler(this.cancelButton_Command);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
