/*
 * Renders the per-capita inventory report from the parameters entered in the embedded parameter
 * control. A valid submit swaps the configure panel for the display panel and binds the report. An
 * outer repeater lists the chosen resource types. For each type a stored procedure returns a
 * DataSet whose tables feed a per-resource repeater, its header repeater and the inventory rows of
 * each resource. A total population label comes from summing county populations. One SqlCommand is
 * reused for every query, so each step resets its text, type and parameters before use.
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
	public class InventoryAggregatePerCapita : Resin.ResinPage
	{
		private SqlCommand com;
		/// <summary>
		/// Starts wrapping com; GetInventoryDataSet replaces it with a new adapter on the same
		/// command, so GetResourceTypeDataTable still fills through com.
		/// </summary>
		private SqlDataAdapter sda;
		protected System.Web.UI.WebControls.Repeater resourceTypeRepeater;
		protected System.Web.UI.WebControls.Repeater resourceRepeater;
		protected System.Web.UI.WebControls.Repeater inventoryRepeate;
		protected System.Web.UI.HtmlControls.HtmlForm LocationReport;
		protected System.Web.UI.WebControls.Label countyNames;
		protected System.Web.UI.WebControls.Label totalPopulation;
		protected Resin.analysis.InventoryAggregateParameterControl iapc;
		protected System.Web.UI.WebControls.Panel displayPanel;
		protected System.Web.UI.WebControls.Panel configurePanel;
		private DataTable resourceTypeTable;
		/// <summary>
		/// Holds the DataSet of the resource type being bound; resourceRepeater_DataItemBound reads
		/// it, so nested binding has to finish before the next type replaces it.
		/// </summary>
		private DataSet ds;

	
		protected virtual void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// The resource types are bound first, and their ItemDataBound runs a stored procedure per
		/// type; only afterwards is the shared command turned back into a text query for the
		/// population total.
		/// </summary>
		private void BindData()
		{
			resourceTypeRepeater.DataSource = GetResourceTypeDataTable();
			resourceTypeRepeater.DataBind();

			com.CommandType = CommandType.Text;
			// Cleared because the nested binding leaves @resourceTypeId and perhaps @countyIds on
			// the shared command.
			com.Parameters.Clear();

			if (iapc.countyDoubleList.ChosenListValueString != null && iapc.countyDoubleList.ChosenListValueString != string.Empty)
			{
				countyNames.Text = iapc.countyDoubleList.ChosenListTextString;
			com.CommandText = string.Format("SELECT SUM(population) FROM COUNTY WHERE id IN ({0})", AddIdParameters("countyId", iapc.countyDoubleList.ChosenListValueString));
			if (com.Connection.State != ConnectionState.Open)
				com.Connection.Open();
			SqlDataReader myR = com.ExecuteReader();
			// SUM yields one row even when no county matches, so Read is called without checking
			// its result.
			myR.Read();
			// SUM returns NULL when no population is known; like the ExecuteScalar branch below,
			// a null is formatted as an empty string.
			totalPopulation.Text = string.Format("{0:#,##0}", myR.GetValue(0));
			myR.Close();
			com.Connection.Close();
			}
			else
			{
				countyNames.Text = "All (none selected)";
				com.CommandText = string.Format("SELECT SUM(population) FROM COUNTY");
				if (com.Connection.State != ConnectionState.Open)
					com.Connection.Open();
				object o = com.ExecuteScalar();
				totalPopulation.Text = totalPopulation.Text = string.Format("{0:#,##0}", o);		
				com.Connection.Close();
			}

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

			// Header and footer items carry no data row, so nested binding runs only for data
			// items.
			if (e.Item.ItemType == ListItemType.Item ||
				e.Item.ItemType == ListItemType.AlternatingItem)
			{
				// find the resource repeater and set it up
				resourceRepeater = (Repeater)e.Item.FindControl("resourceRepeater");
				// run the stored procedure
				ds = GetInventoryDataSet(int.Parse(drv["id"].ToString()));
				// The resources come from the table named "table", the header from Tables[1] and
				// the inventory rows from Tables[2].
				resourceRepeater.DataSource = ds.Tables["table"];
				// Attached before DataBind because binding raises ItemDataBound; each nested
				// repeater is a new control, so it gets its own handler.
				resourceRepeater.ItemDataBound += new RepeaterItemEventHandler(resourceRepeater_DataItemBound);
				resourceRepeater.DataBind();
				// get the header repeater and bind it
				Repeater r = (Repeater)e.Item.FindControl("headerRepeater");
				r.DataSource = ds.Tables[1];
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
				// Row filter such as "id = 12" picks that resource's inventory rows; with none,
				// AddNew gives the inner repeater one row of empty values instead of nothing.
				DataView dv = new DataView(ds.Tables[2], "id = " + (drv["id"]), "", DataViewRowState.OriginalRows);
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
			// CommandType is set back to Text below because GetInventoryDataSet leaves it as
			// StoredProcedure.
			com.CommandText = "SELECT * FROM ResourceType";
			if (iapc.resourceTypeDoubleList.ChosenListValueString != null && iapc.resourceTypeDoubleList.ChosenListValueString != string.Empty)
			{
				com.CommandText += " WHERE id IN (" + AddIdParameters("resourceTypeId", iapc.resourceTypeDoubleList.ChosenListValueString) + ")";
			}
			com.CommandText += " ORDER BY displayOrder, name";

			com.CommandType = CommandType.Text;
			resourceTypeTable = new DataTable();
			sda.Fill(resourceTypeTable);
			return resourceTypeTable;
		}

		private DataSet GetInventoryDataSet(int resourceTypeId)
		{
			com.Parameters.Clear();

			com.CommandText = "SelectAggregateInventoryPerCapitaByResourceType";
			com.CommandType = CommandType.StoredProcedure;
			com.Parameters.Add("@resourceTypeId", resourceTypeId);
			if (iapc.countyDoubleList.ChosenListValueString != null && iapc.countyDoubleList.ChosenListValueString != string.Empty)
			{
				// The chosen county ids go to the procedure as one comma string; the parameter is
				// left out when none are chosen.
				com.Parameters.Add("@countyIds", iapc.countyDoubleList.ChosenListValueString);
			}
			sda = new SqlDataAdapter();
			sda.SelectCommand = com;
			ds = new DataSet();
			ds.Tables.Add(new DataTable("table"));
			sda.Fill(ds);
			return ds;
		}


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
			
			// The command text given here is overwritten before every execution; conn comes from
			// ResinPage.
			com = new SqlCommand("SelectResourceTypesByLocationWithStats", conn);
			sda = new SqlDataAdapter(com);
			resourceTypeRepeater.ItemDataBound += new RepeaterItemEventHandler(resourceTypeRepeater_ItemDataBound);
			// Child controls initialise before the page, so the control's own click handler, which
			// calls Page.Validate, runs before this one.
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

		private void submitButton_Click(object sender, System.EventArgs e)
		{
			// Page.IsValid relies on the validation already run by the parameter control's click
			// handler.
			if (!Page.IsValid) return;
			configurePanel.Visible = false;
			displayPanel.Visible = true;
			BindData();
		}

	}
}
