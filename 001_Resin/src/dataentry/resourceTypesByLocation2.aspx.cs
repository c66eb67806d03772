using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Resin.dataentry{
	/// <summary>
	/// Summary description for ResourceTypesByLocation2.
	/// </summary>
	public class ResourceTypesByLocation2 :  Resin.ResinPage {
		protected System.Web.UI.WebControls.DataGrid dg;
		SqlCommand com;
		SqlDataAdapter sda;
		DataTable dt;
		DataSet ds;
		protected System.Web.UI.WebControls.Repeater resourceRepeater;
		protected System.Web.UI.WebControls.Button submitButton;
		protected System.Web.UI.WebControls.Button cancelButton;

		
		protected System.Web.UI.HtmlControls.HtmlTableCell valSumCell;
		protected System.Web.UI.HtmlControls.HtmlTableCell submitCell;
		protected System.String editBackgroundColor;
		protected HtmlForm ResourceTypesByLocation;
		protected int cols;


		protected virtual void Page_Load(object sender, System.EventArgs e) {

			if(!IsPostBack) {
				BindData();
			}
		}

		private void BindData() {
			//first we have a parent dg that will show all the rows
			//of the first dg.  We'll bind these rows, and then check to
			//see if one needs to be expanded.  If so, we'll expand it,
			//and add the location data for that particular row in the second dg
			//we'll fill up the properties of this row, which 
			//are the value for the current location (if there is one)
			
			//response data
			sda = new SqlDataAdapter("SelectResourceTypesByLocationWithStats", conn);
			sda.SelectCommand.CommandType = CommandType.StoredProcedure;
			sda.SelectCommand.Parameters.Add("@locationId", so.SelectedLocationId);
			//care about response count (if anyone entered anything yet -- that's the attribute of data
			//descriptors.
				
			dt = new DataTable();
			sda.Fill(dt);

			//prepare row for inline edit
			if(dg.EditItemIndex != -1) {
				// A blank row is inserted just below the selected type so the grid has a separate
				// item to render as the inline editor; the selected type keeps its index and the
				// editor takes the next one.
				dt.Rows.InsertAt(dt.NewRow(), dg.EditItemIndex + 1);
				// EditItemIndex now points at the blank row; dg_ItemCommand and dg_ItemDataBound
				// both rely on the selected type sitting at EditItemIndex - 1.
				dg.EditItemIndex += 1;
				
			}
			//that being done, we'll bind the data
			dg.DataSource = dt;
			dg.DataKeyField = "id";
			dg.DataBind();

			//dataGrid bind done, take care of inline edit
			if(dg.EditItemIndex != - 1) {

				//Have to do this here, because apprently the databinding 
				//event is called right after the ItemCommand event 
				//(and would override any changes made in there)
				dg.Items[dg.EditItemIndex].Cells[1].HorizontalAlign = HorizontalAlign.Justify;
			
				//now do the inventory for this restype and location
				resourceRepeater = (Repeater)dg.Items[dg.EditItemIndex].Cells[1].FindControl("resourceRepeater");

				// com is shared with submitButton_Click, so earlier parameters must be cleared
				// before this query reuses it.
				com.Parameters.Clear();
				com.CommandText = "SelectInventoryByResourceTypeAndLocation";
				com.CommandType = CommandType.StoredProcedure;
				com.Parameters.Add("@locationId", so.SelectedLocationId);
				com.Parameters.Add("@resourceTypeId", so.SelectedResourceTypeId);
				// Passing 1 asks the procedure for emergency descriptors as well as non-emergency
				// ones.
				com.Parameters.Add("@emergencyData", 1); //always show emergency data, might not have header or other
				
				sda = new SqlDataAdapter();
				sda.SelectCommand = com;

				//now create the dataset from all of my table from here (cause we have another SP sending
				//back three sets of data)
				ds = new DataSet();
				//Inventory data
				ds.Tables.Add(new DataTable("table"));
				// The procedure returns several result sets; the first fills "table" (resource
				// rows), the second feeds the header repeater and the third holds inventory values
				// filtered per resource in rp_DataItemBound.
				sda.Fill(ds);
				//this is gonna help us do the colspan values
				cols = ds.Tables[1].Rows.Count * + 2 + 1; 
				//gonna have one header, then two data rows per repeat
				resourceRepeater.DataSource = ds.Tables["table"];
				// rp_DataBinding has an empty body, so attaching it here has no effect on binding.
				resourceRepeater.DataBinding += new System.EventHandler(this.rp_DataBinding);
				resourceRepeater.DataBind();

			}
			
		}

		private void dg_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)	{
		
			//are we expanding this item?
			if(e.CommandName == "expand") {
				//collapse the last thing the might have been expanded
				if(dg.EditItemIndex != -1 && e.Item.ItemIndex > dg.EditItemIndex) {
					// When the clicked row is below the currently open editor, its index counts
					// the extra blank row, so one is subtracted; BindData adds it back when
					// reinserting the editor row.
					dg.EditItemIndex = e.Item.ItemIndex - 1;
				}
				else {
					dg.EditItemIndex = e.Item.ItemIndex;
				}
				//need to set a session variable for this so we deal
				//with it later.  
				so = (ResinSession) Session["obj"];
				// DataKeys is read with the clicked item's own index, which includes any blank
				// editor row present during this postback.
				so.SelectedResourceTypeId = Int32.Parse(dg.DataKeys[e.Item.ItemIndex].ToString());
				so.SelectedResourceTypeName = e.Item.Cells[0].Text;
			}
			// Runs for every grid command, not only "expand", so the grid is rebound after each
			// command.
			BindData();
		}

		private void dg_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e) {
			
			
			DataRowView myRow = (DataRowView) e.Item.DataItem;

			//give percentage
			if(e.Item.ItemType==ListItemType.Item || e.Item.ItemType==ListItemType.AlternatingItem) {
				double percentage;
				
				double rNum = double.Parse(myRow["numberNonEmergencyInventoryResponses"].ToString());
				double eNum = double.Parse(myRow["numberEmergencyInventoryResponses"].ToString());
				double eData = double.Parse(myRow["numberEmergencyDescriptorColumns"].ToString());
				double rData = double.Parse(myRow["numberNonEmergencyDescriptorColumns"].ToString());
				double resTypeCount = double.Parse(myRow["numberResourcesInType"].ToString());

				// Guards against dividing by zero when a type has no non-emergency descriptors or
				// no resources; shows "N/A" instead.
				if(rData == 0 || resTypeCount == 0) {

					e.Item.Cells[1].Text = "N/A";
				}	
				else {
					// Share of possible entries filled: e.g. 6 responses over 4 descriptors times
					// 3 resources gives 6/12 = 50%.
					percentage = (rNum/(rData*resTypeCount)) * 100;
					
					// Rounded to one decimal place, so 33.333 shows as 33.3%.
					percentage = System.Math.Round(percentage, 1);


					e.Item.Cells[1].Text = percentage.ToString() + "%";
				}
				// Same guard for the emergency column, using the emergency descriptor count.
				if (eData == 0 || resTypeCount == 0) {
					e.Item.Cells[2].Text = "N/A";
				}
				else {
					percentage = (eNum/(eData*resTypeCount)) * 100;
					percentage = System.Math.Round(percentage, 1);


					e.Item.Cells[2].Text = percentage.ToString() + "%";
				}
				// The selected type is the row just above the editor row, because BindData
				// inserted the editor at EditItemIndex.
				if(e.Item.ItemIndex == dg.EditItemIndex - 1) {
					//lets bold this row and make the background color different to indicate that it is
					//the selected row
					string linkText = ((LinkButton) e.Item.Cells[0].Controls[0]).Text;
					// The expand link is replaced by plain text so the open row cannot be expanded
					// again.
					e.Item.Cells[0].Controls.RemoveAt(0);
					e.Item.Cells[0].Text = linkText;

					e.Item.Cells[0].Style.Add("font-weight", "bold");
					e.Item.Cells[1].Style.Add("font-weight", "bold");
					e.Item.Cells[2].Style.Add("font-weight", "bold");

					foreach(TableCell c in e.Item.Cells) {
						c.Style.Add("background-color", this.editBackgroundColor);
					}					
				}


			}
			if(e.Item.ItemType == ListItemType.EditItem) {
				//stretch cell accross the entire row for the edit effect
				e.Item.Cells[1].ColumnSpan = e.Item.Cells.Count;
				for(int i = 0; i < e.Item.Cells.Count; i++) {
					if(i != 1) { //the one that we're displaying
						e.Item.Cells[i].Visible = false;
					}
				}
			}
		}
		private void rp_DataBinding(object sender, System.EventArgs e) {
		}
		protected void rp_DataItemBound(object sender, RepeaterItemEventArgs e) {
			Repeater rp = (Repeater)sender;
			DataRowView myRow = (DataRowView) e.Item.DataItem;


			if(e.Item.ItemType==ListItemType.Header) {
				Repeater headerRepeater = (Repeater)e.Item.FindControl("headerRepeater");
				headerRepeater.DataSource = ds.Tables[1];
				headerRepeater.DataBind();

			}
			if(e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) {
				Repeater inventoryRepeater = (Repeater)e.Item.FindControl("inventoryRepeater");
				// Only original rows of the third result set are shown; the filter is built by
				// concatenating the resource id into the expression.
				DataView view = new DataView(ds.Tables[2], "resourceId = " + myRow["id"].ToString(), "", DataViewRowState.OriginalRows);
				if(view.Count == 0) {
					//we have to make sure that there is at least one value here,
					//so we'll create a row
					view.AddNew();
				}
				inventoryRepeater.DataSource = view;
				inventoryRepeater.ItemDataBound +=new RepeaterItemEventHandler(inventoryRepeater_ItemDataBound);
				inventoryRepeater.DataBind();
			}
		}
		protected void rp_ItemCommand(object sender, RepeaterCommandEventArgs e) {
			if(e.CommandName == "cancel") {
				//user canceled out, close the edit item
				dg.EditItemIndex = -1;
			}
			if(e.CommandName == "submit") {
				//do the submit here!
				submitButton_Click(sender, e);
				// A validator went off: the editor stays open, not rebound, so its message shows.
				if(!this.Page.IsValid) return;
				//that was fun, lets go back to normal
				dg.EditItemIndex = -1;
			}
			//rebind data please.
			BindData();
		}

		private void inventoryRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e) {
			//handle the yes/no checkboxes here.  We'll replace them with these nifty little list boxes
			if(e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) {
				DataRowView myRow = (DataRowView) e.Item.DataItem;
				// Descriptor 1007 is rendered as a Yes/No list instead of a text box.
				if(myRow["dataDescriptorId"].ToString() == "1007") {
					//yes, this is the one we must change.
					HtmlTableCell valueCell = (HtmlTableCell)e.Item.FindControl("valueCell");
					valueCell.Align = "center";
					valueCell.ColSpan = 2;
					// The validator cell is removed and the value cell widened to two columns to
					// keep the row layout aligned.
					e.Item.Controls.Remove(e.Item.FindControl("validatorCell"));

					valueCell.Controls.Remove(valueCell.FindControl("value"));
					ListBox list = new ListBox();
					// The list keeps the ID "value" so the posted field name matches what
					// submitButton_Click reads.
					list.ID = "value";
					list.Items.Add(new ListItem("", ""));
					list.Items.Add(new ListItem("Yes", "1"));
					list.Items.Add(new ListItem("No", "0"));
					list.SelectionMode = ListSelectionMode.Single;
					list.Rows = 1;
					valueCell.Controls.Add(list);
					// Selection assumes the stored value is empty, "1" or "0"; any other value
					// makes FindByValue return null.
					list.Items.FindByValue(myRow["value"].ToString()).Selected = true;
					// This hidden field makes submitButton_Click skip Validate() on the next post.
					this.Page.RegisterHiddenField("noVal", "true");
				}
			}
		}

		protected void headerRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e) {
			DataRowView myRow = (DataRowView) e.Item.DataItem;
			if((bool) myRow["forEmergencyUseOnly"]) {
				((HtmlTableCell)e.Item.FindControl("ddHeaderCell")).Attributes.Add("class", "EmergencyDataGridHeader");
			}
		}
		private void submitButton_Click(object sender, EventArgs e) {
			//validate
			if(Request.Form["noVal"] == null) {
				Validate();
			}
			// IsValid is read even when Validate() was skipped because of the noVal field.
			if(!this.Page.IsValid) {
				//An exception or a validator went off, return here
				return;
			}
			//and the survivors will get their data entered into the database...
			string id;
			string resourceId;
			string value;
			string newValue;
			string dataDescriptorId;

			string now;

			// All statements are collected into one batch wrapped in a transaction, so they are
			// applied together.
			System.Text.StringBuilder query = new System.Text.StringBuilder("BEGIN TRANSACTION;\n");
			// Parameter names @p0, @p1, ... come from the current count, so the collection must be
			// empty before building.
			com.Parameters.Clear();
			System.Collections.Specialized.NameValueCollection form = Request.Form;
			bool qualifyForChange = false; //have we seen anything worth updating?
			// Each editable input set posts a field ending in "originalValue"; its prefix locates
			// the matching value, id, resourceId and dataDescriptorId fields.
			foreach(string s in form.AllKeys) {
				//we need to find all the keys that have 'originalValue'
				//on the end (that's the name cause all the id's of things
				//have the same name
				if(!s.EndsWith("originalValue")) {
					continue; //we dont' care about this key, so just continue
				}
				//Whatever form property has this suffix, should have the id of the 
				//database row that it represents (if not, then it is empty, because that
				//was the value also inserted in the <input>'s 'value' field.  All we
				//have to do is strip away the suffix from this sWhatever, and then give
				//property names to what ever is left
				//(hopefully this should be a database row ID for the id property and whatever
				//it is it should have and 'id' attribute as well.

				string formPrefix = s.Substring(0, s.LastIndexOf("originalValue"));
				newValue = form[formPrefix + "value"].Trim();
				value = form[s];
				dataDescriptorId = form[formPrefix + "dataDescriptorId"];
				resourceId = form[formPrefix + "resourceId"];
				id = form[formPrefix + "id"];

				// One UTC timestamp text per input set, in ISO 8601 form that SQL converts the same
				// whatever its date format; it is passed as a parameter and converted to datetime in SQL.
				now = DateTime.UtcNow.ToString("s");

				// With an "all" field posted, an existing row is updated whenever old or new value
				// is non-empty, even if unchanged.
				if(form["all"] != null) { //well, we found an all location, so the user must want it
						if(id.CompareTo("") != 0) { //in the database an it changed?

							// Skips only the case where both original and new values are empty.
							if((!(value.CompareTo("") == 0 && newValue.CompareTo("") == 0))) {

								query.Append(GetUpdateStatement(id, resourceId, newValue, dataDescriptorId, now));
								qualifyForChange = true;
							}
						}
						else {
							//is the value empty? if so, we just don't have a value for this, because
							//it is not in the database, and there is no reason for us to insert this
							if(newValue.CompareTo("") != 0) {
								query.Append(GetInsertStatement(resourceId, newValue, dataDescriptorId, now));
								qualifyForChange = true;
							}

							//user doesn't want this to be entered (no value) and there was nothing there
							//in the first place, move along now, people movin on
						}
					
				}
				else { //location 
						// Without "all", an existing row is updated only when the posted value
						// differs from the original.
						if(id.CompareTo("") != 0) { //in the database already

							//if these two aren't equal, that means that the user sent something
							//relevent to this question (otherwise they would be empty in both cases)
							if(value.CompareTo(newValue) != 0) { //they are different, so we gotta change em
									//in the first case the user made an update to a row that already had some 
									//data in it, in that case, we want to update that row	
								query.Append(GetUpdateStatement(id, resourceId, newValue, dataDescriptorId, now));
								qualifyForChange = true;

							}

							//user doesn't want it the update, because there's no difference between
							//old value and the entered value (those are equal, and we don't have to
							//do any work)
								
						}
						else {
							//is the value empty? if so, we just don't have a value for this, because
							//it is not in the database, and there is no reason for us to insert this
							if(newValue.CompareTo("") != 0) {
								query.Append(GetInsertStatement(resourceId, newValue, dataDescriptorId, now));
								qualifyForChange = true;
							}
							//not in the database, so we have to go ahead and make an insert, oh yeah
					}
							
				}
			}
			query.Append("COMMIT TRANSACTION;\n");
			// The batch runs only if at least one insert or update was appended; otherwise the
			// connection is never opened.
			if(qualifyForChange) {
				//if there was something qualified in this they the query should have some stuff
				//in the string builder
				com.CommandText = query.ToString();
				if(com.Connection.State != ConnectionState.Open) {
					com.Connection.Open();
				}
				try {
					com.ExecuteNonQuery();
				}			
				finally {
					// The connection is closed even if the batch throws.
					com.Connection.Close();
				}
			}
		}
		/// <summary>
		/// Builds one INSERT whose values are bound parameters, except location and user ids, which
		/// come from the session.
		/// </summary>
		private string GetInsertStatement(string resourceId, string newValue, string dataDescriptorId, string now) {
			return "INSERT INTO Inventory (" +
				"resourceId, " +
				"dataDescriptorId, " +
				"locationId, " +
				"dateEntered, " +
				"userId, " +
				"value " +
				") VALUES (" +
				AddParameter(resourceId) + ", " +
				AddParameter(dataDescriptorId) + ", "  +
				this.so.SelectedLocationId + ", "+ 
				"CONVERT(datetime, " + AddParameter(now) + "), " +
				this.so.UserId + ", " + 
				AddParameter(newValue) + 
				");\n";
		}
		
		private string GetUpdateStatement(string id, string resourceId, string newValue, string dataDescriptorId, string now) {
			// An empty new value clears the stored value to SQL null instead of storing an empty
			// string.
			if(newValue.CompareTo("") == 0) {
				newValue = "null";
			}
			else {
				newValue = AddParameter(newValue);
			}
			return "UPDATE Inventory SET " +
				"value = " + newValue + ", " +
				"dateEntered = CONVERT(datetime, " + AddParameter(now) + "), " +
				"userId = " + this.so.UserId + " " +
				"WHERE id = " + AddParameter(id) + " " +
				"AND locationId = " + this.so.SelectedLocationId + "\n" + 
				";";			
		}

		/// <summary>
		/// Adds the value to the shared command and returns its placeholder name, numbered by how
		/// many parameters are already present.
		/// </summary>
		private string AddParameter(object parameterValue) {
			string name = "@p" + com.Parameters.Count;
			com.Parameters.Add(name, parameterValue);
			return name;
		}


		
		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e) {
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// This page needs the selected location id and name in the session.
			this.requiredSessionVariables = new string[] {SessionKeys.SelectedLocationId, SessionKeys.SelectedLocationName};
			base.OnInit(e);
			// The shared command is created after base.OnInit, using conn, and is reused by both
			// reading and saving.
			com = new SqlCommand();
			com.Connection = conn;
			dg.ItemDataBound += new System.Web.UI.WebControls.DataGridItemEventHandler(this.dg_ItemDataBound);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {    
			this.dg.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.dg_ItemCommand);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
