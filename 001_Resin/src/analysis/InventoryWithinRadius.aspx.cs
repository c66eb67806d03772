/*
 * Lets a user pick resources, counties, and either a city or a latitude/longitude point with a
 * distance, then shows one grid of inventory rows per chosen resource. The first request fills the
 * selection lists. Submit hides the selection panel and binds a repeater of resources, whose
 * ItemDataBound handler builds each grid's columns from that resource's data descriptors and fills
 * it through GetDataView. One SqlCommand and one adapter, created in OnInit, serve every query, so
 * each method resets the command text, type and parameters before running. Sort column and
 * direction are kept in view state so header clicks carry across postbacks.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Jalsano.Web.UI.WebControls;
using System.Text.RegularExpressions;

namespace Resin.analysis
{
	public class InventoryWithinRadius : ResinPage
	{	
		protected System.Web.UI.UserControl Header1;
		protected System.Web.UI.UserControl Footer1;

		protected System.Web.UI.WebControls.ListBox cityId;
		protected System.Web.UI.WebControls.TextBox distance;
		protected System.Web.UI.WebControls.DataGrid dg;
		protected System.Web.UI.WebControls.Button submitButton;
		protected System.Web.UI.WebControls.Button cancelButton;
		protected System.Web.UI.WebControls.ValidationSummary valSum;
		protected System.Web.UI.WebControls.RangeValidator distanceRangeVal;
		protected System.Web.UI.WebControls.RangeValidator Rangevalidator1;
		protected System.Web.UI.WebControls.RangeValidator latRangeVal;
		protected System.Web.UI.WebControls.TextBox lat;
		protected System.Web.UI.WebControls.RangeValidator longRangeVal;
		protected System.Web.UI.WebControls.TextBox longitude;
		protected System.Web.UI.WebControls.Panel selectPanel;
		protected System.Web.UI.WebControls.Panel displayPanel;

		protected System.Web.UI.HtmlControls.HtmlForm form;


		protected System.Web.UI.WebControls.Repeater resourceRepeater;
		protected System.Web.UI.WebControls.Label countyNames;
		protected System.Web.UI.WebControls.Label radiusLabel;
		/// <summary>
		/// Used both as the text of the placeholder row for an empty result and as the marker
		/// dg_ItemDataBound looks for to lay out that row.
		/// </summary>
		protected string noResultsMessage = "No locations found.";

		/// <summary>
		/// Shared by every query on the page; sda always reads through whatever com holds when Fill
		/// is called.
		/// </summary>
		private System.Data.SqlClient.SqlCommand com;
		private System.Data.SqlClient.SqlDataAdapter  sda;
		protected DoubleList resourceDoubleList;
		protected DoubleList countyDoubleList;


		/// <summary>
		/// On a postback with results showing, the grids and their generated columns are rebuilt
		/// before control events run.
		/// </summary>
		protected virtual void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				displayPanel.Visible = false;
				selectPanel.Visible = true;
				PopulateLists();
			}
			else if (displayPanel.Visible)
			{
				// The descriptor columns exist only once bound, so the shown results are bound
				// again before a click on one of their headers is raised.
				BindResults();
			}
		}


		private void PopulateResourceList() 
		{
			PopulateResourceList(null);
		}


		/// <summary>
		/// Replaces com with a new command on the page connection, and PopulateLists then reuses
		/// it. A filter such as "wat" becomes the parameter "%wat%", matching any name that
		/// contains it; a null or empty filter lists every resource.
		/// </summary>
		private void PopulateResourceList(string likeString)  
		{

			com = new SqlCommand();
			com.Connection = ((ResinPage)this.Page).conn;
			com.CommandText = "SELECT id, name FROM Resource ";
			if(likeString != null && likeString != String.Empty)
			{
				com.CommandText += " WHERE name LIKE @likeString";
				com.Parameters.Add("@likeString", "%" + likeString + "%");
			}
			com.CommandText += " order by name";
			if(com.Connection.State != ConnectionState.Open) 
			{
				com.Connection.Open();
			}
			SqlDataReader primaryDR = com.ExecuteReader();

			resourceDoubleList.AvailableListBox.DataSource = primaryDR;
			resourceDoubleList.AvailableListBox.DataTextField = "name";
			resourceDoubleList.AvailableListBox.DataValueField = "id";
			resourceDoubleList.AvailableListBox.DataBind();
			com.Connection.Close();

		}

		/// <summary>
		/// Both selects run as one batch through a single reader: the first result set fills the
		/// county list, and NextResult moves to the city rows.
		/// </summary>
		private void PopulateLists()  
		{
			PopulateResourceList();

			com.CommandText = " SELECT id, name FROM County order by name; "
				+ "SELECT id, name FROM City order by name";
			if(com.Connection.State != ConnectionState.Open) 
			{
				com.Connection.Open();
			}

			SqlDataReader primaryDR = com.ExecuteReader();
			countyDoubleList.AvailableListBox.DataSource = primaryDR;
			countyDoubleList.AvailableListBox.DataTextField = "name";
			countyDoubleList.AvailableListBox.DataValueField = "id";
			countyDoubleList.AvailableListBox.DataBind();

			primaryDR.NextResult();
			cityId.DataSource = primaryDR;
			cityId.DataTextField = "name";
			cityId.DataValueField = "id";
			cityId.DataBind();
			primaryDR.Close();
			com.Connection.Close();
			// Inserted after DataBind so binding does not wipe it out; its empty value is what
			// RadiusIsDefined and RadiusFromCityVal treat as "no city".
			cityId.Items.Insert(0, new ListItem("-- Select a city/town --", string.Empty));

		}


		private void BindResults()  
		{

			// Clears parameters left on the shared command by earlier queries, such as @likeString
			// or the stored-procedure parameters.
			com.Parameters.Clear();
			com.CommandText = "SELECT id, name FROM Resource";
			if (!resourceDoubleList.IsChosenListBoxEmpty) 
			{
				// The chosen values arrive comma-separated and may be quoted. For example, "'3',
				// '7'" trims to 3 and 7, which are bound as @id0 and @id1 and give WHERE id IN
				// (@id0,@id1). With nothing chosen, every resource is listed.
				string[] ids = resourceDoubleList.ChosenListValueString.Split(',');
				string inList = String.Empty;
				for (int i = 0; i < ids.Length; i++)
				{
					string paramName = "@id" + i;
					if (i > 0)
					{
						inList += ",";
					}
					inList += paramName;
					com.Parameters.Add(paramName, ids[i].Trim(' ', '\''));
				}
				com.CommandText += " WHERE id IN (" + inList + ")";
			}
			com.CommandText += " ORDER BY name;";
			// Reset because GetDataView and CreateDataDescriptorColumns leave the shared command
			// set to StoredProcedure.
			com.CommandType = CommandType.Text;
			SqlDataAdapter primaryDA = new SqlDataAdapter(com);

			DataTable dt = new DataTable();
			// The table is filled completely before binding, because the repeater's ItemDataBound
			// handler reuses com for its own queries.
			primaryDA.Fill(dt);

			resourceRepeater.DataSource = dt;
			resourceRepeater.DataBind();

			SetLabels();

		}

		/// <summary>
		/// Returns data view object with search details applied.
		/// </summary>
		/// <param name="resourceId">id of the resource to search for</param>
		/// <param name="countyIds">id of the counties to search for</param>
		/// <param name="distance">distance from county to search</param>
		/// <param name="cityId">id of the city to search from</param>
		private DataView GetDataView(string resourceId, string countyIds, string distance, string cityId, 
								string latitude, string longitude )
		{
			// County, city, latitude and longitude parameters are added only when they have
			// values, so the procedure can be called for either the city form or the point form.
			com.CommandText = "SelectInventoryWithinRadius2";
			com.CommandType = CommandType.StoredProcedure;
			com.Parameters.Clear();
			com.Parameters.Add("@resourceId", resourceId);
			if (!countyDoubleList.IsChosenListBoxEmpty) 
			{
				com.Parameters.Add("@countyIds", countyIds);
			}
			com.Parameters.Add("@distance", distance);
			if (cityId != null && cityId != String.Empty)
			{
				com.Parameters.Add("@cityId", cityId);
			}
			if (latitude != null && latitude != String.Empty)
			{
				com.Parameters.Add("@latitude", latitude);
			}
			if (longitude != null && longitude != String.Empty)
			{
				com.Parameters.Add("@longitude", longitude);
			}
			sda.SelectCommand = com;
			DataTable dt = new DataTable();
			sda.Fill(dt);

			// An empty result is returned as a single row holding noResultsMessage in its first
			// column, without sorting.
			if (dt.Rows.Count == 0) 
			{
				DataRow r1 = dt.NewRow();
				r1.ItemArray = new object [] {noResultsMessage};
				dt.Rows.Add(r1);
				return dt.DefaultView;
			}

			DataView dv = new DataView(dt);
	
			/*apply sorting*/
			if(!dt.Columns.Contains(SortColumn))
			{
				DataColumn dc = dt.Columns[5];
				if (dc != null)
				{
					SortColumn = dc.ColumnName;
					SortAscend = false;
				}
				else
				{
					SortColumn = "distance";
					SortAscend = true;
				}
			}
			// For example, SortColumn "distance" with SortAscend true gives "distance ASC".
			dv.Sort = SortString;
			return dv;
		}

		/// <summary>
		/// Appends one sortable, right-aligned numeric column for each descriptor row after the
		/// grid's declared columns. It must run before the grid is bound.
		/// </summary>
		private void CreateDataDescriptorColumns(object resourceId, DataGrid dg)
		{
			
			com.CommandText = "SelectDataDescriptorsByResource";
			com.CommandType = CommandType.StoredProcedure;
			com.Parameters.Clear();
			com.Parameters.Add("@resourceId", resourceId);
			DataTable dt = new DataTable();
			sda.SelectCommand = com;
			sda.Fill(dt);

			BoundColumn boundCol;
			foreach(DataRow row in dt.Rows)
			{
				boundCol = new BoundColumn();
				boundCol.HeaderText = row["outputLabel"].ToString();
				boundCol.DataField = row["columnName"].ToString();
				// For example, 12345 renders as " 12,345".
				boundCol.DataFormatString = "{0: #,###0}";
				boundCol.SortExpression = boundCol.DataField;
				boundCol.HeaderStyle.Width = Unit.Pixel(80);
				boundCol.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
				// The flag is read as text, so it must be "True" or "False"; matching columns get
				// their header color from the application-level emergencyColor.
				if (Boolean.Parse(row["forEmergencyUseOnly"].ToString()))
				{
					boundCol.HeaderStyle.ForeColor = (Color)Application["emergencyColor"];
				}
				
				dg.Columns.Add(boundCol);
			}
		}


		/// <summary>
		/// When both forms parse, the city description takes precedence over the point. User text
		/// is HTML-encoded because the label renders it as markup.
		/// </summary>
		private void SetLabels()
		{
			//display chosen counties in search header
			countyNames.Text = countyDoubleList.ChosenListTextString;
			//set radius string depending on which form was filled out
			if (RadiusIsDefined())
			{
				radiusLabel.Text ="within " + Server.HtmlEncode(distance.Text) + " miles of " +
					Server.HtmlEncode(cityId.SelectedItem.Text);
			}
			else if(Radius2IsDefined())
			{
				radiusLabel.Text = "within " + Server.HtmlEncode(distance.Text) + " miles of " + 
					Server.HtmlEncode(lat.Text) + "&deg; latitude, " + Server.HtmlEncode(longitude.Text)+"&deg; longitude";
			} 
			else
			{
				radiusLabel.Text = "not defined";
			}
		}

		private bool RadiusIsDefined()
		{
			// The pattern is not anchored, so any distance containing a digit passes; for example,
			// "10" and "about 10" both match.
			if(cityId !=  null && cityId.SelectedValue.Trim() != "" &&
				distance.Text != null && 
				Regex.IsMatch(distance.Text.Trim(), @"[0-9][0-9]*.?[0-9]*"))
			{
				return true;
			}
			return false;
		}

		private bool  Radius2IsDefined()
		{
			if(lat.Text != null && 
				Regex.IsMatch(lat.Text.Trim(), @"[0-9][0-9]*.?[0-9]*") &&
				longitude.Text != null &&
				Regex.IsMatch(longitude.Text.Trim(), @"[0-9][0-9]*.?[0-9]*") &&
				distance.Text != null &&
				Regex.IsMatch(distance.Text.Trim(), @"[0-9][0-9]*.?[0-9]*"))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// On success the header and footer are hidden along with the selection panel, leaving only
		/// the results.
		/// </summary>
		private void submitButton_Click(object sender, System.EventArgs e)
		{
			Validate();
			if (!IsValid)
			{
				valSum.Visible = true;
			}
			else
			{
				selectPanel.Visible = false;
				Header1.Visible = false;
				Footer1.Visible = false;
				displayPanel.Visible = true;
				BindResults(); 
			}

		}

		private void RadiusFromCityVal(object source, 
			System.Web.UI.WebControls.ServerValidateEventArgs e) 
		{
			// All or nothing: a distance without a city, or a city without a distance, is invalid,
			// while both left empty is valid.
			if(distance.Text!= "" || cityId.SelectedItem.Value != "")
			{
				if (distance.Text=="" || cityId.SelectedItem.Value == "")
				{
					e.IsValid = false;
				}
			}
		}

		private void RadiusFromPointVal(object source, 
			System.Web.UI.WebControls.ServerValidateEventArgs e) 
		{
			// All three of latitude, longitude and distance must be given together, or none of
			// them.
			if(lat.Text!= "" || longitude.Text != "" || distance.Text != "")
			{
				if (lat.Text=="" || longitude.Text == "" || distance.Text == "")
				{
					e.IsValid = false;
				}
			}
		}

		private void resourceRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e) 
		{
			DataRowView r1 = (DataRowView)e.Item.DataItem;
			HtmlGenericControl label = (HtmlGenericControl)(e.Item.FindControl("resourceLabel"));
			label.InnerText = r1["name"].ToString();
			
			// The columns are created and the handler attached before DataBind so that the
			// placeholder row is laid out on this bind. Both queries reset com's parameters, so
			// they must run one after the other.
			DataGrid dg = (DataGrid) e.Item.FindControl("dg");
			CreateDataDescriptorColumns(r1["id"].ToString(), dg);
			dg.ItemDataBound += new DataGridItemEventHandler(dg_ItemDataBound);
			dg.DataSource = GetDataView(r1["id"].ToString(), 
				countyDoubleList.ChosenListValueString, distance.Text,
				cityId.SelectedValue, lat.Text, longitude.Text);
			dg.DataBind();
		}

		private string SortColumn
		{
			get 
			{
				// An unset value yields "", which matches no column, so GetDataView falls back to
				// its default.
				object o =  this.ViewState["sortColumn"];
				if (o == null)
					return "";
				else
					return o.ToString();
				
			}
			set 
			{
				this.ViewState["sortColumn"] = value;
			}
		}

		private bool SortAscend
		{
			get 
			{
				object o =  this.ViewState["sortAscend"];
				// Defaults to ascending when view state has no value yet.
				if (o == null)
					return true;
				else
					return (bool)this.ViewState["sortAscend"];
			}
			set 
			{
				this.ViewState["sortAscend"] = value;
			}
		}

		private string SortString
		{
			get 
			{
				string returnString = SortColumn;
				if ( SortAscend )
				{
					returnString += " ASC";
				}
				else
				{
					returnString += " DESC";
				}
				return returnString;
			}
		}

		private void dg_ItemDataBound(object sender, DataGridItemEventArgs e) 
		{
			DataGrid dg = (DataGrid)sender;
			DataRowView rowview = (DataRowView)e.Item.DataItem;
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				// The placeholder row has the message in its first column, which this check reads
				// as locationName. With 8 columns, cell 0 spans 8 and cells 1 through 7 are
				// hidden.
				if (rowview["locationName"].ToString().CompareTo(noResultsMessage) == 0)
				{
					e.Item.Cells[0].ColumnSpan = dg.Columns.Count;
					e.Item.Cells[0].HorizontalAlign = HorizontalAlign.Center;
					e.Item.Cells[0].ForeColor = System.Drawing.Color.Red;
					for (int i=1; i < dg.Columns.Count; i++)
					{
						e.Item.Cells[i].Visible = false;
					}
				}
			}
		}

		protected void dg_SortCommand(object sender, DataGridSortCommandEventArgs e) 
		{
			string prevColumn = SortColumn;
			SortColumn = e.SortExpression;
			// Clicking the same header toggles the direction, and a new header starts ascending.
			// The submit path is then rerun to validate and rebind.
			if ( prevColumn.CompareTo(SortColumn) == 0 )
			{
				SortAscend = ! SortAscend;
			}
			else
			{
				SortAscend = true;
			}
			submitButton_Click(sender, e);
		}


		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);

			// Created after base initialization so that conn is available; every query method
			// depends on com and sda existing.
			com = new SqlCommand();
			com.Connection = conn;
			sda = new SqlDataAdapter(com);

			submitButton.Click += new System.EventHandler(submitButton_Click);
			resourceRepeater.ItemDataBound += new RepeaterItemEventHandler(this.resourceRepeater_ItemDataBound);
			cancelButton.Click += new System.EventHandler(cancelButton_Click);
			resourceDoubleList.AvailableFilterTextBox.TextChanged +=new System.EventHandler(AvailableFilterTextBox_TextChanged);

		}
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// Leaves the page for the reports page under the application path.
			Response.Redirect(Application["appPath"] +"common/Reports.aspx");
		}


		private void AvailableFilterTextBox_TextChanged(object sender, System.EventArgs e)
		{
			TextBox t = (TextBox)sender;

			// Reloads the available list with the filter text, then drops entries already chosen
			// and adds the DoubleList's empty item.
			PopulateResourceList(t.Text.Trim());


			resourceDoubleList.RemoveDuplicateListItems(resourceDoubleList.AvailableListBox, resourceDoubleList.ChosenListBox);
			resourceDoubleList.AddEmptyListItem(resourceDoubleList.AvailableListBox);

		}
	}
}
