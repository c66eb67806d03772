/*
 * Shows, for each location type, which resources of each resource type are active and assigned to
 * it, as a page or as an Excel download. BindData runs one stored procedure: table 0 drives the
 * outer repeater, and each outer item filters table 1 by its id. Each resource-type item then runs
 * a second procedure through the same command and adapter. The location-type id reaches that query
 * through the locationTypeId field, which the outer handler sets before binding its children.
 * Resource rows get check images in HTML mode and "X" text in Excel mode.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Resin.analysis
{
	public class ResourceLocationAssignments : ResinPage
	{
		private SqlCommand com;
		private SqlDataAdapter sda;
		private DataSet ds;
		protected Repeater ltRepeater;
		protected HtmlForm ResourceList;
		/// <summary>
		/// The current outer item's id, set per location-type item and read by GetResourceDataTable
		/// during the nested binding.
		/// </summary>
		private string locationTypeId;
		private int reportType;
		protected string excelDocumentFilename;
		protected string excelHeaderText;
		protected Label message;

		private int HtmlReportType = 0;
		private int ExcelReportType = 1;

		public ResourceLocationAssignments()
		{
		}

		protected virtual void Page_Load(object sender, EventArgs e)
		{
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
			// Excel mode sends only ltRepeater inside one table element as an attachment and
			// returns before base.Render.
			if (reportType == ExcelReportType)
			{
				Response.ContentType = "application/ms-excel";
				Response.AppendHeader("Content-Disposition", "attachment;filename=ResourceLocationAssignments.xls");
				writer.WriteFullBeginTag("table");
				ltRepeater.RenderControl(writer);
				writer.WriteEndTag("table");
				return;
			}
			base.Render(writer);
		}

		private void BindData()
		{
			com.CommandText = "ReportResourceLocationAssignments";
			com.CommandType = CommandType.StoredProcedure;
			sda = new SqlDataAdapter(com);
			ds = new DataSet();
			sda.Fill(ds);
			ltRepeater.DataSource = ds.Tables[0];
			ltRepeater.DataBind();
		}

		private void ltRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			DataRowView row = (DataRowView)e.Item.DataItem;
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				locationTypeId = row["id"].ToString();
				Repeater rtRepeater = (Repeater)e.Item.FindControl("rtRepeater");
				// Selects this location type's rows from table 1, e.g. id 3 gives "locationTypeId
				// = 3", sorted by resourceTypeId.
				rtRepeater.DataSource = new DataView(ds.Tables[1], "locationTypeId = " + locationTypeId, "resourceTypeId", DataViewRowState.CurrentRows);
				rtRepeater.ItemDataBound += new RepeaterItemEventHandler(rtRepeater_ItemDataBound);
				rtRepeater.DataBind();
			}
		}

		private void rtRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			DataRowView row = (DataRowView)e.Item.DataItem;
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				string resourceTypeId = row["resourceTypeId"].ToString();
				Repeater rRepeater = (Repeater)e.Item.FindControl("rRepeater");
				rRepeater.DataSource = GetResourceDataTable(resourceTypeId);
				rRepeater.ItemDataBound += new RepeaterItemEventHandler(rRepeater_ItemDataBound);
				rRepeater.DataBind();
			}
		}

		private void rRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				DataRowView row = (DataRowView)e.Item.DataItem;

				// isActive must hold a bool. When it is true, the cell gets a check image in HTML
				// mode or "X" in Excel mode; otherwise it stays empty.
				if ((bool)row["isActive"])
				{
					Image activeImage = new Image();
					HtmlTableCell isActiveCell = (HtmlTableCell)e.Item.FindControl("isActiveCell");
					if (reportType == HtmlReportType)
					{
						activeImage.ImageUrl = Application["appPath"] + "images/check.gif";
						isActiveCell.Controls.Add(activeImage);
					}
					else
					{
						isActiveCell.InnerText = "X";
					}
				}

				// A non-null locationTypeId in the resource row marks the resource as assigned,
				// and the cell gets the same check image or "X". The return ends the handler once
				// the image is added.
				if (row["locationTypeId"] != DBNull.Value)
				{
					HtmlTableCell isAssignedCell = (HtmlTableCell)e.Item.FindControl("isAssignedCell");
					if (reportType == HtmlReportType)
					{
						Image assignedImage = new Image();
						assignedImage.ImageUrl = Application["appPath"] + "images/check.gif";
						isAssignedCell.Controls.Add(assignedImage);
						return;
					}
					isAssignedCell.InnerText = "X";
				}
			}
		}

		private DataTable GetResourceDataTable(string resourceTypeId)
		{
			// Reuses the adapter and command set up in BindData, so CommandType is still
			// StoredProcedure. Parameters are cleared because the command still holds those of the
			// previous call.
			com.CommandText = "SelectResourcesByResourceTypeAndLocationType";
			com.Parameters.Clear();
			com.Parameters.Add("@resourceTypeId", (object)resourceTypeId);
			com.Parameters.Add("@locationTypeId", (object)locationTypeId);
			DataTable resourceTable = new DataTable();
			sda.Fill(resourceTable);
			return resourceTable;
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			// Requires SeniorPlanner output privilege. It is assigned before base.OnInit, and conn
			// is used only afterwards.
			minimumOuputPrivilege = OutputPrivilege.SeniorPlanner;
			base.OnInit(e);
			com = new SqlCommand();
			com.Connection = conn;
			ltRepeater.ItemDataBound += new RepeaterItemEventHandler(ltRepeater_ItemDataBound);
		}

		private void InitializeComponent()
		{
			this.Load += new EventHandler(Page_Load);
		}
	}
}
