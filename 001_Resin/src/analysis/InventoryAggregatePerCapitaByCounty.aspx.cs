/*
 * Renders the per-capita inventory report broken down by county, from the parameters of the
 * embedded parameter control. A valid submit swaps the configure panel for the display panel.
 * BindData loads the chosen county names and their summed population first, then binds the chosen
 * resource types. Each type row shows its data descriptor label and uses the county table as its
 * header. For each type a stored procedure returns resources and inventory rows, which are matched
 * by resourceId. A single SqlCommand is reused throughout, so each query resets its text, type and
 * parameters.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace Resin.analysis
{
	public class InventoryAggregatePerCapitaByCounty : Resin.ResinPage
	{
		private SqlCommand com;
		private SqlDataAdapter sda;
		protected System.Web.UI.WebControls.Repeater resourceRepeater;
		protected System.Web.UI.WebControls.Repeater inventoryRepeater;
		protected System.Web.UI.WebControls.Label totalPopulation;
		protected System.Web.UI.WebControls.Label message;
		protected System.Web.UI.HtmlControls.HtmlForm LocationReport;
		protected Repeater resourceTypeRepeater;
		private DataTable resourceTypeTable;
		protected Label dataDescriptorName;
		/// <summary>
		/// Filled once per BindData and bound as the header of every resource type, so each header
		/// lists the same counties in name order.
		/// </summary>
		private DataTable countyTable;
		private DataSet ds;
		protected System.Web.UI.WebControls.Panel displayPanel;
		protected System.Web.UI.WebControls.Panel configurePanel;
		protected Resin.analysis.InventoryAggregateParameterControl iapc;
	
		#region events
		protected virtual void Page_Load(object sender, System.EventArgs e)
		{
		}

		private void BindData()
		{
			com.CommandText = @"SELECT name as countyName FROM County";
			if (iapc.countyDoubleList.ChosenListValueString != null && iapc.countyDoubleList.ChosenListValueString != string.Empty)
			{
				com.CommandText += " WHERE id in (" + AddIdParameters("countyId", iapc.countyDoubleList.ChosenListValueString) + ")";
			}
			com.CommandText += "  ORDER BY name";

			com.CommandType = CommandType.Text;
			countyTable = new DataTable();
			// Fills through sda, whose SelectCommand is com, so the parameters just added by
			// AddIdParameters are sent.
			sda.Fill(countyTable);

			com.CommandText = "SELECT SUM(population) FROM COUNTY";
			if (iapc.countyDoubleList.ChosenListValueString != null && iapc.countyDoubleList.ChosenListValueString != string.Empty)
			{
				// AddIdParameters clears the parameters, so calling it again rebuilds the same
				// county parameters for the new command text.
				com.CommandText += " WHERE id IN (" + AddIdParameters("countyId", iapc.countyDoubleList.ChosenListValueString) + ")";
			}
			if (com.Connection.State != ConnectionState.Open)
				com.Connection.Open();
			object o = com.ExecuteScalar();
			// Formats with group separators, e.g. 1234567 becomes "1,234,567"; a NULL sum gives an
			// empty label.
			totalPopulation.Text = string.Format("{0:#,##0}", o);
			com.Connection.Close();

			resourceTypeRepeater.DataSource = GetResourceTypeDataTable();
			resourceTypeRepeater.DataBind();
		}

		private string AddIdParameters(string prefix, string idList)
		{
			com.Parameters.Clear();
			string[] ids = idList.Split(',');
			for (int i = 0; i < ids.Length; i++)
			{
				string name = "@" + prefix + i;
				com.Parameters.Add(name, ids[i].Trim());
				ids[i] = name;
			}
			return string.Join(", ", ids);
		}

		private void resourceTypeRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			DataRowView drv = (DataRowView) e.Item.DataItem;

			if (e.Item.ItemType == ListItemType.Item ||
				e.Item.ItemType == ListItemType.AlternatingItem)
			{
				Label resourceTypeDataDescriptorName = (Label)e.Item.FindControl("dataDescriptorName");
				// A row whose dataDescriptorName is "X" shows " - X by county".
				resourceTypeDataDescriptorName.Text = " - " + drv["dataDescriptorName"]+" by county";

				// find the resource repeater and set it up
				resourceRepeater = (Repeater)e.Item.FindControl("resourceRepeater");
				// run the stored procedure
				ds = GetInventoryDataSet(int.Parse(drv["id"].ToString()));
				resourceRepeater.DataSource = ds.Tables["table"];
				resourceRepeater.ItemDataBound += new RepeaterItemEventHandler(resourceRepeater_DataItemBound);
				resourceRepeater.DataBind();
				// get the header repeater and bind it
				Repeater r = (Repeater)e.Item.FindControl("headerRepeater");
				r.DataSource = countyTable;
				r.DataBind();
			}

		}

		private void resourceRepeater_DataItemBound(object sender, RepeaterItemEventArgs e)
		{
			Repeater headerRepeater = (Repeater)sender;
			DataRowView drv = (DataRowView)e.Item.DataItem;

			if (e.Item.ItemType == ListItemType.Item ||
				e.Item.ItemType == ListItemType.AlternatingItem)
			{
				// find the inventory repeater and set it up
				Repeater inventoryRepeater = (Repeater)e.Item.FindControl("inventoryRepeater");
				// The inventory rows sit in Tables[1] here and are filtered by resourceId, e.g.
				// "resourceId = 12"; with no match, AddNew supplies one row of empty values.
				DataView dv = new DataView(ds.Tables[1], "resourceId = " + (drv["id"]), "", DataViewRowState.OriginalRows);
				if (dv.Count == 0)
				{
					dv.AddNew();
				}
				inventoryRepeater.DataSource = dv;
				inventoryRepeater.DataBind();
			}

		}

		private DataTable GetResourceTypeDataTable()
		{
			// For each type the subquery takes the label of the linked data descriptor with the
			// lowest displayOrder, using aggregateLabel unless it is NULL, else outputLabel; it is
			// NULL when no descriptor is linked.
			com.CommandText = @"SELECT rt.*, (SELECT TOP 1 ISNULL(aggregateLabel, outputLabel) FROM DataDescriptor WHERE ID IN (SELECT dataDescriptorId FROM XrefResourceTypeDataDescriptor WHERE resourceTypeId = rt.id) ORDER BY displayOrder) as dataDescriptorName FROM ResourceType rt";
			if (iapc.resourceTypeDoubleList.ChosenListValueString != null && iapc.resourceTypeDoubleList.ChosenListValueString != string.Empty)
			{
				com.CommandText += " WHERE id IN (" + AddIdParameters("resourceTypeId", iapc.resourceTypeDoubleList.ChosenListValueString) + ")";
			}
			com.CommandText += " ORDER BY displayOrder, name";

			// Reset to Text because GetInventoryDataSet leaves the shared command set to
			// StoredProcedure.
			com.CommandType = CommandType.Text;
			resourceTypeTable = new DataTable();
			sda.Fill(resourceTypeTable);
			return resourceTypeTable;
		}

		private DataSet GetInventoryDataSet(int resourceTypeId)
		{
			com.Parameters.Clear();

			// Receives the same parameters as the per-capita procedure: the type id and, when
			// counties are chosen, their comma-separated ids.
			com.CommandText = "SelectAggregateInventoryPerCapitaByCounty_variable";
			com.CommandType = CommandType.StoredProcedure;
			com.Parameters.Add("@resourceTypeId", resourceTypeId);
			if (iapc.countyDoubleList.ChosenListValueString != null && iapc.countyDoubleList.ChosenListValueString != string.Empty)
			{
				com.Parameters.Add("@countyIds", iapc.countyDoubleList.ChosenListValueString);
			}
			sda = new SqlDataAdapter();
			sda.SelectCommand = com;
			ds = new DataSet();
			ds.Tables.Add(new DataTable("table"));
			sda.Fill(ds);
			return ds;
		}
		#endregion


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
			
			// The initial command text is overwritten before any execution; the click handler
			// attached here runs after the parameter control's own handler, which runs validation.
			com = new SqlCommand("SelectResourceTypesByLocationWithStats", conn);
			sda = new SqlDataAdapter(com);
			resourceTypeRepeater.ItemDataBound += new RepeaterItemEventHandler(resourceTypeRepeater_ItemDataBound);
			iapc.submitButton.Click += new System.EventHandler(submitButton_Click);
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

		#region event handlers
		private void submitButton_Click(object sender, System.EventArgs e)
		{
			// Page.IsValid depends on the Page.Validate call made earlier by the parameter
			// control's click handler.
			if (!Page.IsValid) return;
			displayPanel.Visible = true;
			configurePanel.Visible = false;
			BindData();
		}
		#endregion
	}
}
