/*
 * Shows an aggregate inventory report by resource type and county once the parameter control's
 * submit button is pressed and the page validates. OnInit creates one SqlCommand and adapter on
 * the page connection; every query reuses them, overwriting CommandText, CommandType and
 * parameters in turn. BindData fills the county table and then binds the resource type repeater.
 * As each resource type row binds, its handler runs the inventory stored procedure into the shared
 * ds. It then binds a nested resource repeater, whose own handler filters the second result table
 * of that ds per resource.
 */
namespace Resin.analysis
{
	using System;
	using System.Data;
	using System.Collections;
	using System.Data.SqlClient;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Resin;

	public class InventoryAggregateByCounty : ResinAnalysisPage
	{
		protected Repeater resourceTypeRepeater;
		protected Repeater resourceRepeater;
		protected Repeater inventoryRepeater;

		private SqlCommand com;
		private SqlDataAdapter sda;

		private DataTable resourceTypeTable;

		private DataTable countyTable;
		private DataSet ds;

		protected System.Web.UI.WebControls.Label message;
		protected System.Web.UI.WebControls.Label dataDescriptorName;
		protected System.Web.UI.WebControls.Label radiusLabel;
		protected Label radius2Label;

		protected Panel displayPanel;
		protected Panel configurePanel;
		protected InventoryAggregateParameterControl iapc;

		protected virtual void Page_Load(object sender, System.EventArgs e)
		{
		}

		private void BindData()
		{
			// County stuff
			this.com.CommandText = "SELECT name as countyName FROM County";

			// ToIdList keeps only entries that parse as integers, so the IN list holds only digits
			// and commas; an empty or wholly invalid choice leaves the query unfiltered and lists
			// every county.
			string countyIds = ToIdList(this.iapc.countyDoubleList.ChosenListValueString);
			if(countyIds != String.Empty)
			{
				this.com.CommandText += " WHERE id in (" + countyIds + ")";
			}

			this.com.CommandText += "  ORDER BY name";
			this.com.CommandType = CommandType.Text;
			
			// Kept on the page because each resource type's header repeater binds to it later,
			// giving one header entry per county in name order.
			this.countyTable = new DataTable();
			this.sda.Fill(this.countyTable);

			// Resource stuff
			resourceTypeRepeater.DataSource = GetResourceTypeDataTable();
			// Binding raises resourceTypeRepeater_ItemDataBound for each row, so this call runs
			// the inventory procedure once per resource type.
			resourceTypeRepeater.DataBind();

			// Radius
			if(this.iapc.RadiusIsDefined())
				radiusLabel.Text = "within " + Server.HtmlEncode(this.iapc.distance.Text) + " miles of " + Server.HtmlEncode(this.iapc.cityId.SelectedItem.Text);
			else
				radiusLabel.Text = "not defined";			

			// In miles from a point
			if(this.iapc.Radius2IsDefined())
				radius2Label.Text = "within " + Server.HtmlEncode(this.iapc.distance2.Text) + " miles of " + Server.HtmlEncode(this.iapc.lat.Text) + "&deg; latitude, " + Server.HtmlEncode(this.iapc.longitude.Text) + "&deg; longitude";
			else
				radius2Label.Text = "not defined";		
		}

		/// <summary>
		/// Example: " 3, x,12," splits into " 3", " x", "12", "" and returns "3,12"; null returns
		/// an empty string, which callers read as no filter.
		/// </summary>
		private static string ToIdList(string values)
		{
			if(values == null)
				return String.Empty;

			ArrayList ids = new ArrayList();
			foreach(string value in values.Split(','))
			{
				int id;
				if(int.TryParse(value.Trim(), out id))
					ids.Add(id.ToString());
			}

			return String.Join(",", (string[])ids.ToArray(typeof(string)));
		}

		private void resourceTypeRepeater_ItemDataBound(Object sender,RepeaterItemEventArgs e) 
		{
			DataRowView drv = (DataRowView)e.Item.DataItem;

			// Header and footer items carry no data row, so drv is only read inside this check.
			if((e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)) 
			{
				Label descriptorLabel = (Label)e.Item.FindControl("dataDescriptorName");
				descriptorLabel.Text = " - " + drv["dataDescriptorName"] + " by county";

				resourceRepeater = (Repeater)e.Item.FindControl("resourceRepeater");
				// ds is replaced for each resource type. The nested handler reads this.ds while
				// the DataBind below runs, so the fill must come first.
				this.ds = GetInventoryDataSet( int.Parse(drv["id"].ToString()) );
				resourceRepeater.DataSource = this.ds.Tables["table"];
				resourceRepeater.ItemDataBound += new RepeaterItemEventHandler(resourceRepeater_DataItemBound);
				resourceRepeater.DataBind();

				Repeater headerRepeater = (Repeater)e.Item.FindControl("headerRepeater");
				headerRepeater.DataSource = this.countyTable;
				headerRepeater.DataBind();
			}
		}

		private void resourceRepeater_DataItemBound(object sender, RepeaterItemEventArgs e)
		{
			DataRowView drv = (DataRowView)e.Item.DataItem;

			if((e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)) 
			{
				Repeater inventoryRepeater = (Repeater)e.Item.FindControl("inventoryRepeater");		

				// Table index 1 is the procedure's second result set. Rows are limited to this
				// resource and sorted by county name, the same order as the header repeater's
				// counties.
				DataView dv = new DataView(this.ds.Tables[1], "resourceId = " + drv["id"], "countyName", DataViewRowState.OriginalRows);

				// With no inventory rows for this resource, a blank row is added to the view so
				// the binding still has an item.
				if(dv.Count == 0) {
					dv.AddNew();
				}

				inventoryRepeater.DataSource = dv;
				inventoryRepeater.DataBind();
			}
		}

		private DataTable GetResourceTypeDataTable()
		{
			// The subquery takes the label of the lowest displayOrder descriptor linked to the
			// type, preferring aggregateLabel over outputLabel.
			this.com.CommandText = "SELECT rt.*, (SELECT TOP 1 ISNULL(aggregateLabel, outputLabel) FROM DataDescriptor WHERE ID IN (SELECT dataDescriptorId FROM XrefResourceTypeDataDescriptor WHERE resourceTypeId = rt.id) ORDER BY displayOrder) as dataDescriptorName FROM ResourceType rt";

			string resourceTypeIds = ToIdList(this.iapc.resourceTypeDoubleList.ChosenListValueString);
			if(resourceTypeIds != String.Empty)
			{
				this.com.CommandText += " WHERE id IN (" + resourceTypeIds + ")";
			}

			this.com.CommandText += " ORDER BY displayOrder, name";
			this.com.CommandType = CommandType.Text;

			this.resourceTypeTable = new DataTable();
			this.sda.Fill(this.resourceTypeTable);

			return this.resourceTypeTable;
		}

		private DataSet GetInventoryDataSet(int resourceTypeId)
		{
			// Removes parameters left by the previous resource type's call; the text queries run
			// before this take none.
			this.com.Parameters.Clear();

			this.com.CommandText = "SelectAggregateInventoryByCounty";
			this.com.CommandType = CommandType.StoredProcedure;

			this.com.Parameters.Add("@resourceTypeId", resourceTypeId);

			// Counties, radius and point parameters are added only when set, so unset filters are
			// absent from the call.
			if(this.iapc.countyDoubleList.ChosenListValueString != null && this.iapc.countyDoubleList.ChosenListValueString != String.Empty)
			{
				this.com.Parameters.Add("@countyIds", this.iapc.countyDoubleList.ChosenListValueString);
			}

			// Radius
			if(this.iapc.RadiusIsDefined())
			{
				this.com.Parameters.Add("@distance", this.iapc.distance.Text);
				this.com.Parameters.Add("@cityId", this.iapc.cityId.SelectedValue);
			}

			// In miles from a point
			if(this.iapc.Radius2IsDefined())
			{
				this.com.Parameters.Add("@distance2", this.iapc.distance2.Text);
				this.com.Parameters.Add("@latitude", this.iapc.lat.Text);
				this.com.Parameters.Add("@longitude", this.iapc.longitude.Text);
			}

			// Replaces the shared adapter with one bound to the same command.
			sda = new SqlDataAdapter();
			sda.SelectCommand = this.com;
			ds = new DataSet();
			// The pre-added "table" takes the first result set, which the resource repeater binds;
			// the next result set is read by index 1.
			ds.Tables.Add(new DataTable("table"));
			sda.Fill(ds);
			return ds;
		}

		#region Web controls generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);

			// The procedure name given here is overwritten before any query runs, since every path
			// sets CommandText first.
			this.com = new SqlCommand("SelectResourceTypesByLocationWithStats", this.conn);
			this.sda = new SqlDataAdapter(this.com);

			this.resourceTypeRepeater.ItemDataBound += new RepeaterItemEventHandler(resourceTypeRepeater_ItemDataBound);
			this.iapc.submitButton.Click += new EventHandler(this.submitButton_Click);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		private void submitButton_Click(object sender, EventArgs e)
		{
			// On failed validation the configure panel stays visible and nothing is queried.
			if (!Page.IsValid) return;
			configurePanel.Visible = false;
			displayPanel.Visible = true;

			this.BindData();
		}
	}
}
