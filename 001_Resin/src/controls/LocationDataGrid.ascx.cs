using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.Common;

namespace Resin.controls
{
	/// <summary>
	/// Wraps one DataGrid and exposes it through dg, so the hosting page can configure and bind it.
	/// </summary>
	public abstract class LocationDataGrid : System.Web.UI.UserControl
	{
		#region Controls

		protected System.Web.UI.WebControls.DataGrid _dg;

		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		public DataGrid dg
		{
			get { return _dg; }
		}

		override protected void OnInit(EventArgs e)
		{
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
	}
}
