/*
 * Sends the export file named by the filename query value as an Access download, doing all of its
 * work in OnInit and ending the response before Load runs.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.IO;

namespace Resin.admin
{
	public class GetAccess : ResinAdminPage
	{

		private void Page_Load(System.Object sender, System.EventArgs e) 
		{}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
			
			string basePath = Path.GetFullPath(Server.MapPath("./"));
			// The trailing separator keeps a sibling folder whose name shares this prefix from
			// passing the StartsWith check below.
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				basePath += Path.DirectorySeparatorChar;
			string filename = Path.GetFullPath(basePath + Request.QueryString["filename"]);
			if (!filename.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
				throw new HttpException(404, "File not found.");
			
			FileStream fs = new FileStream(filename,FileMode.Open,FileAccess.Read,FileShare.Read);

			Response.ContentType = "application/vnd.ms-access";
			// Drops everything up to the first slash, so downloads/x.mdb is offered as x.mdb. With
			// no slash, IndexOf gives -1, the start becomes 0 and the whole value is kept.
			string dn = Request.QueryString["filename"].Substring(Request.QueryString["filename"].IndexOf("/")+1); 
			Response.AddHeader("content-disposition", "attachment; filename=" + dn);

			byte[] fileContent = new byte[fs.Length];

			fs.Read(fileContent, 0, fileContent.Length);
			Response.BinaryWrite(fileContent);
			
			fs.Close();

			Response.End();
			
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		

		
	}
}
