/*
 * Signs a user in from a login form. DoLogin passes the name and hashed password to a stored
 * procedure on the main database, and the scalar result, or its absence, decides whether the user
 * works with demo or live data. It then repeats the check against that database, builds a
 * ResinSession with the user's details and roles, stores it in session state, issues a
 * forms-authentication cookie and redirects. The button click reaches DoLogin through
 * EditButton_Click, which InitializeComponent wires during OnInit after an optional redirect to
 * HTTPS.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Configuration;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Resin
{
	public class defaultPage : System.Web.UI.Page
	{
		protected Label errorMessageLabel;
		protected HtmlInputText username;
		protected HtmlInputText password;
		protected Button loginButton;

		/// <summary>
		/// Shared across the steps of DoLogin: com keeps its stored-procedure type and parameters
		/// from one query to the next, and conn is replaced once the data set is chosen.
		/// </summary>
		private SqlCommand com;
		private SqlConnection conn;
		private SqlDataReader dr;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected void DoLogin(object o, EventArgs e)
		{
			// Connect
			conn = new System.Data.SqlClient.SqlConnection(ConfigurationSettings.AppSettings["connString"]);
			com = new System.Data.SqlClient.SqlCommand();
			com.Connection = conn;

			if(conn.State != ConnectionState.Open)
				conn.Open();

			// Find out which data the user works with
			com.CommandText = "Auth_DataUserType";
			com.CommandType = CommandType.StoredProcedure;

			com.Parameters.Add(new SqlParameter("@credName", username.Value));
			// The password is UTF-16 encoded, MD5-hashed and formatted by BitConverter.ToString as
			// uppercase hex pairs joined by hyphens, so stored values must use the same format to
			// match.
			com.Parameters.Add(new SqlParameter("@credPass", BitConverter.ToString ((new MD5CryptoServiceProvider()).ComputeHash((new UnicodeEncoding()).GetBytes(password.Value)))));

			// A null result, meaning no row came back, is treated as a failed login and falls
			// through to the message at the end of the method.
			object usesDemoData = com.ExecuteScalar();
			conn.Close();

			if(usesDemoData != null)
			{
				// dump user session if any preexists
				FormsAuthentication.SignOut();

				// use new resin session
				ResinSession resinSession = new ResinSession();

				// The scalar must be a bit value; true selects the demo connection-string key and
				// county list from application state, false selects the live ones.
				if((bool)usesDemoData)
				{
					resinSession.ConnStringKey = "demoConnString";
					resinSession.CountyCollection = (CountyCollection)Application["demoCounties"];
				}
				else
				{
					resinSession.ConnStringKey = "connString";
					resinSession.CountyCollection = (CountyCollection)Application["liveCounties"];
				}

				// Do the query
				conn = new System.Data.SqlClient.SqlConnection(ConfigurationSettings.AppSettings[resinSession.ConnStringKey]);
				// The same command, still holding the stored-procedure type and the name and
				// password parameters, is pointed at the chosen database for the Auth call.
				com.Connection = conn;
				com.CommandText = "Auth";

				if(conn.State != ConnectionState.Open)
					conn.Open();

				dr = com.ExecuteReader();

				if(dr.Read())
				{
					int userId = dr.GetInt32(dr.GetOrdinal("id"));
					resinSession.FullName = dr.GetString(dr.GetOrdinal("name"));
					resinSession.UserId = userId;
					resinSession.Username = username.Value;
					resinSession.OrganizationId = dr.GetInt32(dr.GetOrdinal("organizationId"));
					resinSession.OrganizationName = dr.GetString(dr.GetOrdinal("organizationName"));

					dr.Close();

					// Load the user's roles
					com.CommandText = "SelectUserRoles";
					// Clears the credential parameters so that SelectUserRoles receives only the
					// user id.
					com.Parameters.Clear();
					com.Parameters.Add(new SqlParameter("@userId", userId));
					dr = com.ExecuteReader();

					int roleId;
					NameValueCollection roleIds;
					while(dr.Read())
					{
						roleId = dr.GetInt32(dr.GetOrdinal("roleId"));
						// The userRoleIds section is read again for each row; a missing or
						// non-numeric entry makes Int32.Parse throw. Each row sets at most one
						// flag, and a role id that matches none of the configured roles is
						// ignored.
						roleIds = ConfigurationSettings.GetConfig("userRoleIds") as NameValueCollection;
						if(roleId == Int32.Parse(roleIds["Admin"]))
							resinSession.IsAdmin = true;
						else if(roleId == Int32.Parse(roleIds["DataManager"]))
							resinSession.IsDataManager = true;
						else if(roleId == Int32.Parse(roleIds["DataEnterer"]))
							resinSession.IsDataEnterer = true;
						else if(roleId == Int32.Parse(roleIds["OutputAdmin"]))
							resinSession.IsOutputAdmin = true;
						else if(roleId == Int32.Parse(roleIds["SeniorPlanner"]))
							resinSession.IsSeniorPlanner = true;
						else if(roleId == Int32.Parse(roleIds["ResponseDirector"]))
							resinSession.IsResponseDirector = true;
						else if(roleId == Int32.Parse(roleIds["ExternalVIP"]))
							resinSession.IsExternalVIP = true;
					}

					if (EsriObject.UseEsri)
					{
						resinSession.EsriObject = new EsriObject();
						com.CommandText = "SELECT [code] FROM County ORDER BY name;";
					}

					Session["obj"] = resinSession;

					// our code
					FormsAuthentication.Initialize();
					FormsAuthenticationTicket tkt;
					string cookiestr;
					HttpCookie ck;
					// A non-persistent ticket for the user name that expires after 240 minutes;
					// the cookie that carries it uses the configured forms cookie name.
					tkt = new FormsAuthenticationTicket(username.Value, false, 240);
					cookiestr = FormsAuthentication.Encrypt(tkt);
					ck = new HttpCookie(FormsAuthentication.FormsCookieName, cookiestr);
					Response.Cookies.Add(ck);

					// Do any redirect if necessary
					string postLoginPage;

					// Only a path on this site is followed after sign-in.
					string returnUrl = Request.QueryString["ReturnUrl"];
					// For example, a ReturnUrl of /reports/list.aspx is followed, while //x or
					// /\x, which a browser may read as another host, fall back to the home page
					// chosen by the user's flags in the order Admin, DataManager, DataEnterer,
					// then any output level above 0.
					if(returnUrl != null && returnUrl.StartsWith("/") && !returnUrl.StartsWith("//") && !returnUrl.StartsWith("/\\"))
						postLoginPage = returnUrl;
					else if(resinSession.IsAdmin)
						postLoginPage = ResinApplication.adminHomeUrl;
					else if(resinSession.IsDataManager)
						postLoginPage = ResinApplication.dataManagerHomeUrl;
					else if(resinSession.IsDataEnterer)
						postLoginPage = ResinApplication.dataEntererHomeUrl;
					else if(resinSession.HighestOutputPrivilege > 0)
						postLoginPage = ResinApplication.dataAnalystHomeUrl;
					else
						postLoginPage = ResinApplication.defaultHomeUrl;

					// Closed here because the redirect below ends the request, so the clean-up
					// after this branch is not reached on success.
					dr.Close();
					conn.Close();

					Response.Redirect(postLoginPage);
				}
				else
				{
					// Reached when the first check returned a value but Auth returns no row from
					// the chosen database; the session built so far is local and is dropped.
					errorMessageLabel.Text = "Login Failed. Please try again.";
					errorMessageLabel.Visible = true;
				}

				// Clean up
				dr.Close();
				conn.Close();
				return;
			}

			errorMessageLabel.Text = "Login Failed. Please try again.";
			errorMessageLabel.Visible = true;
		}

    protected override void OnInit(EventArgs e)
    {
			// The setting must be exactly True; a request on port 80 is sent to the same server
			// name and URL over https before any initialization, and the true argument ends the
			// request.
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
      this.loginButton.Click += new EventHandler(this.EditButton_Click);
      this.Load += new EventHandler(this.Page_Load);

    }
    /// <summary>
    /// Handler wired to the login button; it only forwards to DoLogin.
    /// </summary>
    private void EditButton_Click(object sender, EventArgs e)
    {
			DoLogin(sender, e);
    }
	}
}
