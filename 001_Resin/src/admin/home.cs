using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Resin.admin
{
	/// <summary>
	/// Summary description for home.
	/// </summary>
	public class home : ResinAdminPage
	{
		protected System.Web.UI.WebControls.Label userName;
		protected System.Web.UI.HtmlControls.HtmlTableRow adminEsriMessagesRow;
		protected System.Web.UI.HtmlControls.HtmlContainerControl esriErrorList;

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(Page_Load);
		}
		#endregion

		#region Page Methods
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				// so is set by ResinPage.OnInit, which redirects before base.OnInit when no
				// session exists, so it is non-null here.
				userName.Text = so.FullName;

				// The messages are shared application state, so every admin sees the same list on
				// the first load of this page.
				ArrayList messages = Application["adminEsriMessages"] as ArrayList;
				// if there are any ESRI messages to be displayed and we're on the login or home page, then
				// slap any messages on the home page
				if( (messages != null) && (messages.Count > 0) )
				{
					foreach(string message in messages)
					{
						HtmlGenericControl li = new HtmlGenericControl("li");
						// InnerText encodes the message, so message text cannot inject markup into
						// the list.
						li.InnerText = message;
						esriErrorList.Controls.Add(li);
					}
					// The row stays hidden unless at least one message was added.
					adminEsriMessagesRow.Visible = true;
				}
			}
		}
		#endregion
	}
}
