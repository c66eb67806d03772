/*
 * Collects the parameters for the inventory aggregate reports: resource types and counties through
 * two double-list controls, plus an optional radius around a city and an optional radius around a
 * latitude/longitude point. On the first request it fills the lists from the database through the
 * host page's connection, and it hides the radius panel when the redirect parameter mentions
 * PerCapita. On submit it adds server-side validators for the radius groups (only while that panel
 * is visible) and runs page validation. If validation passes and the user may reach the posted
 * redirect target, it transfers there. Host pages read the public controls directly after submit.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Security.Principal;

namespace Resin.analysis
{
	public class InventoryAggregateParameterControl : System.Web.UI.UserControl
	{

		protected System.Web.UI.WebControls.Panel radiusPanel;
		protected System.Web.UI.WebControls.ValidationSummary valSum;

		public System.Web.UI.WebControls.Button submitButton;
		protected System.Web.UI.WebControls.Button cancelButton;
		public System.Web.UI.WebControls.TextBox distance;
		protected System.Web.UI.WebControls.RangeValidator distanceRangeVal;
		public Jalsano.Web.UI.WebControls.DoubleList resourceTypeDoubleList;
		public Jalsano.Web.UI.WebControls.DoubleList countyDoubleList;
		public System.Web.UI.WebControls.ListBox cityId;
		protected System.Web.UI.HtmlControls.HtmlInputHidden cityName;
		public System.Web.UI.WebControls.TextBox distance2;
		protected System.Web.UI.WebControls.RangeValidator Rangevalidator1;
		protected System.Web.UI.WebControls.RangeValidator latRangeVal;
		public System.Web.UI.WebControls.TextBox lat;
		protected System.Web.UI.WebControls.RangeValidator longRangeVal;
		public System.Web.UI.WebControls.TextBox longitude;
		/// <summary>
		/// Replaced by a new SqlCommand in each populate method; its connection is the host page's,
		/// so the control only works inside a ResinPage.
		/// </summary>
		protected System.Data.SqlClient.SqlCommand com;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				// Request.Params also searches cookies and server variables, and the match is
				// case-insensitive anywhere in the value, so
				// redirect=InventoryAggregatePerCapita.aspx hides the panel.
				if (Request.Params["redirect"] != null && Regex.IsMatch(Request.Params["redirect"], "PerCapita", RegexOptions.IgnoreCase))
				{
					radiusPanel.Visible = false;
				}
				// The lists are queried only on the first request; postbacks do not requery them.
				PopulateLists();
			}
		}

		private void PopulateResourceTypeList()
		{
			PopulateResourceTypeList(null);
		}

		private void PopulateResourceTypeList(string likeString)
		{
			com = new SqlCommand();
			com.Connection = ((ResinPage)this.Page).conn;
			com.CommandText = "SELECT id, name FROM ResourceType ";
			if (likeString != null && likeString != string.Empty)
			{
				com.CommandText += " WHERE name LIKE '%' + @likeString + '%'";
				com.Parameters.Add("@likeString", likeString);
			}
			com.CommandText += " order by name";
			// The connection is opened here when needed and closed after binding, so it is closed
			// when this returns.
			if (com.Connection.State != ConnectionState.Open)
				com.Connection.Open();
			SqlDataReader myReader = com.ExecuteReader();
			resourceTypeDoubleList.AvailableListBox.DataSource = myReader;
			resourceTypeDoubleList.AvailableListBox.DataTextField = "name";
			resourceTypeDoubleList.AvailableListBox.DataValueField = "id";
			resourceTypeDoubleList.AvailableListBox.DataBind();
			com.Connection.Close();

		}

		private void PopulateLists()
		{
			PopulateResourceTypeList();

			com = new SqlCommand();
			com.Connection = ((ResinPage)Page).conn;
			// Two result sets in one batch: the reader is bound to counties first, then NextResult
			// moves it to cities, so this order must match the binding order below.
			com.CommandText = " SELECT id, name FROM County order by name; SELECT id, name FROM City order by name";
			if (com.Connection.State != ConnectionState.Open)
				com.Connection.Open();
			SqlDataReader myReader = com.ExecuteReader();
			countyDoubleList.AvailableListBox.DataSource = myReader;
			countyDoubleList.AvailableListBox.DataTextField = "name";
			countyDoubleList.AvailableListBox.DataValueField = "id";
			countyDoubleList.AvailableListBox.DataBind();
			myReader.NextResult();
			cityId.DataSource = myReader;
			cityId.DataTextField = "name";
			cityId.DataValueField = "id";
			cityId.DataBind();
			myReader.Close();
			com.Connection.Close();
			// Inserted after DataBind because binding replaces the items; its empty value is what
			// RadiusFromCityVal and RadiusIsDefined treat as no city chosen.
			cityId.Items.Insert(0, new ListItem("-- Please select --", string.Empty));
		}

		/// <summary>
		/// Hiding the panel also stops submitButton_Click from adding the radius validators.
		/// </summary>
		public bool ShowRadiusPanel { set { radiusPanel.Visible = value; } get { return radiusPanel.Visible; } }


		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			Response.Redirect(Application["appPath"] + "common/Reports.aspx");
		}

		private void submitButton_Click(object sender, System.EventArgs e)
		{

			// Validators added at runtime are not kept across requests, so they are created on
			// every submit and only while the radius fields are shown.
			if (radiusPanel.Visible)
			{
				CustomValidator radiusCustVal = new CustomValidator();
				radiusCustVal.ErrorMessage = "Under 'Radius from City/Town' either both fields must be filled in or both must be left blank.";
				radiusCustVal.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(RadiusFromCityVal);
				this.Page.Validators.Add(radiusCustVal);

				CustomValidator radius2CustVal = new CustomValidator();
				radius2CustVal.ErrorMessage = "Under 'Radius from Point' either all three fields must be filled in or all three must be left blank.";
				radius2CustVal.ServerValidate += new System.Web.UI.WebControls.ServerValidateEventHandler(RadiusFromPointVal);
				this.Page.Validators.Add(radius2CustVal);
			}

			// Runs after the custom validators are added so they take part, together with the
			// declared range validators.
			Page.Validate();

			if (Page.IsValid)
			{
				//redirect appropriately
				if (Request.Form["redirect"] != null && Request.Form["redirect"] != string.Empty
					&& IsAccessibleTarget(Request.Form["redirect"]))
				{
					// Only reached when a target is posted and the user is authorised for it;
					// otherwise the request goes on and any other click handler on the host page
					// runs.
					Server.Transfer(Request.Form["redirect"]);

				}

			}
			else
			{
				valSum.Visible = true;
			}
		}

		/// <summary>
		/// The query string is dropped and the path is resolved against the executing file:
		/// "Report.aspx?x=1" posted from /analysis/A.aspx is checked as /analysis/Report.aspx. With
		/// no user, an anonymous principal with an empty name is checked.
		/// </summary>
		private bool IsAccessibleTarget(string target)
		{
			string path = target.Split('?')[0];
			string virtualPath = VirtualPathUtility.Combine(Request.CurrentExecutionFilePath, path);
			IPrincipal user = Page.User ?? new GenericPrincipal(new GenericIdentity(string.Empty), new string[0]);
			return UrlAuthorizationModule.CheckUrlAccessForPrincipal(virtualPath, user, Request.HttpMethod);
		}

		/// <summary>
		/// Regex.IsMatch looks for the pattern anywhere in the trimmed text, so any distance
		/// containing a digit passes, e.g. "12.5" or "5 km".
		/// </summary>
		public bool RadiusIsDefined()
		{
			if(cityId.SelectedValue != null
				&& cityId.SelectedValue.Trim() != string.Empty
				&& distance.Text != null
				&& Regex.IsMatch(distance.Text.Trim(), @"[0-9][0-9]*.?[0-9]*"))
				return true;
			return false;
		}

		/// <summary>
		/// Same digit test as RadiusIsDefined, applied to all three point fields; one failure
		/// returns false.
		/// </summary>
		public bool Radius2IsDefined()
		{
            if (lat.Text != null
                    && Regex.IsMatch(lat.Text.Trim(), @"[0-9][0-9]*.?[0-9]*")
                    && longitude.Text != null
                    && Regex.IsMatch(longitude.Text.Trim(), @"[0-9][0-9]*.?[0-9]*")
                    && distance2.Text != null
                    && Regex.IsMatch(distance2.Text.Trim(), @"[0-9][0-9]*.?[0-9]*"))
                return true;
            return false;
		}

		/// <summary>
		/// Fails only when exactly one of distance and city is filled; distance "10" with the
		/// placeholder city gives IsValid false. The text is not trimmed, so a single space counts
		/// as filled.
		/// </summary>
		public void RadiusFromCityVal(Object source, System.Web.UI.WebControls.ServerValidateEventArgs e)
		{
			if (this.distance.Text != string.Empty || cityId.SelectedValue != string.Empty)
			{
				if (this.distance.Text == string.Empty || cityId.SelectedValue == string.Empty)
				{
					e.IsValid = false;
				}
			}
		}

		/// <summary>
		/// Fails when one or two of the three fields are filled: latitude and longitude without
		/// distance2 is invalid, while all blank or all filled passes.
		/// </summary>
		public void RadiusFromPointVal(Object source, System.Web.UI.WebControls.ServerValidateEventArgs e)
		{
			if (this.lat.Text != string.Empty || this.longitude.Text != string.Empty || this.distance2.Text != string.Empty)
			{
				if (this.lat.Text == string.Empty || this.longitude.Text == string.Empty || this.distance2.Text == string.Empty)
				{
					e.IsValid = false;
				}
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			submitButton.Click += new System.EventHandler(this.submitButton_Click);
			cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// Typing in the available-list filter requeries the resource types with that text.
			resourceTypeDoubleList.AvailableFilterTextBox.TextChanged += new System.EventHandler(this.AvailableFilterTextBox_TextChanged);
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

		#region event handlers
		/// <summary>
		/// The rebind replaces the available items, so RemoveDuplicateListItems and
		/// AddEmptyListItem must run after it, with the chosen list passed to the first.
		/// </summary>
		private void AvailableFilterTextBox_TextChanged(object sender, System.EventArgs e)
		{
			PopulateResourceTypeList(((TextBox)sender).Text.Trim());
			resourceTypeDoubleList.RemoveDuplicateListItems(resourceTypeDoubleList.AvailableListBox, resourceTypeDoubleList.ChosenListBox);
			resourceTypeDoubleList.AddEmptyListItem(resourceTypeDoubleList.AvailableListBox);
		}

		#endregion
	}
}
