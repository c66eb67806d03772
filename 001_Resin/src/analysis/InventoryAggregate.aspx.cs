/*
 * Builds an aggregate inventory report once the filter control is submitted and valid: the
 * configuration panel is swapped for the display panel and a three-level repeater hierarchy is
 * bound. Resource types come from a text query limited to the chosen ids. For each type, a stored
 * procedure returns header statistics, resource rows and inventory rows, which the nested
 * repeaters consume. The com, sda and ds fields are shared across these steps, so the inner
 * repeater handler depends on ds having just been filled for the current resource type.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml.Xsl;
using System.Xml.XPath;
using Jalsano.Data;
using Jalsano.Data.SqlClient;
using Resin;

namespace Resin.analysis
{
	public class InventoryAggregate : ResinPage
	{
		private SqlCommand com;
		private SqlDataAdapter sda;
		private DataTable resourceTypeTable;
		private DataSet ds;

		protected Repeater resourceTypeRepeater, resourceRepeater, inventoryRepeater;
		protected HtmlForm LocationReport;
		protected Label countyNames;
		protected Label radiusLabel;
		protected Label radius2Label;
		protected Panel configurePanel, displayPanel;
		protected InventoryAggregateParameterControl iapc;
		
		protected virtual void Page_Load(System.Object sender, System.EventArgs e) {

			// Nothing is bound on load, and binding happens only from the submit handler.
			if (!IsPostBack)
				return;

		}

		private void BindData() {
			resourceTypeRepeater.DataSource = GetResourceTypeDataTable();
			resourceTypeRepeater.DataBind();


			// show selection criteria
			if (iapc.countyDoubleList.ChosenListValueString != null && iapc.countyDoubleList.ChosenListValueString != string.Empty) 
			{
				countyNames.Text = iapc.countyDoubleList.ChosenListTextString;
			} 
			else 
			{
				countyNames.Text = "All (none selected)";
			}
			
			if (iapc.RadiusIsDefined()) {
				radiusLabel.Text = "within " + Server.HtmlEncode(iapc.distance.Text) + " miles of " + Server.HtmlEncode(iapc.cityId.SelectedItem.Text);
			}
			else {
				radiusLabel.Text = "not defined";
			}

			if (iapc.Radius2IsDefined()) {
				radius2Label.Text = "within " + Server.HtmlEncode(iapc.distance2.Text) + " miles of " + Server.HtmlEncode(iapc.lat.Text) + "&deg; latitude, " + Server.HtmlEncode(iapc.longitude.Text) + "&deg; longitude";
			}
			else {
				radius2Label.Text = "not defined";
			}
		}

		/// <summary>
		/// Gets the Resource Types chosen in the filter, or all of them if none are chosen.
		/// </summary>
		/// <returns>DataTable containing resource type records in display order.</returns>
		private DataTable GetResourceTypeDataTable() {
			
			com.CommandText = "SELECT * FROM ResourceType";

			if (iapc.resourceTypeDoubleList.ChosenListValueString != null && iapc.resourceTypeDoubleList.ChosenListValueString != string.Empty) 
			{
				// The chosen values are rebuilt into a numeric list before they are placed in the
				// SQL text.
				com.CommandText += " WHERE id IN (" + ToIdList(iapc.resourceTypeDoubleList.ChosenListValueString) + ")";
			}
			com.CommandText += " ORDER BY displayOrder, name";

			
			// Setting the type to Text matters because GetInventoryDataSet leaves the shared
			// command configured as a stored procedure call.
			com.CommandType = CommandType.Text;
			resourceTypeTable = new DataTable();
			sda.Fill(resourceTypeTable);
			return resourceTypeTable;

		}

		/// <summary>
		/// Rebuilds a comma separated list of ids from its numeric entries only.
		/// </summary>
		private static string ToIdList(string ids) {
			ArrayList idList = new ArrayList();
			// Example: "'3', 5,x" splits into '3', 5 and x. Quotes and spaces are trimmed, x fails
			// to parse, and the result is "3,5".
			foreach (string id in ids.Split(','))
			{
				int value;
				if (Int32.TryParse(id.Trim(' ', '\''), out value))
					idList.Add(value.ToString());
			}
			// With no numeric ids the list becomes NULL, so the IN clause matches no rows.
			if (idList.Count == 0)
				return "NULL";
			return String.Join(",", (string[])idList.ToArray(typeof(string)));
		}

		/**
		 * Returns the aggregate inventory for the specified resource type, filtered by the chosen counties and radii.
		 */
		private DataSet GetInventoryDataSet(int resourceTypeId) {
			// Parameters are cleared because the shared command is reused for every resource type
			// in the outer repeater.
			com.Parameters.Clear();
			com.CommandText = "SelectAggregateInventoryByResourceTypeAndCounty";
			com.CommandType = CommandType.StoredProcedure;
			com.Parameters.Add("@resourceTypeId", resourceTypeId);
						
			if (iapc.countyDoubleList.ChosenListValueString != null && iapc.countyDoubleList.ChosenListValueString != string.Empty) 
			{
				com.Parameters.Add("@countyIds", iapc.countyDoubleList.ChosenListValueString);
			} 
			
			if (iapc.RadiusIsDefined()) 
			{
				com.Parameters.Add("@distance", iapc.distance.Text);
				com.Parameters.Add("@cityId", iapc.cityId.SelectedValue);
			}
					
			if (iapc.Radius2IsDefined()) 
			{
				com.Parameters.Add("@distance2", iapc.distance2.Text);
				com.Parameters.Add("@latitude", iapc.lat.Text);
				com.Parameters.Add("@longitude", iapc.longitude.Text);
			}

			sda = new SqlDataAdapter();
			sda.SelectCommand = com;
			
			ds = new DataSet();
			// The pre-added table named table is what resourceTypeRepeater_ItemDataBound binds by
			// name. The handlers read the later result sets by index: 1 for header stats and 2 for
			// inventory rows.
			ds.Tables.Add(new DataTable("table"));
			
			sda.Fill(ds);
			return ds;
			
		}

		private void resourceTypeRepeater_ItemDataBound(Object sender, RepeaterItemEventArgs e)
		{
			DataRowView dr = (DataRowView)e.Item.DataItem;
			
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				// Drill into next resource level.
				resourceRepeater = (Repeater)e.Item.FindControl("resourceRepeater");

				// Populate with Aggregate Inventory, Count and Last Date Modified on resource level.
				// Sets resourceRepeater - the heirarchical data
				ds = GetInventoryDataSet(Int32.Parse(dr["id"].ToString()));
				resourceRepeater.DataSource = ds.Tables["table"];
				// The handler is attached to each outer item's inner repeater before binding, so
				// each resource row gets its own inventory rows.
				resourceRepeater.ItemDataBound += new RepeaterItemEventHandler(resourceRepeater_DataItemBound);
				resourceRepeater.DataBind();

				// Bind the header with the aggregate stats - the top of the header
				Repeater myHeaderRepeater = (Repeater)e.Item.FindControl("headerRepeater");
				myHeaderRepeater.DataSource = ds.Tables[1];
				myHeaderRepeater.DataBind();
				
			}
			
		}
		
		private void resourceRepeater_DataItemBound(Object sender, RepeaterItemEventArgs e)
		{
			DataRowView dr = (DataRowView)e.Item.DataItem;

			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem) 
			{
				
				Repeater myInventoryRepeater = (Repeater)e.Item.FindControl("inventoryRepeater");
				
				// Shows only the original rows of the third result set whose id matches this
				// resource, sorted by DDDisplayOrder. ds must still be the set filled for the
				// current resource type.
				DataView dv = new DataView(ds.Tables[2], "id = " + dr["id"], "DDDisplayOrder", DataViewRowState.OriginalRows);
				if(dv.Count == 0)
					dv.AddNew();
				myInventoryRepeater.DataSource = dv;
				myInventoryRepeater.DataBind();

			}

		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
			
			// The adapter wraps com, so later changes to com's text and type change what sda
			// fills.
			com = new SqlCommand("SelectResourceTypesByLocationWithStats", conn);
			sda = new SqlDataAdapter(com);
			resourceTypeRepeater.ItemDataBound += new RepeaterItemEventHandler(resourceTypeRepeater_ItemDataBound);

			iapc.submitButton.Click += new EventHandler(submitButton_Click);
		}

		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void submitButton_Click(object sender, System.EventArgs e) 
		{
			// Invalid filter input leaves the configuration panel showing and binds nothing.
			if (!Page.IsValid) return;
			configurePanel.Visible = false;
			displayPanel.Visible = true;
			BindData();
		}

	}
}
