/*
 * Base for analysis pages: before normal init, any request without a session object, or with an
 * output privilege below ExternalVIP, is redirected to the application's logout page.
 */
using System;
using System.Data.SqlClient;
using System.Drawing.Imaging;

namespace Resin.analysis
{
	public class ResinAnalysisPage : ResinPage
	{
		public  ResinAnalysisPage() { }

		protected override void OnInit(EventArgs e)
		{
            ResinSession resinSession = (ResinSession) this.Session["obj"];
            if (resinSession == null || resinSession.HighestOutputPrivilege < OutputPrivilege.ExternalVIP)
                this.Response.Redirect(this.Application["appPath"] + "logout.aspx");

			base.OnInit(e);
		}
		
		
	}
}
