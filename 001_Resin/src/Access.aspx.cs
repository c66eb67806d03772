/*
 * On postback, exports inventory data into a fresh copy of a blank Access database and streams
 * progress text into the page, ending with a download link to GetAccess.aspx. Export files older
 * than five minutes are deleted first, and each new copy gets a tick-stamped name so that two
 * exports don't share a file.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Jalsano.Data;
using Jalsano.Data.SqlClient;
using System.Data.OleDb;

namespace Resin
{
	public class Access : admin.ResinAdminPage
	{
		private string blankMdb = "blank.mdb";
		private string dir = "downloads/";
		private string filePrefix = "Inventory_Data_Export";
        protected System.Web.UI.WebControls.Panel instructionsPanel;
        protected System.Web.UI.WebControls.Button exportButton;

		protected virtual void Page_Load(System.Object sender, System.EventArgs e)
		{
			// The first request only shows the instructions, and the export runs only when the
			// export button posts back.
			if(!IsPostBack)
				return;

            //hide the instructions panel as soon as the user clicks the export button
            instructionsPanel.Visible = false;

		    // Unbuffered output lets the exporter's progress text reach the browser while the fill
		    // is still running.
		    Response.Buffer = false;
			string filePath;
			// Only files with the export prefix match, so blank.mdb is never removed by this
			// cleanup.
			string[] oldFilePaths = Directory.GetFiles(Server.MapPath(dir), filePrefix + "*.*");
			for(int i = 0; i < oldFilePaths.Length; i++) 
			{
				filePath = oldFilePaths[i];
				if (File.GetCreationTime(filePath).AddMinutes(5) < System.DateTime.Now)
				{
					File.Delete(filePath);
				}
			}

			// create new access db by copying a blank .mdb using current timestamp					
			string AccessPath = dir + filePrefix + "_" + System. DateTime.Now.Ticks  + ".mdb";
			File.Copy(Server.MapPath(dir + blankMdb), Server.MapPath(AccessPath));
			
			AccessExporter exporter = new AccessExporter();
			exporter.SqlConnection = conn;
			exporter.AccessConnection = new OleDbConnection(
				"PROVIDER=Microsoft.Jet.OLEDB.4.0;" + "DATA SOURCE=" + Server.MapPath(AccessPath)+ ";");
			
			exporter.OutputStream = Response.Output;
			Response.Write("<html><body><pre>");
			exporter.FillAccessDatabase();
			Response.Write("</pre>");
			exporter.OutputStream = null;
			
			exporter = null;

			Response.Write("<a href=GetAccess.aspx?filename=" + AccessPath + ">Download</a></body></html>");		
		
			Response.Output.Flush();
			// Ending the response here stops the normal page render, so only the streamed text and
			// the link are sent.
			Response.End();
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}

	}
}
