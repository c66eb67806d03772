/*
 * Data entry home page whose own load handler does no work on any request.
 */
using System;

namespace Resin.dataentry
{
	public class home : ResinPage
	{
		protected virtual void Page_Load(object sender, System.EventArgs e)
		{
			if(IsPostBack)
				return;
		}

		override protected void OnInit(EventArgs e)
		{
			// Hooks Page_Load to Load before the base page initializes.
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
