using System;
using System.Configuration;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Data.SqlClient;

namespace Resin
{
	/// <summary>
	/// Summary description for ResinPage.
	/// </summary>
	public class ResinPage : System.Web.UI.Page
	{
		/// <summary>
		/// Derived pages set these fields before OnInit to demand session items, minimum privileges
		/// or a different failure page.
		/// </summary>
		protected string[]			requiredSessionVariables = null;
		protected string			redirectUrl = null;
		protected ResinSession		so;
		protected ushort			minimumInputPrivilege;
		protected ushort			minimumOuputPrivilege;
		public SqlConnection		conn;
	
		public ResinPage()
		{
		}

		protected override void OnInit(System.EventArgs e)
		{
			// just ensure forceSSL if it's in config
			if(ConfigurationSettings.AppSettings["forceSSL"] == "True")
			{
				// if http, convert to https
				if(Request.ServerVariables["SERVER_PORT"] == "80")
				{
					string newURL = "https://";
					newURL += Request.ServerVariables["SERVER_NAME"];
					newURL += Request.ServerVariables["URL"];
					// The rebuilt URL keeps the path but drops the query string.
					Response.Redirect(newURL, true);
				}
			}

			// check to see if all required page variables are in Session["obj"]
			bool passed = true;
			if(Session["obj"] != null)
			{
				so = (ResinSession)Session["obj"];
				// need to initialize connection first
				conn = new SqlConnection(ConfigurationSettings.AppSettings[so.ConnStringKey]);

				if(this.requiredSessionVariables != null)
				{
					foreach(string varName in this.requiredSessionVariables)
					{
						// A key that is present but holds null counts as missing.
						if(!so.Items.Contains(varName) || so.Items[varName] == null)
						{
							passed = false;
						}
					}
				}
				// check privilege
				if(so.HighestInputPrivilege < minimumInputPrivilege)
				{
					passed = false;
				}
				if(so.HighestOutputPrivilege < minimumOuputPrivilege)
				{
					passed = false;
				}
			}
			else
			{
				passed = false;
			}

			if(passed == false)
			{
				// failed one of the above tests...redirect to our logout.aspx to kill session
				if(redirectUrl == null)
					Response.Redirect((string)Application["AppPath"] + "logout.aspx", true);
				else
					Response.Redirect(this.redirectUrl, true);
			}
			else
			{
				// base.OnInit runs only when every check passed; the redirect with true ends the
				// request otherwise.
				base.OnInit(e);
			}

		}

		protected void CheckEsriConfiguration()
		{
		}

		public void RegisterClientAlertScriptBlock( string key, string message )
		{
			// defines a client side alert popup
			this.RegisterClientScriptBlock( key, String.Format( @"
					<script language='javascript'>
					<!--
					alert('{0}');
					//-->
					</script>
				", message ) );
		}
	}
}
