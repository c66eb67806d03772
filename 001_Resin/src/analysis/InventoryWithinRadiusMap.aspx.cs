/*
 * Shows a map and a table of inventory locations within a radius of either a chosen city or a
 * typed latitude/longitude point. On first load, PopulateLists fills the resource and city lists,
 * then calls resourceId_SelectedIndexChanged to fill the data descriptor list for the first
 * resource. getMapButton_Click runs the radius stored procedure, filters the rows and binds them
 * to dg. While that binding runs, dg_ItemDataBound numbers each row and adds a matching marker to
 * markerAl, using the center coordinates the procedure returned. The markers, a radius circle and
 * the checked layers then go to the mapping service, which returns map and legend image URLs, or a
 * thematic map when a demographic variable is chosen.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Collections.Specialized;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Resin.analysis
{
	/// <summary>
	/// Summary description for InventoryWithinRadiusMap.
	/// </summary>
	public class InventoryWithinRadiusMap : ResinAnalysisPage
	{
		protected System.Web.UI.WebControls.Panel selectionControls;
		protected System.Web.UI.WebControls.ListBox resourceId;
		protected System.Web.UI.WebControls.ListBox dataDescriptorId;
		protected System.Web.UI.WebControls.ListBox cityId;
		protected System.Web.UI.WebControls.TextBox latitude;
		protected System.Web.UI.WebControls.TextBox longitude;
		protected System.Web.UI.WebControls.TextBox distance;
		protected System.Web.UI.WebControls.CheckBoxList layers;
		protected System.Web.UI.WebControls.Button getMapButton;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DataGrid dg;
		protected System.Web.UI.WebControls.DataGrid dgPerCapita;
		protected System.Web.UI.WebControls.Image imgMap;
		protected System.Web.UI.WebControls.Image imgLegend;
		protected System.Web.UI.WebControls.Label centerPointLabel;
		protected System.Web.UI.WebControls.LinkButton switchLocationTypeButton;
		protected System.Web.UI.WebControls.ImageButton imgMapButton;
		protected System.Web.UI.WebControls.Panel citySpan;
		protected System.Web.UI.WebControls.Panel pointSpan;
		protected System.Web.UI.HtmlControls.HtmlContainerControl layersDiv;
		protected System.Web.UI.HtmlControls.HtmlContainerControl masterDiv;
		protected System.Web.UI.HtmlControls.HtmlContainerControl outputDiv;
		protected System.Web.UI.WebControls.Label redLabel2;
		protected System.Web.UI.WebControls.Label orangeLabel1;
		protected System.Web.UI.WebControls.Label orangeLabel2;
		protected System.Web.UI.WebControls.Label yellowLabel1;
		protected System.Web.UI.WebControls.Label yellowLabel2;
		protected System.Web.UI.WebControls.Label greenLabel1;
		protected System.Web.UI.WebControls.Label greenLabel2;

		/// <summary>
		/// Mapping-service client and the request settings shared by OnInit, which sizes them, and
		/// getMapButton_Click, which fills in layers, markers and circle before each map call.
		/// </summary>
		private Resin.ArcWeb_Mapping.MapImage image;
		private Resin.ArcWeb_Mapping.MapImageOptions mio;
		private Resin.ArcWeb_Mapping.MapImageSize mis;
		private Resin.ArcWeb_Mapping.Envelope env;
		private string dataSource;
        private NameValueCollection nvc;

		protected int mapWidth;
		protected int mapHeight;
		protected int legendWidth;
		protected System.Web.UI.WebControls.RangeValidator distanceRangeVal;
		protected System.Web.UI.WebControls.TextBox lat;
		protected System.Web.UI.WebControls.RangeValidator longRangeVal;
		protected System.Web.UI.WebControls.RangeValidator latRangeVal;
        /// <summary>
        /// Also works as a sentinel: getMapButton_Click writes it into a placeholder row, and
        /// dg_ItemDataBound compares against it to recognise that row and format it instead of
        /// building a marker.
        /// </summary>
        string noResultsMessage = "No matching locations with inventory were found.";
		/// <summary>
		/// Collects one marker per bound grid row during dg.DataBind, followed by the center cross;
		/// it must be created before binding or dg_ItemDataBound has nowhere to add markers.
		/// </summary>
		ArrayList markerAl;
		/// <summary>
		/// Filled from the stored procedure's output parameters before binding, so the directions
		/// links built in dg_ItemDataBound carry the current center point.
		/// </summary>
		double currentLatitude = 0;
		double currentLongitude = 0;
		/// <summary>
		/// Per-request guard: distance.TextChanged and getMapButton.Click both run
		/// getMapButton_Click, and when both fire in one postback the second call returns at once.
		/// </summary>
		bool bindDone = false;
		protected string demographicColorScheme;

		private void Page_Load(object sender, System.EventArgs e)
		{// Put user code to initialize the page here
			if (!IsPostBack)
			{
				// Only on the first request; on postbacks the lists keep their items and
				// selections through view state.
				this.PopulateLists();
			}
		}

		private void PopulateLists()
		{// populate city and resource lists
			// Two statements in one batch return two result sets, resources first and cities
			// second, which the reader walks in that order with NextResult.
			string statementString = "SELECT * FROM Resource ORDER BY name; SELECT id, name FROM City ORDER BY name;";
			
			SqlCommand com = new SqlCommand();
			com.CommandText = statementString;
			com.Connection = this.conn;
			if (com.Connection.State != System.Data.ConnectionState.Open)
			{
				com.Connection.Open();
			}
			SqlDataReader sdr = com.ExecuteReader();
            resourceId.DataSource = sdr;
            resourceId.DataTextField = "name";
            resourceId.DataValueField = "id";
			resourceId.DataBind();

			// Moves the reader to the second result set, the city rows, before the city list is
			// bound.
			sdr.NextResult();

			ListBox lb = (ListBox)this.Page.FindControl("cityId"); // looks like we need this explicit object reference

			lb.DataSource = sdr;
			lb.DataTextField = "name";
			lb.DataValueField = "id";
			lb.DataBind();
			sdr.Close();
			
			// Selecting the first resource and calling the change handler directly fills the
			// descriptor list to match it; the handler ignores its EventArgs, so null is fine.
			this.resourceId.SelectedIndex = 0;
			this.resourceId_SelectedIndexChanged(this.resourceId, null);

			// The handler called above has already closed the connection; closing a closed
			// SqlConnection does nothing.
			conn.Close();
		}

		private void CreateLayerCheckList(Resin.ArcWeb_Mapping.Layer[] myLayers)
		{
            // Copies the service's layer array so it can be reversed without changing the array
            // that the caller still holds in mio.displayLayers.
            ArrayList layersReversed = new ArrayList(myLayers);
            layersReversed.Reverse(); // need to present them in reverse order
            layers.Items.Clear();
			
			foreach (Resin.ArcWeb_Mapping.Layer l in layersReversed)
			{
                // Skips a layer name already listed, so duplicate names give one checkbox, taken
                // from the first occurrence after reversal.
                if (layers.Items.FindByText(l.layerName) == null)
                    {
                    // Created with text only, so the item's Value equals its Text;
                    // SetLayerVisibility depends on this when it looks items up with
                    // FindByValue(layerName).
                    ListItem li = new ListItem(l.layerName);
                    // Case-insensitive, so "on", "On" and "ON" all come out checked; anything else
                    // is left unchecked.
                    if (String.Compare(l.visibility, "on", true) == 0)
                        {
                        li.Selected = true;
                        }
                    layers.Items.Add(li);
                    }
			}
			if (!this.layersDiv.Visible)
			{
				this.layersDiv.Visible = true;
			}
		}

		
        /// <summary>
        /// Copies the user's checkbox choices onto freshly fetched layers; a layer whose name has
        /// no checkbox keeps the visibility the service gave it.
        /// </summary>
        private void SetLayerVisibility(ref Resin.ArcWeb_Mapping.Layer[] imageLayers)
            {
            foreach (Resin.ArcWeb_Mapping.Layer l in imageLayers)
                {
                ListItem li = layers.Items.FindByValue(l.layerName);
                if (li != null)
                    {
                    if (li.Selected)
                        l.visibility = "On";
                    else
                        l.visibility = "Off";
                    }
                }
            }

		
	protected override void OnInit(EventArgs e)
	{
		base.OnInit(e);
		//
		// CODEGEN: This call is required by the ASP.NET Web Form Designer.
		//
		InitializeComponent();
		// Changing resources rebuilds the descriptor list, and changing the distance text runs the
		// full map handler, just like the button.
		this.switchLocationTypeButton.Click += new System.EventHandler(this.switchLocationTypeButton_Click);
		this.resourceId.SelectedIndexChanged += new System.EventHandler(this.resourceId_SelectedIndexChanged);
		this.getMapButton.Click += new System.EventHandler(this.getMapButton_Click);
		this.distance.TextChanged += new System.EventHandler(this.getMapButton_Click);
		this.dg.ItemDataBound += new DataGridItemEventHandler(dg_ItemDataBound);
		this.image = new Resin.ArcWeb_Mapping.MapImage();
		this.mio = new Resin.ArcWeb_Mapping.MapImageOptions();

		this.nvc = ConfigurationSettings.GetConfig("esriSettings") as NameValueCollection;
		
		// Default map data source for the plain map; getMapButton_Click switches mio.dataSource to
		// the demographic source only for thematic maps.
		this.dataSource = "GDT.Streets.US";

		this.mis = new Resin.ArcWeb_Mapping.MapImageSize();
		// The map image size is fixed here from mapWidth and mapHeight, and getLayerInfoForExtent
		// later receives the same mis.
		this.mis.width = mapWidth;
		this.mis.height = mapHeight;
		mio.mapImageSize = mis;
        
		// The container is as wide as map plus legend; for example, mapWidth 500 and legendWidth
		// 150 give "width: 650px".
		this.masterDiv.Attributes.Add("style", "width: " + (mapWidth + legendWidth).ToString() + "px"); 
		env = new Resin.ArcWeb_Mapping.Envelope();
		// Starts the envelope field from the MinX/MaxX/MinY/MaxY bounds of so.CountyCollection.
		env.minx = so.CountyCollection.MinX;
		env.maxx = so.CountyCollection.MaxX;
		env.miny = so.CountyCollection.MinY;
		env.maxy = so.CountyCollection.MaxY;



	}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

        private void getMapButton_Click(object sender, System.EventArgs e)
            {
            if (bindDone)
                return;

            // First checks that the chosen resource and descriptor belong together; an empty
            // result means the descriptor list is stale for this resource.
            bool needToBindResource = false;

            // but first, check to be sure that something exists for that resource/dataDescriptor combo
            SqlCommand check = new SqlCommand();
            check.Connection = conn;
            check.CommandText = 
                @"
				SELECT *
				FROM Resource r INNER JOIN XrefResourceTypeDataDescriptor x
				ON r.resourceTypeId = x.resourceTypeId
				WHERE r.id = @resourceId AND x.datadescriptorId = @datadescriptorId;";

            check.Parameters.Add("@resourceId", this.resourceId.SelectedValue);
            check.Parameters.Add("@dataDescriptorId", this.dataDescriptorId.SelectedValue);
            
			if (check.Connection.State != System.Data.ConnectionState.Open)
				{
				check.Connection.Open();
				}
            SqlDataReader goodData = check.ExecuteReader();

			if (!goodData.HasRows)
                needToBindResource = true;
            goodData.Close();
            // Closed here so the handler call below and the later adapter Fill each open the
            // connection themselves; Fill opens a closed connection and closes it again when done.
            check.Connection.Close();

            // Rebinding resets the descriptor selection to index 0, so the stored procedure gets a
            // valid pair; this also hides outputDiv, which is why the next step shows it again.
            if (needToBindResource)
               this.resourceId_SelectedIndexChanged(this.resourceId, null);


			outputDiv.Visible = true;



            SqlCommand com = new SqlCommand();
            com.Connection = conn;

            com.CommandText = "SelectInventoryWithinRadius2";
            com.CommandType = CommandType.StoredProcedure;

            com.Parameters.Clear();
            com.Parameters.Add("@resourceId", resourceId.SelectedValue);
            com.Parameters.Add("@dataDescriptorId", dataDescriptorId.SelectedValue);
            com.Parameters.Add("@countyIds", so.CountyCollection.idString);
            com.Parameters.Add("@distance", distance.Text);
            
            // Latitude and longitude are InputOutput: in city mode they go out as DBNull and only
            // @cityId is sent, in point mode they carry the typed text, and in both cases the
            // procedure's returned values are read back after Fill.
            System.Data.SqlClient.SqlParameter latParam = new SqlParameter("@latitude", DBNull.Value);
            latParam.SqlDbType = System.Data.SqlDbType.Float;
            latParam.Direction = System.Data.ParameterDirection.InputOutput;
            System.Data.SqlClient.SqlParameter longParam = new SqlParameter("@longitude", DBNull.Value);
            longParam.SqlDbType = System.Data.SqlDbType.Float;
            longParam.Direction = System.Data.ParameterDirection.InputOutput;
            
            if (citySpan.Visible)
                com.Parameters.Add("@cityId", cityId.SelectedValue);
            else
                {
                latParam.Value = latitude.Text;
                longParam.Value = longitude.Text;
                }
            com.Parameters.Add(latParam);
            com.Parameters.Add(longParam);
            
            SqlDataAdapter sda = new SqlDataAdapter(com);
            DataTable dt = new DataTable();
            
            sda.Fill(dt);

            // Read after Fill because output values are only available once the procedure has run;
            // the casts expect a float to have come back.
            this.currentLongitude = (double)com.Parameters["@longitude"].Value;
            this.currentLatitude = (double)com.Parameters["@latitude"].Value;
			// For example, in point mode with 40.5 and -89.25 the label reads "Center point:
			// lat/long: 40.5/-89.25"; city mode inserts " <city> -" before "lat/long".
			this.centerPointLabel.Text = "Center point:" +  
				( citySpan.Visible ? " " + cityId.SelectedItem.Text + " -" : String.Empty ) + " lat/long: " + this.currentLatitude.ToString() + "/" + 
				currentLongitude.ToString();

			// populate the long/lat fields if once again we are entering in a city; do not over-write in corner case though
			if (!pointSpan.Visible)
				{
                this.longitude.Text = currentLongitude.ToString();
				this.latitude.Text = currentLatitude.ToString();
				}
			// determine the column name, which is the last column
			string colName = dt.Columns[dt.Columns.Count - 1].ColumnName;
			// filter the dt so that only rows with this column > 0 are returned
            dt.DefaultView.RowFilter = String.Format("[{0}] > 0", colName);

            // get the row count
            int rowCount = dt.DefaultView.Count;


            // manage potential empty dataset, either adding a row or creating the needed column
            if (rowCount == 0)
                {
                // The placeholder row's value column is set to 1 so it passes the "> 0" filter,
                // leaving exactly one visible row, which dg_ItemDataBound recognises by its
                // message.
                DataRow dr = dt.NewRow();
                dr["locationName"] = noResultsMessage;
                dr[colName] = 1;
                dt.Rows.Add(dr);
                }
            else
                {
                // dynamically create a column to display the summed data, and add it to the datagrid
                BoundColumn bc = new BoundColumn();
                // The value column is always the last result column, so its name is reused as the
                // grid column and its header comes from the selected descriptor's text.
                bc.DataField = colName;
                bc.HeaderText = dataDescriptorId.SelectedItem.Text;
                bc.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
                dg.Columns.Add(bc);
                }
			
			// Recreated before DataBind so that dg_ItemDataBound can append the row markers during
			// binding; the center marker is added after them.
			this.markerAl = new ArrayList();
			dg.DataSource = dt.DefaultView;
			dg.DataBind();

			if (rowCount == 0)
                {
                // With no matches only the message row is shown; the map, legend, layer list and
                // center label are hidden, and no mapping calls are made.
                imgMap.Visible = false;
                imgLegend.Visible = false;
                layersDiv.Visible = false;
				centerPointLabel.Visible = false;
				return;
                }

			Resin.ArcWeb_Authentication.Authentication auth = new Resin.ArcWeb_Authentication.Authentication();
			string token = auth.getToken(EsriObject.Username,EsriObject.Password);


			// needed for sure
			mio.dataSource = this.dataSource; 

            // build up the layers list
            ArrayList al = new ArrayList();
            // Turns the current checkboxes into layer requests; this list is only used to compute
            // the best envelope at the next step, and both branches below replace it with the
            // service's own layers.
            foreach (ListItem userLi in layers.Items)
                {
                Resin.ArcWeb_Mapping.Layer newLayer = new Resin.ArcWeb_Mapping.Layer();
                newLayer.layerName = userLi.Text;
                newLayer.visibility = userLi.Selected ? "on" : "off";
                al.Add(newLayer);
                }
            mio.displayLayers = (Resin.ArcWeb_Mapping.Layer[])al.ToArray(typeof(Resin.ArcWeb_Mapping.Layer));
            al = null;

			// mark the center of the circle
			Resin.ArcWeb_Mapping.Point circCenter = new Resin.ArcWeb_Mapping.Point();
				// Service points take x as longitude and y as latitude, the same order used for
				// the row markers in dg_ItemDataBound.
				circCenter.x = (double)com.Parameters["@longitude"].Value;
				circCenter.y = (double)com.Parameters["@latitude"].Value;

			// build the circle
			Resin.ArcWeb_Mapping.CircleDescription circ = new Resin.ArcWeb_Mapping.CircleDescription();
			circ.center = circCenter;
			// The distance text is parsed as miles; it is the same value that was passed to the
			// stored procedure as @distance.
			circ.radius = double.Parse(distance.Text);
			circ.radiusUnits = "miles";
			
			// mark the center of the cirle
			Resin.ArcWeb_Mapping.MarkerDescription markCenter = new Resin.ArcWeb_Mapping.MarkerDescription();
				markCenter.location = circCenter;
				markCenter.name = "cross";
				markCenter.color = "255,0,0";
				markCenter.iconDataSource = "ESRI.Simple.Icons";

				markerAl.Add(markCenter);
			
			// Snapshot taken after binding, so the array holds every row's marker followed by the
			// red center cross.
			mio.markers = (Resin.ArcWeb_Mapping.MarkerDescription[])markerAl.ToArray(typeof(Resin.ArcWeb_Mapping.MarkerDescription));

			// now lay on the circle
			mio.circles = new Resin.ArcWeb_Mapping.CircleDescription[]{circ};
			mio.returnLegend = true;
			mio.drawScaleBar = true;

			Resin.ArcWeb_Mapping.CoordinateSystem cs = new Resin.ArcWeb_Mapping.CoordinateSystem();
				// 4326 is the EPSG code for WGS 84 latitude/longitude in degrees, which matches
				// the coordinates used for the markers and the circle.
				cs.projection = "4326";
				mio.outputCoordSys = cs;

            // if the user has selected a demographic variable
            ListBox dl = this.Page.FindControl("demographicVariable") as ListBox;
			// This local envelope is sized by the service to fit the markers and circle in mio,
			// and the map calls below use it.
			Resin.ArcWeb_Mapping.Envelope env = image.getBestMapEnvelope(mio);

            // An empty selected value means no demographic variable was chosen, so the plain
            // street map is drawn instead.
            if (dl.SelectedValue.Length > 0)
                {
                Resin.ArcWeb_Mapping.ThematicOptions to = new Resin.ArcWeb_Mapping.ThematicOptions();
                // Five classes, matching the four colour labels' bands plus one.
                to.numberOfClasses = 5;

				demographicColorScheme = this.demographicColorScheme.Trim().ToLower();
				// Pipe delimiters make this an exact match against the list: " Blue " becomes
				// "|blue|" and is accepted, while "re" becomes "|re|" and matches nothing, so the
				// palette is left unset.
				if ( "|red|grey|orange|green|blue|coldtohot|".IndexOf("|" + this.demographicColorScheme + "|") >= 0 )
					{
					to.colorPalette = this.demographicColorScheme;
					}

                mio.dataSource = "ESRI.Demographics.US";
                // Layers are fetched for the demographic source and the computed envelope, and
                // then the user's checkbox choices are applied to them before the thematic call.
                mio.displayLayers = image.getLayerInfoForExtent(mio.dataSource, mis, env);
                this.SetLayerVisibility(ref mio.displayLayers);

                Resin.ArcWeb_Mapping.MapImageInfo mapInfo = image.getThematicMap(env, mio, dl.SelectedValue, to, token);

				// Rebuilds the checkboxes from the layers the service actually used, so the next
				// postback offers the layers for the current source and extent.
				this.CreateLayerCheckList(mio.displayLayers); // rebind

                imgMap.ImageUrl = mapInfo.mapUrl;
                imgMap.Visible = true;
                imgMapButton.ImageUrl = mapInfo.mapUrl;
                imgLegend.ImageUrl = mapInfo.legendUrl;
                imgLegend.Visible = true;
                this.centerPointLabel.Visible = true;
                // Marks the work as done for this request, so a TextChanged event that fires in
                // the same postback does not redraw.
                this.bindDone = true;
                }
            else
                {
                mio.displayLayers = image.getLayerInfoForExtent(this.dataSource, mis, env);
                this.SetLayerVisibility(ref mio.displayLayers);
                Resin.ArcWeb_Mapping.MapImageInfo mapInfo = image.getMap(env, mio, token);
                
				this.CreateLayerCheckList(mio.displayLayers); // rebind
                
				imgMap.ImageUrl = mapInfo.mapUrl;
                imgMap.Visible = true;
                imgMapButton.ImageUrl = mapInfo.mapUrl;
                imgLegend.ImageUrl = mapInfo.legendUrl;
                imgLegend.Visible = true;
				this.centerPointLabel.Visible = true;
				this.bindDone = true;
                }	
            }

		private  void resourceId_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            // A new resource makes any shown results stale, so the output is hidden until the map
            // is requested again.
            this.outputDiv.Visible = false;

            // hide the results portion
			
            
            // populate the data descriptors list dropdown
            SqlCommand com = new SqlCommand();
            com.Connection = conn;
            com.CommandText = 
				@"
				SELECT *
				FROM DataDescriptorsByResourceType v
				JOIN Resource r
				ON r.resourceTypeId = v.resourceTypeId
				AND r.id = @resourceId
				ORDER BY v.displayOrder;";
            
            // The join keeps only descriptors of this resource's type, sorted by displayOrder; the
            // first one is then selected.
            com.Parameters.Add("@resourceId", this.resourceId.SelectedValue);

			if (com.Connection.State != System.Data.ConnectionState.Open)
			{
				com.Connection.Open();
			}
			SqlDataReader sdr = com.ExecuteReader();
            dataDescriptorId.DataSource = sdr;
            dataDescriptorId.DataValueField = "dataDescriptorId";
            dataDescriptorId.DataTextField = "inputLabel";
            dataDescriptorId.DataBind();
			this.dataDescriptorId.SelectedIndex = 0;
			sdr.Close();
			
			com.Connection.Close();

			// Puts focus back on the resource list after the postback that this change triggered.
			RegisterStartupScript("focusResourceId", "<script language='javascript'>\n" +
				"//<!--\ndocument.forms[0].elements['resourceId'].focus();\n" + 
				"-->\n" +
				"</script>");
		}
		
		private void switchLocationTypeButton_Click(object sender, System.EventArgs e)
			{
			// The visible panel decides the query mode in getMapButton_Click: a visible citySpan
			// sends @cityId, otherwise the typed latitude and longitude are sent.
			if (citySpan.Visible)
				{
				citySpan.Visible = false;
				pointSpan.Visible = true;
				switchLocationTypeButton.Text = "switch to city";
				return;
				}
              
			citySpan.Visible = true;
			pointSpan.Visible = false;
			switchLocationTypeButton.Text = "switch to point";
			}

        private void dg_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            DataRowView drv = (DataRowView)e.Item.DataItem;

            // Header and footer rows have no data row, so only item rows are processed.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                if (drv["locationName"].ToString() == noResultsMessage)
                    {
                    // For the no-results row, cell 2 spans every column and the rest are hidden;
                    // with five cells, cell 2 gets ColumnSpan 5 and cells 0, 1, 3 and 4 are
                    // hidden.
                    e.Item.Cells[2].ColumnSpan = e.Item.Cells.Count;
                    e.Item.Cells[2].HorizontalAlign = HorizontalAlign.Center;
                    e.Item.Cells[2].ForeColor = Color.Red;
                    e.Item.Cells[0].Visible = false;
                    e.Item.Cells[1].Visible = false;
                    for (int i = 3; i < e.Item.Cells.Count; i++)
                        e.Item.Cells[i].Visible = false;
                    }
                else
                    {
                    HyperLink hl = e.Item.Cells[2].Controls[0] as HyperLink;
                    // The link calls a client-side OpenDirectionsWindow with the row's locationId
                    // and the center point taken from the procedure's outputs.
                    hl.NavigateUrl = "javascript:OpenDirectionsWindow(" + drv["locationId"] + "," + currentLatitude + "," + currentLongitude + ");";

                    // build the marker
                    Resin.ArcWeb_Mapping.MarkerDescription md = new Resin.ArcWeb_Mapping.MarkerDescription();
                    Resin.ArcWeb_Mapping.Point pointLocation = new Resin.ArcWeb_Mapping.Point();
                    pointLocation.x = (double)drv["longitude"];
                    pointLocation.y = (double)drv["latitude"];

                    md.location = pointLocation;
                    md.name = "triangle";
                    md.iconDataSource = "ESRI.Simple.Icons";
                    md.color = "255,0,0";
                    // The label pairs the row's 1-based number with the summed value from the last
                    // column; for example, the first row with a value of 12 becomes "1(12)".
                    md.label = (e.Item.ItemIndex + 1).ToString() + "(" + drv[drv.DataView.Table.Columns.Count - 1].ToString() + ")";
                    
                    Resin.ArcWeb_Mapping.LabelDescription ld = new Resin.ArcWeb_Mapping.LabelDescription();
                        ld.outlineColor = "255,255,255";
                        ld.fontSize = 14;
                        ld.valignment = "center";

                    md.labelDescription = ld;

                    this.markerAl.Add(md);

                    // set the number in the 'numbers' display column
                    e.Item.Cells[1].Text = (e.Item.ItemIndex + 1) + ".";
                    }
                }
        }
		}

}
