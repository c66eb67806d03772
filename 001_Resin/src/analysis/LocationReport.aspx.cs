/*
 * Builds a per-location inventory report, shown as a normal page or sent as an Excel download.
 * BindData loads the selected locations, and binding then cascades through nested repeaters: each
 * location item loads its resource types, each resource type loads an inventory data set, and each
 * resource in that set is bound to its own inventory rows. The nested handlers pass the current
 * location and data set to one another through the fields locationId and ds. All queries share one
 * SqlCommand whose text and parameters are rewritten for each query, so binding must run in this
 * nested order. OnInit must run first to create the command and adapter and to hook the top-level
 * handler.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Resin.analysis
{
	public class LocationReport : ResinPage
	{
		private SqlCommand com;
		private SqlDataAdapter sda;
		private DataTable dt;
		private DataTable resourceTypeTable;
		/// <summary>
		/// Holds the inventory data set of the resource type being bound;
		/// resourceRepeater_DataItemBound reads its third table, so it must stay in place until
		/// that type's resources are bound.
		/// </summary>
		private DataSet ds;
		private int reportType;
		protected Repeater locationRepeater;
		protected Repeater resourceRepeater;
		protected Repeater inventoryRepeater;
		private Repeater resourceTypeRepeater;
		/// <summary>
		/// Set by each location item before its resource types bind, and read when each resource
		/// type fetches its inventory.
		/// </summary>
		private int locationId;
		protected string excelDocumentFilename;
		protected string excelHeaderText;
		protected Label message;

		/// <summary>
		/// Output modes: 0 renders the full page, and 1 streams only the location table as an Excel
		/// attachment.
		/// </summary>
		private int HtmlReportType = 0;
		private int ExcelReportType = 1;

		public LocationReport()
		{
		}

		protected virtual void Page_Load(object sender, EventArgs e)
		{
			// Any ReportType other than exactly "excel" falls back to HTML, because the string
			// comparison is case-sensitive.
			if (Request.Params["ReportType"] != null && Request.Params["ReportType"] == "excel")
			{
				reportType = ExcelReportType;
			}
			else
			{
				reportType = HtmlReportType;
			}

			if (!IsPostBack)
			{
				BindData();
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Excel mode writes only the location repeater inside one table element and returns
			// before base.Render, so no other page markup is sent. reportType is already set,
			// because Page_Load runs before rendering.
			if (reportType == ExcelReportType)
			{
				Response.ContentType = "application/ms-excel";
				Response.AppendHeader("Content-Disposition", "attachment;filename=LocationReport.xls");
				writer.WriteFullBeginTag("table");
				locationRepeater.RenderControl(writer);
				writer.WriteEndTag("table");
				return;
			}
			base.Render(writer);
		}

		private void BindData()
		{
			ArrayList locationIds = so.LocationIdList;
			StringBuilder locationIdList = new StringBuilder();
			int count = 0;
			// Joins the session's ids with commas, e.g. entries "4", "9", "12" give "4,9,12". Each
			// entry must be a string for the foreach cast, and OnInit has already redirected away
			// if the list is empty.
			foreach (string id in locationIds)
			{
				if (count != 0)
				{
					locationIdList.Append(",");
				}
				locationIdList.Append(id);
				count++;
			}

			// Admins and users at SeniorPlanner output privilege or above get every listed
			// location; others get a procedure that also filters by their organization.
			if (so.IsAdmin || so.HighestOutputPrivilege >= OutputPrivilege.SeniorPlanner)
			{
				com.CommandText = "SelectLocationsInList";
			}
			else
			{
				com.CommandText = "SelectLocationsInListByOrganization";
				com.Parameters.Add("@organizationId", (object)so.OrganizationId);
			}
			com.CommandType = CommandType.StoredProcedure;
			com.Parameters.Add("@locationIdList", (object)locationIdList.ToString());

			dt = new DataTable();
			sda.Fill(dt);
			locationRepeater.DataSource = dt;
			locationRepeater.DataBind();
		}

		private void locationRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			// Runs for each location row and stores the row id in locationId before binding the
			// child repeater, because the resource-type handlers read that field while this
			// binding is still in progress.
			resourceTypeRepeater = (Repeater)e.Item.FindControl("resourceTypeRepeater");
			resourceTypeRepeater.ItemDataBound += new RepeaterItemEventHandler(resourceTypeRepeater_ItemDataBound);
			locationId = int.Parse(((DataRowView)e.Item.DataItem)["id"].ToString());
			resourceTypeRepeater.DataSource = GetResourceTypeDataTable(locationId);
			resourceTypeRepeater.DataBind();
		}

		private void resourceTypeRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			DataRowView row = (DataRowView)e.Item.DataItem;
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				resourceRepeater = (Repeater)e.Item.FindControl("resourceRepeater");
				// Fetches the data set for this location and resource type. The table named
				// "table" feeds the resources, table 1 feeds headerRepeater, and table 2 holds the
				// inventory values read per resource below.
				ds = GetInventoryDataSet(locationId, int.Parse(row["id"].ToString()));
				resourceRepeater.DataSource = ds.Tables["table"];
				resourceRepeater.ItemDataBound += new RepeaterItemEventHandler(resourceRepeater_DataItemBound);
				resourceRepeater.DataBind();

				Repeater headerRepeater = (Repeater)e.Item.FindControl("headerRepeater");
				headerRepeater.DataSource = ds.Tables[1];
				headerRepeater.DataBind();
			}
		}

		private void resourceRepeater_DataItemBound(object sender, RepeaterItemEventArgs e)
		{
			DataRowView row = (DataRowView)e.Item.DataItem;
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				Repeater itemInventoryRepeater = (Repeater)e.Item.FindControl("inventoryRepeater");
				// Picks this resource's rows from the inventory table, e.g. resource id 7 gives
				// the filter "resourceId = 7". If nothing matches, a new row is added to the view
				// so it is not empty; the handler below writes text only when id and value are
				// both non-null.
				DataView inventoryView = new DataView(ds.Tables[2], "resourceId = " + row["id"], "", DataViewRowState.OriginalRows);
				if (inventoryView.Count == 0)
				{
					inventoryView.AddNew();
				}
				itemInventoryRepeater.DataSource = inventoryView;
				itemInventoryRepeater.ItemDataBound += new RepeaterItemEventHandler(inventoryRepeater_ItemDataBound);
				itemInventoryRepeater.DataBind();
			}
		}

		private void inventoryRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				DataRowView row = (DataRowView)e.Item.DataItem;
				// Leaves the cell untouched for rows lacking an id or value, such as the one added
				// for a resource without inventory.
				if (row["id"] != DBNull.Value && row["value"] != DBNull.Value)
				{
					HtmlTableCell valueCell = (HtmlTableCell)e.Item.FindControl("valueCell");
					// Formats with thousands separators and no decimals, e.g. 12345 becomes
					// "12,345".
					valueCell.InnerText = string.Format("{0:#,##0}", int.Parse(row["value"].ToString()));

					int reportFrequency = int.Parse(row["reportFrequency"].ToString());
					DateTime dateEntered = ((DateTime)row["dateEntered"]).Date;
					// A value is overdue when it was entered before today minus reportFrequency
					// days. With reportFrequency 7 and today as day 20, dueDate is day 13, so an
					// entry from day 12 is starred and turned red, while one from day 13 is not.
					DateTime dueDate = DateTime.Now.Date.Subtract(new TimeSpan(reportFrequency, 0, 0, 0));
					if (DateTime.Compare(dateEntered, dueDate) < 0)
					{
						valueCell.InnerText = "*" + valueCell.InnerText + "*";
						valueCell.Style["color"] = "#FF0000";
					}
				}
			}
		}

		private DataTable GetResourceTypeDataTable(int locationId)
		{
			com.CommandText = "SelectResourceTypesByLocationWithStats";
			com.CommandType = CommandType.StoredProcedure;
			// The shared command still holds the parameters of the previous query, so they are
			// cleared first.
			com.Parameters.Clear();
			com.Parameters.Add("@locationId", (object)locationId);
			resourceTypeTable = new DataTable();
			sda.Fill(resourceTypeTable);
			return resourceTypeTable;
		}

		private DataSet GetInventoryDataSet(int locationId, int resourceTypeId)
		{
			com.Parameters.Clear();
			com.CommandText = "SelectInventoryByResourceTypeAndLocation";
			com.CommandType = CommandType.StoredProcedure;
			com.Parameters.Add("@locationId", (object)locationId);
			com.Parameters.Add("@resourceTypeId", (object)resourceTypeId);

			// Any EmergencyData value other than "false", in any letter case, sends 1. A missing
			// or "false" value adds only a BigInt-typed parameter with no value assigned.
			string emergencyData = Request.QueryString["EmergencyData"];
			if (emergencyData != null && string.Compare(emergencyData, "false", true) != 0)
			{
				com.Parameters.Add("@emergencyData", (object)1);
			}
			else
			{
				com.Parameters.Add("@emergencyData", SqlDbType.BigInt);
			}

			// A new adapter is bound to the shared command, and later calls to
			// GetResourceTypeDataTable fill through it.
			sda = new SqlDataAdapter();
			sda.SelectCommand = com;
			ds = new DataSet();
			ds.Tables.Add(new DataTable("table"));
			sda.Fill(ds);
			return ds;
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			requiredSessionVariables = new string[] { SessionKeys.LocationIdList };
			base.OnInit(e);

			// Redirect with true ends the request, so the code below runs only when the session
			// holds at least one location id; so and conn are read only after base.OnInit.
			if (so.LocationIdList.Count < 1)
			{
				Response.Redirect(Application["appPath"] + "analysis/LocationList.aspx", true);
			}

			// BindData replaces this command text before any query runs.
			com = new SqlCommand("SelectResourceTypesByLocationWithStats", conn);
			sda = new SqlDataAdapter(com);
			locationRepeater.ItemDataBound += new RepeaterItemEventHandler(locationRepeater_ItemDataBound);
		}

		private void InitializeComponent()
		{
			this.Load += new EventHandler(Page_Load);
		}
	}
}
