using System;

namespace Resin.admin
{
	/// <summary>
	/// Base page for administration pages; only admin users may enter.
	/// </summary>
	public class ResinAdminPage : Resin.ResinPage
	{
		public ResinAdminPage()
		{
		}

		protected override void OnInit(System.EventArgs e)
		{
			ResinSession session = (ResinSession)Session["obj"];
			// A missing session object counts the same as a non-admin user; both are sent to
			// logout before any page initialisation.
			if(session == null || !session.IsAdmin)
			{
				Response.Redirect((string)Application["appPath"] + "logout.aspx");
			}
			base.OnInit(e);
		}
	}
}
