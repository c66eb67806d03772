/*
 * Sends email to contacts of the locations whose ids are stored as a comma-separated list in
 * Session["locationIDsToEmail"]. A first visit shows the selected location names. A valid postback
 * sends one message per matched address and lists each send status in ResultGrid. Page_Load opens
 * the shared connection around either path, and both queries build their IN list through
 * AddLocationIdParameters.
 */
namespace Resin.admin
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.Mail;
	using System.Configuration;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Jalsano.Data.ConnectionManager;

	public class SendEmail : ResinAdminPage
	{
		protected Label Label6;
		protected Label Label1;
		protected Label Label3;
		protected Label Label4;
		protected TextBox subject;
		protected Label Label5;
		protected TextBox message;
		protected CheckBox includeLoginInfo;
		protected Button btnSend;
		protected ValidationSummary valSum;
		protected RequiredFieldValidator RequiredFieldValidator3;
		protected RequiredFieldValidator RequiredFieldValidator4;
		protected Button btnCancel;
		protected RadioButton emergencyContactRadioButton;
		protected RadioButton dataManagerRadioButton;
		protected RadioButton bothRadioButton;
		protected DataGrid dg ;
		protected DataGrid MyDataGrid ;
		protected HtmlTable tblEmailForm ;
		protected Label result ;
		protected DataGrid ResultGrid ;
		protected HtmlGenericControl sendResults ;
		protected Label fromEmail ;
		protected HtmlTable Table2 ;
		protected SqlCommand com ;
		protected SqlDataReader dr ;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// An empty id list hides the form and shows only the result label.
			if(Session["locationIDsToEmail"].ToString().Trim()==string.Empty)
			{
				result.Visible = true;
				tblEmailForm.Visible = false;
			}
			else
			{
				conn.Open();
				if(IsPostBack)
				{
					// When validation fails, the form is rebuilt with the validation summary
					// shown.
					Validate();
					if(IsValid)
						SendEmails();
					else
					{
						valSum.Visible = true;
						showEmailForm();
					}
				}
				else
					showEmailForm();

				conn.Close();
			}
		}

		private string AddLocationIdParameters(SqlCommand cmd)
		{
			string[] ids = Session["locationIDsToEmail"].ToString().Split(',');
			string[] names = new string[ids.Length];
			for(int i = 0; i < ids.Length; i++)
			{
				names[i] = "@locationId" + i;
				cmd.Parameters.Add(names[i], ids[i].Trim());
			}
			return String.Join(", ", names);
		}

		private void SendEmails()
		{
			tblEmailForm.Visible = false;
			
			SqlCommand emailCommand = new SqlCommand();
			// DISTINCT keeps one row per address and name pair; the Send Status column starts as
			// 'Sent' and is overwritten on failure.
			string contactEmailSql = @"SELECT DISTINCT [Contact Email], contactName, 'Sent' as [Send Status]
							FROM LocationWithEmergencyContactAndDataManagerEmails 
							WHERE ID IN (" + AddLocationIdParameters(emailCommand) + ")";
			// With the third radio button chosen, neither filter is added, so every contact type
			// matches.
			if(emergencyContactRadioButton.Checked)
				contactEmailSql += "AND type = 'Emergency Contact'";
			else if(dataManagerRadioButton.Checked)
			{
				contactEmailSql += "AND (type = 'Resource Owner Data Manager' OR type = 'Data Enty Data Manager')";
			}

			emailCommand.CommandText = contactEmailSql;
			emailCommand.Connection = conn;
			SqlDataAdapter sda = new SqlDataAdapter(emailCommand);
			DataTable dt = new DataTable();
			sda.Fill(dt);

			System.Web.Mail.MailMessage myMessage = new System.Web.Mail.MailMessage();
			myMessage.Subject = subject.Text;
			myMessage.From = System.Configuration.ConfigurationSettings.AppSettings["defaultFromEmail"];
			if
				(
				System.Configuration.ConfigurationSettings.AppSettings["defaultBccEmail"] != null &&
				System.Configuration.ConfigurationSettings.AppSettings["defaultBccEmail"] != string.Empty
				)
			{
				myMessage.Bcc = System.Configuration.ConfigurationSettings.AppSettings["defaultBccEmail"];
			}
			System.Web.Mail.SmtpMail.SmtpServer = System.Configuration.ConfigurationSettings.AppSettings["smtpServerName"];
			// Mono's SmtpMail connects to port 25 unless the message names the port: use the one of <system.net><mailSettings>.
			myMessage.Fields["http://schemas.microsoft.com/cdo/configuration/smtpserverport"] = ((System.Net.Configuration.SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).Network.Port;
			
			// With a test query string, one message goes to a fixed test address. Its body lists
			// the ids and every matched address instead of the message text, and no result grid is
			// shown.
			if (Request.QueryString["test"] != null)
			{
			
				myMessage.To = "tester@mailhost.example";
				myMessage.Body = "locIds = " + Session["locationIDsToEmail"].ToString() + "\n";
				foreach(DataRow dRow in dt.Rows)
				{
					myMessage.Body = myMessage.Body + dRow["Contact Email"] + ",";
				}
				System.Web.Mail.SmtpMail.Send(myMessage);
			}
			else
			{
				// One MailMessage is reused; To and Body are reset for each row.
				foreach(DataRow dRow in dt.Rows)
				{
					myMessage.To = dRow["Contact Email"].ToString();
					myMessage.Body = message.Text;
					try
					{
						System.Web.Mail.SmtpMail.Send(myMessage);
						dRow["Send Status"] = "Sent";
						// The Bcc is cleared after the first successful send, so that copy goes
						// out once rather than once per recipient.
						if(myMessage.Bcc!=null && myMessage.Bcc != "")
							myMessage.Bcc = null;
					}
					catch(Exception ex)
					{
						// The status cell holds HTML so a failure shows in red in the result grid;
						// the loop goes on with the next address.
						dRow["Send Status"] = "<font color='red'>Error: " + ex.Message.ToString() + "</font>";
					}
				}
				ResultGrid.DataSource = dt.DefaultView;
				ResultGrid.DataBind();
				sendResults.Visible = true;
			}
			
		}

		private void showEmailForm()
		{
			SqlCommand locationCommand = new SqlCommand();
			// Lists the selected locations' names so the sender sees which locations will be
			// reached.
			string sql = "SELECT name FROM Location WHERE (ID IN (" + AddLocationIdParameters(locationCommand) + "))";
			locationCommand.CommandText = sql;
			locationCommand.Connection = conn;
			SqlDataAdapter sda = new SqlDataAdapter(locationCommand);
			DataTable dt = new DataTable();
			sda.Fill(dt);
				
			fromEmail.Text = System.Configuration.ConfigurationSettings.AppSettings["defaultFromEmail"];
			MyDataGrid.DataSource = dt;
			MyDataGrid.DataBind();

		}
		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			InitializeComponent();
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
