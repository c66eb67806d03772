/*
 * Admin page whose button asks for a browser confirmation, then runs the
 * DeleteAllEmergencyInventory stored procedure and reports either the deleted row count or the
 * error message as a client alert.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;

namespace Resin.admin
{
	public class SystemParameters : ResinAdminPage
	{
		private void Page_Load(System.Object sender, System.EventArgs e) {}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
			this.deleteEmergencyRecordsButton.Click += new System.EventHandler(this.deleteEmergencyRecordsButton_Click);
			//Javascript to confirm deletion of emergency data before deleteding
			this.deleteEmergencyRecordsButton.Attributes.Add("onClick", "return confirm('Are you sure you want to delete all emergency inventory items?');");

			// The command is built once per request on the page's shared connection, and the click
			// handler reuses it.
			com = new SqlCommand();
			com.Connection = conn;
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}


		/***************
		* GLOBAL VARS *
		***************/
		private SqlCommand com;
		protected Button deleteEmergencyRecordsButton;

		

		/****************
		* EVENT METHODS *
		****************/
		private void deleteEmergencyRecordsButton_Click(object sender, System.EventArgs e)
		{
			com.CommandText = "DeleteAllEmergencyInventory";
			com.CommandType = System.Data.CommandType.StoredProcedure;

			try
			{
				// The shared connection may already be open, so it is opened only when needed, and
				// finally closes it whether the call succeeds or fails.
				if (com.Connection.State != System.Data.ConnectionState.Open)
					com.Connection.Open();

				int recsAffected = com.ExecuteNonQuery();
				RegisterClientAlertScriptBlock("alertScript", string.Format("SUCCESS: {0} record(s) deleted.", recsAffected.ToString()));
			}
			catch (Exception ex)
			{
				RegisterClientAlertScriptBlock("alertScript", string.Format("ERROR: {0}", ex.Message));
			}
			finally
			{
				com.Connection.Close();
			}
		}
	}
}
