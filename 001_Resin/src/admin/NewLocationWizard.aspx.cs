/*
 * Walks an administrator through a three-step form that adds a location, the organization that
 * enters and owns its data, and a user with input and output roles. The step number lives in
 * ViewState["currentPanel"]: 0 shows the location panel, 1 the organization panel and 2 the user
 * panel, and only one panel is visible at a time. The continue button validates the page and moves
 * forward; at step 2 it runs submitButton_Click, which writes every row in one serializable
 * transaction. A coordinate lookup, started by the zip list or the coordinates button, fills
 * latitude and longitude from the ZipCode table or from the address-finder web service. The shared
 * com and dr fields carry each query, so methods must not run their readers at the same time.
 */
namespace Resin.admin
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using Jalsano.Media;
	using Jalsano.Utilities;
	using System.Data.SqlClient;
	using Jalsano.Data.SqlClient;
	using System.Text;
	using System.Security.Cryptography;
	using Resin.ArcWeb_Authentication;
	using Resin.ArcWeb_AddressFinder;

	/// <summary>
	/// Wizard page that adds a location, its organization and a user.
	/// </summary>
	public class NewLocationWizard : ResinAdminPage
	{
		protected System.Web.UI.WebControls.Label actionLabel;
		protected System.Web.UI.WebControls.ValidationSummary valSum;
		protected System.Web.UI.WebControls.TextBox name;
		protected System.Web.UI.WebControls.ListBox locationTypeId;
		protected System.Web.UI.WebControls.TextBox address;
		protected System.Web.UI.WebControls.ListBox cityId;
		protected System.Web.UI.WebControls.ListBox stateId;
		protected System.Web.UI.WebControls.ListBox zipCode;
		protected System.Web.UI.WebControls.ListBox countyId;
		protected System.Web.UI.WebControls.TextBox latitude;
		protected System.Web.UI.WebControls.TextBox longitude;
		protected System.Web.UI.WebControls.TextBox contactName;
		protected System.Web.UI.WebControls.TextBox contactPhoneNumber;
		protected System.Web.UI.WebControls.TextBox contactFaxNumber;
		protected System.Web.UI.WebControls.TextBox contactEmail;
		protected System.Web.UI.WebControls.ListBox isActive;
		protected System.Web.UI.HtmlControls.HtmlInputHidden id;

		// user
		protected System.Web.UI.WebControls.Panel existingOrgPanel;
		protected System.Web.UI.WebControls.TextBox newOrganzationName;
		protected System.Web.UI.WebControls.Panel newOrgPanel;
		protected System.Web.UI.WebControls.TextBox username;
		protected System.Web.UI.WebControls.RequiredFieldValidator nameReqVal;
		protected System.Web.UI.WebControls.TextBox email;
		protected System.Web.UI.WebControls.RegularExpressionValidator emailRegVal;
		protected System.Web.UI.WebControls.TextBox telephone;
		protected System.Web.UI.WebControls.TextBox fax;
		protected System.Web.UI.WebControls.TextBox mailingAddress;
		protected System.Web.UI.WebControls.TextBox mailingAddress2;
		protected System.Web.UI.WebControls.TextBox mailingCity;
		protected System.Web.UI.WebControls.TextBox mailingState;
		protected System.Web.UI.WebControls.TextBox mailingZip;
		protected System.Web.UI.WebControls.TextBox credName;
		protected System.Web.UI.WebControls.RequiredFieldValidator credNameReqVal;
		protected System.Web.UI.WebControls.TextBox credPass;
		protected System.Web.UI.WebControls.CompareValidator credPassCompVal;
		protected System.Web.UI.WebControls.Label passwordMessage;
		protected System.Web.UI.WebControls.TextBox credPass2;
		protected System.Web.UI.WebControls.CompareValidator credPass2CompVal;
		protected System.Web.UI.WebControls.ListBox existingOrganizationId;
		protected System.Web.UI.WebControls.ListBox roleId;
		protected System.Web.UI.WebControls.ListBox outputRoleId;

		protected System.Web.UI.HtmlControls.HtmlInputHidden userId;
		protected System.Web.UI.WebControls.Button getCoordsButton;

		/// <summary>
		/// Reused by every query method in this page; each method replaces it and closes the reader
		/// before the next query.
		/// </summary>
		SqlDataReader dr;
		protected System.Web.UI.WebControls.LinkButton toggleOrgPanel;
		SqlCommand com;
		/// <summary>
		/// Link text that offers the hidden choice: this one is shown while the new-organization
		/// panel is visible, toggleOrgPanelText2 while the existing-organization list is.
		/// </summary>
		protected string toggleOrgPanelText1 = "or choose an existing organization";

		protected System.Web.UI.HtmlControls.HtmlInputHidden coordFlag;
		protected System.Web.UI.WebControls.RegularExpressionValidator existingOrganizationIdRegVal;
		protected System.Web.UI.WebControls.RequiredFieldValidator newOrganzationNameReqVal;
		protected System.Web.UI.WebControls.TextBox locationName;
		protected System.Web.UI.WebControls.Panel locationPanel;
		protected System.Web.UI.WebControls.Panel orgPanel;
		protected System.Web.UI.WebControls.Panel userPanel;
		protected System.Web.UI.WebControls.Panel thanksPanel;
		protected System.Web.UI.WebControls.Button continueButton;
		protected System.Web.UI.WebControls.Button backButton;
		protected System.Web.UI.WebControls.Button cancelButton;
		protected System.Web.UI.WebControls.RequiredFieldValidator locationNameReqVal;
		protected System.Web.UI.WebControls.RequiredFieldValidator locationTypeIdReqVal;
		protected System.Web.UI.WebControls.RequiredFieldValidator Requiredfieldvalidator1;
		protected System.Web.UI.WebControls.RequiredFieldValidator credPassReqVal;
		protected System.Web.UI.WebControls.Label thanksMessageLabel;
		protected string toggleOrgPanelText2 = "or add a new organization";

		// Some pages need to prevent multiple calls to GetCoords, so we use this flag
		private bool alreadyGotCoords = false;

		// Default construcor
		public NewLocationWizard(){}

		///<summary>
		/// Page_Load.
		///</summary>
		protected virtual void Page_Load(object sender, System.EventArgs e) 
		{
			// Lists are bound only on the first request; on postbacks their items come back from
			// view state, so the user's selections are kept.
			if (!IsPostBack) 
			{
				// The wizard starts on the location step.
				ViewState["currentPanel"] = 0;

				BindLists();
			}
		}

		// For binding the lookup lists
		private void BindLists()
		{
			// Fills every lookup list from its table over the page's conn, closing each reader
			// before the next query because one command and connection are shared.
			com = new SqlCommand();
			com.Connection = conn;
			if (conn.State != ConnectionState.Open)
				conn.Open();

			com.CommandText = "select id, name from LocationType";

			dr = com.ExecuteReader();
			locationTypeId.DataSource = dr;
			locationTypeId.DataValueField = "id";
			locationTypeId.DataTextField = "name";
			locationTypeId.DataBind();
			// The blank first item with value "" stands for no choice.
			locationTypeId.Items.Insert(0, new ListItem("", ""));
			dr.Close();

			com.CommandText = "select id, name from Organization order by name";

			dr = com.ExecuteReader();
			existingOrganizationId.DataSource = dr;
			existingOrganizationId.DataValueField = "id";
			existingOrganizationId.DataTextField = "name";
			existingOrganizationId.DataBind();
			// The placeholder has value "", so leaving it selected submits no organization id.
			existingOrganizationId.Items.Insert(0, new ListItem("-- please select --", ""));
			dr.Close();

			com.CommandText = "select id, name from City order by name";

			dr = com.ExecuteReader();
			cityId.DataSource = dr;
			cityId.DataValueField = "id";
			cityId.DataTextField = "name";
			cityId.DataBind();
			cityId.Items.Insert(0, new ListItem("", ""));

			dr.Close();

			com.CommandText = "select id, name from State order by name";

			dr = com.ExecuteReader();
			stateId.DataSource = dr;
			stateId.DataValueField = "id";
			stateId.DataTextField = "name";
			stateId.DataBind();
			stateId.Items.Insert(0, new ListItem("", ""));

			dr.Close();

			com.CommandText = "select id, name from County order by name";

			dr = com.ExecuteReader();
			countyId.DataSource = dr;
			countyId.DataValueField = "id";
			countyId.DataTextField = "name";
			countyId.DataBind();
			countyId.Items.Insert(0, new ListItem("", ""));

			dr.Close();

			com.CommandText = "select code from ZipCode order by code";

			dr = com.ExecuteReader();
			zipCode.DataSource = dr;
			zipCode.DataValueField = "code";
			zipCode.DataTextField = "code";
			zipCode.DataBind();
			zipCode.Items.Insert(0, new ListItem("", ""));
			// The blank entry is chosen, as a browser shows it, so an untouched list posts no change.
			zipCode.SelectedIndex = 0;

			dr.Close();

			// One batch returns two result sets, input roles then output roles, each ordered from
			// highest to lowest privilegeLevel.
			com.CommandText =
				" \r\n\t\t\t\t\tSELECT * FROM Role WHERE type = 'input' ORDER BY privilegeLevel DESC ;\r\n\t\t\t\t\tSELECT * FROM Role WHERE type = 'output' ORDER BY privilegeLevel DESC ;";
			com.Connection = conn;
			if (conn.State != ConnectionState.Open)
				conn.Open();

			dr = com.ExecuteReader();
			roleId.DataSource = dr;
			roleId.DataTextField = "name";
			roleId.DataValueField = "id";
			roleId.DataBind();
			// Because of the DESC ordering, the last item is the role with the lowest privilege;
			// with no rows, Count-1 is -1, which clears the selection.
			roleId.SelectedIndex = roleId.Items.Count-1;
			// Moves the same reader to the second result set, the output roles.
			dr.NextResult();
			outputRoleId.DataSource = dr;
			outputRoleId.DataTextField = "name";
			outputRoleId.DataValueField = "id";
			outputRoleId.DataBind();
			outputRoleId.SelectedIndex = outputRoleId.Items.Count-1;

			dr.Close();
			// The connection is closed here; later handlers open it again when they need it.
			conn.Close();
		}

		protected override void OnInit( EventArgs e )
		{
			// Event handlers are wired before base.OnInit so they are attached before Load and the
			// postback events fire.
			InitializeComponent();
			// Both the button and a change of zip code run GetCoords; alreadyGotCoords keeps the
			// lookup to one per request when both fire in the same postback.
			getCoordsButton.Click += new EventHandler( GetCoords );
			base.OnInit(e);
		}

		///<summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		///</summary>
		private void InitializeComponent()
		{
			zipCode.SelectedIndexChanged += new EventHandler( GetCoords );
			toggleOrgPanel.Click += new EventHandler(toggleOrgPanel_Click);
			continueButton.Click += new EventHandler(continueButton_Click);
			backButton.Click += new EventHandler(backButton_Click);
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void toggleOrgPanel_Click(object sender, System.EventArgs e)
		{
			// Swaps which organization input is shown; submitButton_Click later uses
			// newOrgPanel.Visible to decide between creating and reusing an organization.
			if (newOrgPanel.Visible)
			{
				newOrgPanel.Visible = false;
				existingOrgPanel.Visible = true;
				toggleOrgPanel.Text = toggleOrgPanelText2;
			}
			else
			{
				newOrgPanel.Visible = true;
				existingOrgPanel.Visible = false;
				toggleOrgPanel.Text = toggleOrgPanelText1;
			}
		}

		private void submitButton_Click(object sender, System.EventArgs e)
		{
			// Commence with the longest sql transaction ever...
			com = new SqlCommand();
			com.Connection = conn;
			if (com.Connection.State != ConnectionState.Open)
				com.Connection.Open();
			// All inserts below share this named transaction, so a failure in any step undoes the
			// organization, location, user and role rows together.
			SqlTransaction trans = conn.BeginTransaction(IsolationLevel.Serializable, "trans");
			com.Transaction = trans;
			try
			{
				// Visible returns false while a parent is hidden, and the organization panel is
				// hidden at the user step; showing it briefly lets newOrgPanel.Visible report its
				// own setting.
				orgPanel.Visible = true;
				// get new org id
				long newOrganizationId;
				if (newOrgPanel.Visible)
				{
					// The insert and the identity read run in one batch, so the output parameter
					// returns the id of the organization just added.
					com.CommandText += "INSERT INTO Organization (name, isDataEnterer, isResourceOwner) VALUES (@orgName, 1, 1);" +
						"SET @IDENTITY = @@IDENTITY";
					com.Parameters.Add("@orgName", newOrganzationName.Text);
					SqlParameter param = new SqlParameter("@IDENTITY", null);
					param.SqlDbType = SqlDbType.BigInt;
					param.Direction = ParameterDirection.Output;
					com.Parameters.Add(param);

					com.ExecuteNonQuery();
					// The output parameter is declared BigInt, so its value unboxes as long.
					newOrganizationId = (long)com.Parameters["@IDENTITY"].Value;
				}
				else
				{
					// The placeholder's empty value makes int.Parse throw; the catch below rolls
					// back and shows the message.
					newOrganizationId = int.Parse(existingOrganizationId.SelectedValue);
				}
				orgPanel.Visible = false;

				// insert new location
				// load connection
				SqlConnection conn2 = new SqlConnection( System.Configuration.ConfigurationSettings.AppSettings["connString"] );

				// get data table of schema and data from database
				DataTable dt = SqlClientUtils.GetSchemaTable("Location", conn2, false);
				dt.TableName = "Location";

				// create a insert sql statement from dt
				com = SqlClientUtils.CreateInsertCommand(dt);

				// attach transaction from above
				com.Transaction = trans;

				// attach the open connection to this command
				com.Connection = conn;

				// set special fields
				com.Parameters["@name"].Value = locationName.Text;
				// The chosen organization becomes both the data enterer and the resource owner of
				// the new location.
				com.Parameters["@dataEntryOrganizationId"].Value = newOrganizationId;
				com.Parameters["@resourceOwnerOrganizationId"].Value = newOrganizationId;

				// create parameters and set its values
				SqlClientUtils.BindParameters( com.Parameters, locationPanel.Controls );

				// execute
				com.ExecuteNonQuery();

				// insert new user
				// get data table of schema and data from database
				dt = SqlClientUtils.GetSchemaTable("User", conn2, true);
				dt.TableName = "User";
				// create a insert sql statement from dt
				string[] skipCols = {"isActiveRecord", "usesDemoData", ""};
				// Listed columns are left out of the generated insert.
				com = SqlClientUtils.CreateInsertCommand(dt, skipCols);
				// attach transaction from above
				com.Transaction = trans;

				// attach the open connection to this command
				com.Connection = conn;

				// set special fields
				com.Parameters["@name"].Value = username.Text;
				com.Parameters["@organizationId"].Value = newOrganizationId;
				// Stores the posted password as an MD5 hash of its UTF-16 bytes, written by
				// BitConverter as dash-separated hex: 16 bytes give 32 hex digits plus 15 dashes,
				// 47 characters.
				com.Parameters["@credPass"].Value = BitConverter.ToString(new MD5CryptoServiceProvider().ComputeHash(new UnicodeEncoding().GetBytes(Request.Form["credPass"])));
  
				// create parameters and set its values
				SqlClientUtils.BindParameters( com.Parameters, Request.Form );

				SqlParameter param2 = new SqlParameter("@IDENTITY", null);
				param2.SqlDbType = SqlDbType.BigInt;
				param2.Direction = ParameterDirection.Output;
				com.Parameters.Add(param2);
			
				// Appended to the generated insert so the same execution returns the new user's
				// id.
				com.CommandText += "SET @IDENTITY = @@IDENTITY;";
				// execute
				com.ExecuteNonQuery();
				// get new user
				long newUserId = (long)com.Parameters["@IDENTITY"].Value;
			
			
				// create new roles
				com = new SqlCommand();
				com.Connection = conn;
				com.Transaction = trans;
				// Gives the user every input role whose privilegeLevel is at or below that of the
				// chosen role: with input levels 1, 2 and 3 and a chosen level of 2, the user gets
				// the roles with levels 1 and 2.
				com.CommandText += "INSERT INTO XrefUserRole (roleId, userId)" 
					+ "\r\n\t\t\t\t\t\t\t\t\t\tSELECT id, " 
					+ newUserId.ToString() 
					+ @" as userId 
									FROM Role 
									WHERE privilegeLevel <= (
										SELECT privilegeLevel
										FROM Role
										WHERE type = 'input'
										AND id = @roleId
									)
									AND type = 'input';";
				com.CommandText += "INSERT INTO XrefUserRole (roleId, userId)" 
					+ "\r\n\t\t\t\t\t\t\t\t\tSELECT id, "
					+ newUserId.ToString() 
					+ @" as userId 
									FROM Role 
									WHERE privilegeLevel <= (
										SELECT privilegeLevel
										FROM Role
										WHERE type = 'output'
										AND id = @outputRoleId
									)
									AND type = 'output';";
				// If an id does not belong to a role of the matching type, the subquery yields
				// NULL, the comparison is never true, and no role of that type is added.
				com.Parameters.Add("@roleId", roleId.SelectedValue);
				com.Parameters.Add("@outputRoleId", outputRoleId.SelectedValue);
				// This command carries the shared transaction, so committing through it commits
				// every insert above.
				com.ExecuteNonQuery();
				
				// commit transaction
				com.Transaction.Commit();
			}
			catch (Exception ex)
			{
				try 
				{
					// Rolls back by the name given at BeginTransaction.
					com.Transaction.Rollback("trans");
				}
				catch (Exception ex2)
				{
					// display error as a non-fatal validation error based on the CustomValidator control
					CustomValidator custVal = new CustomValidator();
					custVal.ErrorMessage = "Error occured while performing rollback: " + ex2.Message;
					custVal.IsValid = false;
					// A CustomValidator marked invalid and added to Validators lets the page's
					// validation summary show this message.
					Validators.Add(custVal);
				
				} 
				// display error as a non-fatal validation error based on the CustomValidator control
				CustomValidator cust = new CustomValidator();
				cust.ErrorMessage = "Error occured while inserting data: " + ex.Message;
				cust.IsValid = false;
				// The original failure is reported even when the rollback succeeded.
				Validators.Add(cust);

				// nothing was saved: the user step stays, with the error
				conn.Close();
				orgPanel.Visible = false;
				return;
			}

			// close connection
			conn.Close();

			// On success the user step gives way to the thanks panel and the navigation buttons
			// are hidden, ending the wizard.
			userPanel.Visible = false;
			thanksPanel.Visible = true;

			orgPanel.Visible = true;

			// orgPanel is shown briefly again, for the same reason as above, so this check sees
			// the inner panel's own setting; the label text changes only when a new organization
			// was created.
			if (newOrgPanel.Visible)
			{
				thanksMessageLabel.Text = "Your new location, organization, and user have been added.";
			}

			orgPanel.Visible = false;


			continueButton.Visible = false;
			backButton.Visible = false;

			continueButton.Visible = false;
		}

		private void continueButton_Click(object sender, System.EventArgs e)
		{
			// Runs every validator on the page before moving, so a step cannot be left with
			// invalid fields.
			this.Validate();
			if (!IsValid)
			{
				valSum.Visible = true;
				return;
			}

			// ViewState holds the step as a boxed int; converting through ToString and int.Parse
			// gives the current step number.
			switch (int.Parse(ViewState["currentPanel"].ToString()))
			{
				case 0:
					ViewState["currentPanel"] = 1;
					locationPanel.Visible = false;
					orgPanel.Visible = true;
					backButton.Enabled = true;
					break;
				case 1:
					ViewState["currentPanel"] = 2;
					orgPanel.Visible = false;
					userPanel.Visible = true;
					// At the last step the continue button submits, so its text becomes "save".
					continueButton.Text = "save";
					break;
				case 2:
					// Step 2 stays the current step; on failure the user panel remains shown with
					// the errors.
					submitButton_Click(sender, e);
					break;
				default:
					break;
			}
		}

		private void backButton_Click(object sender, System.EventArgs e)
		{
			// Reverses continueButton_Click; at step 0 nothing happens because the back button is
			// disabled there.
			switch (int.Parse(ViewState["currentPanel"].ToString()))
			{
				case 1:
					ViewState["currentPanel"] = 0;
					orgPanel.Visible = false;
					locationPanel.Visible = true;
					backButton.Enabled = false;
					break;
				case 2:
					ViewState["currentPanel"] = 1;
					continueButton.Text = "continue >";
					userPanel.Visible = false;
					orgPanel.Visible = true;
					break;
				default:
					break;
			}
		}

		///<summary>
		/// Gets coordinates for this location based on its zip code.
		///</summary>
		private void GetCoords( object sender, EventArgs e )
		{
			// The flag is an instance field, so it resets with each request's new page object.
			if ( alreadyGotCoords ) return;
			// EsriObject.UseEsri picks the address-finder web service; otherwise only the ZipCode
			// table is used.
			if ( EsriObject.UseEsri ) GetCoordsFromEsri( sender, e );
			else GetCoordsByZip( sender, e );

			alreadyGotCoords = true;
		}

		protected void GetCoordsByZip( object sender, EventArgs e )
		{
			// check for required fields
			if (zipCode.SelectedItem.Text.Trim().Length == 0)
			{
				// We have to use a trick here, adding a CustomValidator to the page, in order
				// to get a required field validator to give errors for a DropDownList.
				CustomValidator requiredZipValidator = new CustomValidator();
				// The handler always fails, so calling Validate marks this validator invalid and
				// the summary shows its message.
				requiredZipValidator.ServerValidate +=new ServerValidateEventHandler(val_ServerValidate);
				requiredZipValidator.ErrorMessage = "Please provide a Zip code.";
				this.Page.Validators.Add( requiredZipValidator );
				requiredZipValidator.Validate();

				if (!requiredZipValidator.IsValid)
				{

					this.valSum.HeaderText = "Cannot search for coordinates:";
					this.valSum.Visible = true;
					return;
				}
			}

			// Reads the stored latitude and longitude of the selected zip code, at most one row.
			dr = SelectCoordsByZip();
			if ( dr.Read() ) 
			{
				this.latitude.Text = dr.GetValue(dr.GetOrdinal("latitude")).ToString();
				this.longitude.Text = dr.GetValue(dr.GetOrdinal("longitude")).ToString();
			} 
			else 
			{
				string message = "The system could not find coordinates for this Zip code.";
				// With no stored coordinates the fields keep their values and the browser shows an
				// alert.
				RegisterClientAlertScriptBlock( "noMatch", message );
			}
			dr.Close();
		}

		private void GetCoordsFromEsri( object sender, EventArgs e )
		{
			// check for required fields
			if ( address.Text.Trim().Length == 0 || ( zipCode.SelectedItem.Text.Trim().Length == 0 && ( cityId.SelectedItem.Text.Trim().Length == 0 || stateId.SelectedItem.Text.Trim().Length == 0 ) ) )
			{
				// We have to use a trick here, adding a CustomValidator to the page, in order
				// to get a required field validator to give errors in this function and on client side.
				CustomValidator requiredAddressValidator = new CustomValidator();
				// The search needs a street plus either a zip code or both a city and a state; for
				// example a street and a city with no state or zip fails this check.
				requiredAddressValidator.ServerValidate +=new ServerValidateEventHandler(val_ServerValidate);
				requiredAddressValidator.ErrorMessage = "Please provide a street address and choose either a zip code or both a city and a state.";
				this.Page.Validators.Add( requiredAddressValidator );
				requiredAddressValidator.Validate();

				if (!requiredAddressValidator.IsValid)
				{

					this.valSum.HeaderText = "Cannot search for coordinates:";
					this.valSum.Visible = true;
					return;
				}
			}

			// Get token
			Authentication authn = new Authentication();
			// A fresh token is requested on every lookup and passed with the search.
			string token = authn.getToken( EsriObject.Username, EsriObject.Password );

			// Authenticate
			AddressFinder ai = new AddressFinder();
			Address aa = new Address();
			aa.street = address.Text;
			aa.city = cityId.SelectedItem.Text;
			aa.state_prov = stateId.SelectedItem.Text;
			// The selected zip code is sent as the address zone; an empty zip sends empty text.
			aa.zone = zipCode.SelectedItem.Text;

			AddressFinderOptions options = new AddressFinderOptions();
			// Names the street data set that the address search queries.
			options.dataSource = "GDT.Streets.US";

			LocationInfo info = ai.findAddress( aa, options, token );
			
			// Only a single unambiguous candidate is offered for confirmation; no candidates or
			// several fall through to the zip-code fallback.
			if( info.candidates != null && info.candidates.Length == 1 )
			{
				// Four arguments for confirmaddress: the entered address with lines separated by
				// \n, the candidate's description with commas turned into line breaks, and the
				// candidate point's x and y; text is JavaScript-escaped so quotes cannot end the
				// script strings.
				object[] aa1 = { HttpUtility.JavaScriptStringEncode(this.address.Text) + @"\n" + HttpUtility.JavaScriptStringEncode(this.cityId.SelectedItem.Text) + @"\n" + HttpUtility.JavaScriptStringEncode(this.stateId.SelectedItem.Text) + " " + HttpUtility.JavaScriptStringEncode(this.zipCode.SelectedItem.Text), HttpUtility.JavaScriptStringEncode(info.candidates[0].description1).Replace(",", @"\n").Trim(), info.candidates[0].point.x, info.candidates[0].point.y };
				// A startup script runs after the page loads, so the confirmation appears when the
				// response reaches the browser.
				RegisterStartupScript("callConfirmMethod", string.Format("<script>confirmaddress('{0}', '{1}', '{2}', '{3}');</script>", aa1));
			}
			else
			{
				// can't find address
				string message  = "No matching address could be found.";
				// Without a zip code there is no fallback, so the message only suggests adding
				// one.
				if (aa.zone.Trim().Length == 0)
				{
					// didn't have zip code - could have been a factor
					message += " Providing a Zip code may solve the problem.";
					RegisterClientAlertScriptBlock( "noMatch", message );
				} 
				else
				{
					// had zip code - check for coordinates
					dr = SelectCoordsByZip();
					if ( dr.Read() ) 
					{
						// The zip-code coordinates are filled in on the server; the confirm below
						// clears both fields in the browser if the user declines them.
						message += "The system will use the coordinates for this Zip codes.";
						this.latitude.Text = dr.GetValue(dr.GetOrdinal("latitude")).ToString();
						this.longitude.Text = dr.GetValue(dr.GetOrdinal("longitude")).ToString();

						// give them a chance to try again
						RegisterStartupScript("confirmZip", @"
						<script language='javascript'>
						<!--
							if (! confirm('" + message + @"') )
							{
								document.forms[0].latitude.value = '';
								document.forms[0].longitude.value = '';
							}
						//-->
						</script>
					");
								

					}
					else 
					{
						// Neither the address nor the zip code gave coordinates, so the fields are
						// left unchanged.
						message += " Also, the system could not find coordinates for this Zip code.";
						RegisterClientAlertScriptBlock( "noMatch", message );
					}
					dr.Close();
				}
			}
		}
 
		private SqlDataReader SelectCoordsByZip()
		{
			// Looks up by the selected item's value, which BindLists set to the code itself.
			com = new SqlCommand("SELECT latitude, longitude from ZipCode where code = @code" );
			com.Parameters.Add("@code", zipCode.SelectedItem.Value);
			com.Connection = conn;
			// The caller reads the row and closes the returned reader.
			conn.Open();
			// SingleRow tells the provider only the first row will be read.
			return com.ExecuteReader(CommandBehavior.SingleRow);
		}

		// this validation always returns false, so a custom validation error can be shown despite empty fields
		private void val_ServerValidate(object source, System.Web.UI.WebControls.ServerValidateEventArgs args)
		{
			// Always fails, so any validator using it reports its error message whenever Validate
			// is called.
			args.IsValid = false;
		}


	}
}
