using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Resin.analysis
{
	/// <summary>
	/// Summary description for LocationList.
	/// </summary>
	public class LocationList : ResinPage
	{
		SqlCommand com;
		DataTable dt;
		protected System.Data.SqlClient.SqlDataAdapter sda;
		protected DataGrid dg;
		protected System.Web.UI.WebControls.Label message;
		protected System.Web.UI.HtmlControls.HtmlForm WebForm1;
		protected System.Web.UI.WebControls.CheckBox CheckBox1;
		protected System.Web.UI.WebControls.Button viewReportButton;

		protected virtual void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				BindData();
			}
		}

		private void BindData()
		{

			// Senior planners and above, and admins, get the full location list; everyone else
			// sees only their organization's active locations.
			if (so.HighestOutputPrivilege >= OutputPrivilege.SeniorPlanner || so.IsAdmin)
			{
			// get the list of locations for which this organization has access privileges
				com.CommandText = @"SelectLocationList";
			}
			else
			{
				com.CommandText = @"SelectActiveLocationListByOrganization";
				com.Parameters.Add("@organizationId",so.OrganizationId);			
			}



			dt = new DataTable();
			sda.Fill(dt);

			dg.DataSource = dt;
			dg.DataKeyField = "id";
			dg.DataBind();
		}

		private void viewReportButton_Click(object sender, System.EventArgs e)
		{
			ArrayList myLocs = new ArrayList();
foreach(DataGridItem myrows in dg.Items)
 {
                 //Checking whether CheckBox is Checked or not for each Row
	 if(((CheckBox)myrows.FindControl("locationId")).Checked)
	 {
	// Cell 0 holds the location id text, which is collected for the report page through the
	// session.
	myLocs.Add(myrows.Cells[0].Text);
	 }
	}

	so.LocationIdList = myLocs;

			string addr = "LocationReport.aspx?reporttype=" + Request.Params["reporttype"];
			
			if (CheckBox1.Checked)
				{
				addr += "&EmergencyData=true";
				}
			else
				{
				addr += "&EmergencyData=false";
				}
			// The checkbox's choice is passed to the report page as EmergencyData=true or false.
			Response.Redirect(addr, true);
			Response.End();

		}

	private void dg_PageIndexChanged(object sender, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			dg.CurrentPageIndex = e.NewPageIndex;
			BindData();
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			string[] foo = {};
			// An empty array means this page requires no session variables.
			this.requiredSessionVariables = foo;
			InitializeComponent();
			base.OnInit(e);
			this.viewReportButton.Click += new System.EventHandler(this.viewReportButton_Click);
			// The command is built in OnInit so that BindData, on first load and on paging, reuses
			// it and the adapter around it.
			com = new SqlCommand();
			com.Connection = conn;
			com.CommandType = CommandType.StoredProcedure;
			sda = new SqlDataAdapter(com);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.dg.PageIndexChanged += new DataGridPageChangedEventHandler(this.dg_PageIndexChanged);
			this.Load += new System.EventHandler(this.Page_Load);

			
		}
	}
}
