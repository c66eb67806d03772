/*
 * Produces an admin-only listing of resource types and their resources, shown as a page or sent as
 * an Excel download. BindData runs one stored procedure and keeps its result sets in ds. Table 0
 * drives the outer repeater. For each type row, the handlers filter table 2 (sorted by
 * displayOrder) into ddRepeater and table 1 (sorted by resourceName) into rRepeater, using that
 * row's resourceTypeId. The child handlers then add separators between ddRepeater labels and write
 * Yes/No active flags.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Resin.analysis
{
	public class ResourceList : ResinPage
	{
		private SqlCommand com;
		private SqlDataAdapter sda;
		private DataSet ds;
		protected Repeater rtRepeater;
		protected HyperLink downloadLink;
		protected Label message;
		private int reportType;
		protected string excelDocumentFilename;
		protected string excelHeaderText;

		private int HtmlReportType = 0;
		private int ExcelReportType = 1;

		public ResourceList()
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
			// Excel mode sends only rtRepeater inside one table element as an attachment and skips
			// base.Render, so no other page markup is written.
			if (reportType == ExcelReportType)
			{
				Response.ContentType = "application/ms-excel";
				Response.AppendHeader("Content-Disposition", "attachment;filename=ResourceList.xls");
				writer.WriteFullBeginTag("table");
				rtRepeater.RenderControl(writer);
				writer.WriteEndTag("table");
				return;
			}
			base.Render(writer);
		}

		private void BindData()
		{
			com.CommandText = "ReportResources";
			com.CommandType = CommandType.StoredProcedure;
			// A fresh adapter over the shared command fills all result sets into one DataSet,
			// which the nested handlers filter without further queries.
			sda = new SqlDataAdapter(com);
			ds = new DataSet();
			sda.Fill(ds);
			rtRepeater.DataSource = ds.Tables[0];
			rtRepeater.DataBind();
		}

		private void rtRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			DataRowView row = (DataRowView)e.Item.DataItem;
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				string resourceTypeId = row["resourceTypeId"].ToString();

				Repeater ddRepeater = (Repeater)e.Item.FindControl("ddRepeater");
				// Each type item has its own child repeaters, so every child gets exactly one
				// handler attached before it binds.
				ddRepeater.DataSource = GetDDView(resourceTypeId);
				ddRepeater.ItemDataBound += new RepeaterItemEventHandler(ddRepeater_ItemDataBound);
				ddRepeater.DataBind();

				Repeater rRepeater = (Repeater)e.Item.FindControl("rRepeater");
				rRepeater.DataSource = GetResourceView(resourceTypeId);
				rRepeater.ItemDataBound += new RepeaterItemEventHandler(rRepeater_ItemDataBound);
				rRepeater.DataBind();
			}
		}

		private void ddRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				Label ddLabel = (Label)e.Item.FindControl("ddLabel");
				Repeater ddRepeater = (Repeater)sender;
				int count = ((DataView)ddRepeater.DataSource).Count;
				// Appends a separator to every label except the last. For example, with three
				// rows, items 0 and 1 get ", " and item 2 gets none. The count comes from the
				// DataView that GetDDView set as the source.
				if (e.Item.ItemIndex < count - 1)
				{
					ddLabel.Text += ", ";
				}
			}
		}

		private void rRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				DataRowView row = (DataRowView)e.Item.DataItem;
				Literal isActiveLabel = (Literal)e.Item.FindControl("isActiveLabel");
				// The cast needs isActive to hold a bool; true shows "Yes" and false shows "No".
				if ((bool)row["isActive"])
				{
					isActiveLabel.Text = "Yes";
				}
				else
				{
					isActiveLabel.Text = "No";
				}
			}
		}

		private DataView GetDDView(string resourceTypeId)
		{
			// The filter is built by concatenation, e.g. "resourceTypeId = 5", from the text of
			// the type row's resourceTypeId column.
			return new DataView(ds.Tables[2], "resourceTypeId = " + resourceTypeId, "displayOrder", DataViewRowState.CurrentRows);
		}

		private DataView GetResourceView(string resourceTypeId)
		{
			return new DataView(ds.Tables[1], "resourceTypeId = " + resourceTypeId, "resourceName", DataViewRowState.CurrentRows);
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			// Requires Admin output privilege. It is assigned before base.OnInit, and conn is read
			// only after base.OnInit has run.
			minimumOuputPrivilege = OutputPrivilege.Admin;
			base.OnInit(e);
			com = new SqlCommand();
			com.Connection = conn;
			rtRepeater.ItemDataBound += new RepeaterItemEventHandler(rtRepeater_ItemDataBound);
		}

		private void InitializeComponent()
		{
			this.Load += new EventHandler(Page_Load);
		}
	}
}
