using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Resin.manager {
	/// <summary>
	/// Summary description for home.
	/// </summary>
	public class home : Resin.ResinPage {

		/// <summary>
		/// Has no effect on first load or postback.
		/// </summary>
		protected virtual void Page_Load(object sender, System.EventArgs e) {

			if(!IsPostBack) {

			}

		}

		/// <summary>
		/// Has an empty body; OnInit calls it before the designer wiring.
		/// </summary>
		private void MyIntialize() {
		}
		

		#region Web Form Designer generated code

		/// <summary>
		/// MyIntialize runs before InitializeComponent and base.OnInit, so nothing it does can rely
		/// on the Load handler being attached.
		/// </summary>
		protected override void OnInit(EventArgs e) {
			MyIntialize();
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
		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

	}
}
