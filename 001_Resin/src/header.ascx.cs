namespace Resin
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for header.
	/// </summary>
	public abstract class header : System.Web.UI.UserControl
	{
		/// <summary>
		/// Taken from Session["obj"] in OnInit; a missing session makes Page_Load throw.
		/// </summary>
		protected ResinSession so;
		protected System.Web.UI.WebControls.HyperLink homeLink;

		/// <summary>
		/// The checks go from the highest role down, so a user with several roles gets the home
		/// page of the highest one.
		/// </summary>
		protected virtual void Page_Load(object sender, System.EventArgs e)
		{
			if (so.IsAdmin) 
			{
				homeLink.NavigateUrl = ResinApplication.adminHomeUrl;
			}
			else if (so.IsDataManager) 
			{
				homeLink.NavigateUrl = ResinApplication.dataManagerHomeUrl;
			}
			else if (so.IsDataEnterer) 
			{
				homeLink.NavigateUrl = ResinApplication.dataEntererHomeUrl;
			}
			else if (so.HighestInputPrivilege == 0)
			{
				homeLink.NavigateUrl = ResinApplication.dataAnalystHomeUrl;
			} else {
				homeLink.NavigateUrl = ResinApplication.defaultHomeUrl;
			}
		}

		protected bool ShowLocationLink() 
		{
			if (so.IsAdmin || so.IsDataManager || so.IsDataEnterer) 
			{
				return true;
			} 
			else 
			{
				return false;
			}
		}

		protected bool ShowUserLink() 
		{	
			if (so.IsAdmin || so.IsDataManager) 
			{
				return true;
			} 
			else 
			{
				return false;
			}
		}

		protected bool ShowReportsLink() 
		{
			if (so.HighestOutputPrivilege > 0) 
			{
				return true;
			}
			else 
			{
				return false;
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			// Read before the base OnInit so that so is set before the Load handlers run.
			this.so = (ResinSession) Session["obj"];	
		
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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
