/*
 * User control that keeps a report title in a private field for callers to set and read through
 * ReportTitle; the title stays null until assigned, and Load does nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Resin
{
	public abstract class reportHeader : System.Web.UI.UserControl
	{
		private string reportTitle;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		// Property(s)
	
		public string ReportTitle
		{
			get {return reportTitle;}
			set {reportTitle = value;} 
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
