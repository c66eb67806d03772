using System;
using System.Configuration;
using System.Web;
using System.Web.Security;

namespace Resin
{
  public class logout : System.Web.UI.Page
  {
    /// <summary>
    /// Clears and abandons the session, then drops the forms cookie, so neither the ResinSession
    /// nor the ticket survives.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
      Session.Clear();
      Session.Abandon();

      FormsAuthentication.SignOut();
      // Application["appPath"] must be set, or ToString throws. Passing true ends the request
      // here.
      Response.Redirect(Application["appPath"].ToString(), true);
    }
    protected override void OnInit(EventArgs e)
    {
			if(ConfigurationSettings.AppSettings["forceSSL"] == "True")
				if (Request.ServerVariables["SERVER_PORT"] == "80")
				{
  				string sPath = "https://";
  				// Get the local server name and requested file information
  				sPath += Request.ServerVariables["SERVER_NAME"];
  				sPath += Request.ServerVariables["URL"];
  				// Redirect to a secure login using the secure port value
  				Response.Redirect(sPath, true);
				}
		//
      // CODEGEN: This call is required by the ASP.NET Web Form Designer.
      //
      InitializeComponent();
      base.OnInit(e);
    }
    
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
    private void InitializeComponent()
    {    
      this.Load += new System.EventHandler(this.Page_Load);

    }
  }
}
