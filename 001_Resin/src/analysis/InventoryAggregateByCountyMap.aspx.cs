/*
 * Draws a county color map of inventory totals for one resource and data descriptor, alongside a
 * data grid and legend. On first load it fills the resource list, that resource's descriptors, and
 * a checkbox list of map layers fetched from the mapping service for the county extent. The map
 * button sums Inventory values per county, or per 1,000 residents when the query string has
 * perCapita=true. It binds one of two grids, splits the maximum value into four ranges for the
 * legend, colors each county by its range, and requests a thematic map image whose URL goes to
 * imgMap. Changing the resource refills the descriptor list and, on postback, redraws the map.
 */
namespace Resin.analysis
{
	using System;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Data.SqlClient;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Configuration;

	using Resin;
	using Resin.ArcWeb_Mapping;
	using Envelope = Resin.ArcWeb_Mapping.Envelope;
	using Resin.ArcWeb_Authentication;

	public class InventoryAggregateByCountyMap : ResinAnalysisPage
	{
		/// <summary>
		/// Sets the per-capita number format and the step between fractional ranges. Example: 2
		/// gives "{0:#,##0.#0}" and a step of 0.01.
		/// </summary>
		protected int decimalPlaces;

		protected System.Web.UI.WebControls.Panel selectionControls;
		protected System.Web.UI.WebControls.ListBox resourceId;
		protected System.Web.UI.WebControls.ListBox dataDescriptorId;
		protected System.Web.UI.WebControls.CheckBoxList layers;
		protected System.Web.UI.WebControls.Button getMapButton;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.DataGrid dg;
		protected System.Web.UI.WebControls.DataGrid dgPerCapita;
		protected System.Web.UI.WebControls.Image imgMap;

		protected System.Web.UI.WebControls.Label redLabel2;
		protected System.Web.UI.WebControls.Label orangeLabel1;
		protected System.Web.UI.WebControls.Label orangeLabel2;
		protected System.Web.UI.WebControls.Label yellowLabel1;
		protected System.Web.UI.WebControls.Label yellowLabel2;
		protected System.Web.UI.WebControls.Label greenLabel1;
		protected System.Web.UI.WebControls.Label greenLabel2;

		protected System.Web.UI.HtmlControls.HtmlTable legendTable;

		private Resin.ArcWeb_Mapping.MapImage image;
		private Resin.ArcWeb_Mapping.MapImageOptions mio;
		private Resin.ArcWeb_Mapping.MapImageSize mis;
		private Resin.ArcWeb_Mapping.Envelope env;
		private	string dataSource;
		private NameValueCollection nvc;

		/// <summary>
		/// Copied into the map image size in OnInit.
		/// </summary>
		protected int mapWidth;
		protected int mapHeight;

		private bool perCapita;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
			{
				PopulateLists();
			}
		}
		
		private void PopulateLists()
		{
			SqlCommand com = new SqlCommand();
			com.CommandText = "SELECT id, LEFT(name, 50) as name FROM Resource ORDER BY name;";
			com.Connection = this.conn;

			if (com.Connection.State != System.Data.ConnectionState.Open) 
			{
				com.Connection.Open();
			}
			SqlDataReader dr = com.ExecuteReader();
			this.resourceId.DataSource = dr;
			this.resourceId.DataTextField = "name";
			this.resourceId.DataValueField = "id";
			this.resourceId.DataBind();
			dr.Close();
			// The first resource is chosen and the change handler called directly, so the
			// descriptor list is filled on first load. IsPostBack is false here, so no map is
			// drawn yet.
			this.resourceId.SelectedIndex = 0;
			this.resourceId_SelectedIndexChanged(this.resourceId, null);
			// The handler above also closes the connection; this closes it again after the reader
			// work.
			this.conn.Close();

			// Lists the layers the service offers for the county envelope, reversed before the
			// checkboxes are built.
			Layer[] layerInfo =	image.getLayerInfoForExtent(this.dataSource, this.mis, this.env);
			ArrayList layerList = new ArrayList(layerInfo);
			layerList.Reverse();
			string[] displayLayers = new string[]{"U.S. Cities", "Major Highways"};

			foreach(Layer l in layerList)
			{
				// County boundaries get no checkbox, so users cannot toggle them.
				if(l.layerName != "County Boundaries")
				{
					ListItem li = new ListItem(l.layerName, l.visibility);
					foreach(string layer in displayLayers)
					{
						// Selected is reset for each candidate and the loop breaks on a match, so
						// an item ends selected only when its name is in displayLayers.
						li.Selected = false;
						if(l.layerName == layer)
						{
							li.Selected = true;
							break;
						}
					}
					this.layers.Items.Add(li);					
				}
			}
		}

		#region Web controls generated code
		override protected void OnInit(EventArgs e)
		{
			base.OnInit(e);
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();

			this.perCapita = false;
			// The compare ignores case, so "TRUE" or "True" enables per-capita mode; any other
			// value or none leaves it off.
			String perCapitaString = this.Request.Params["perCapita"];
			if(perCapitaString != null && String.Compare(perCapitaString, "true", true) == 0)
				this.perCapita = true;

			this.resourceId.SelectedIndexChanged += new System.EventHandler(this.resourceId_SelectedIndexChanged);
			this.getMapButton.Click += new System.EventHandler(this.getMapButton_Click);

			this.image = new Resin.ArcWeb_Mapping.MapImage();
		
			this.mio = new MapImageOptions();

			// Supplies the username and password used later to get the mapping service token.
			this.nvc = ConfigurationSettings.GetConfig("esriSettings") as NameValueCollection;
			this.dataSource = "ESRI.Thematic.US";

			this.mis = new MapImageSize();
			this.mis.width = this.mapWidth;
			this.mis.height = this.mapHeight;
			
			this.mio.mapImageSize = this.mis;
			
			this.env = new Envelope();
			// The envelope spans the county collection's bounds, so the map frames all counties.
			this.env.minx = (double)this.so.CountyCollection.MinX;
			this.env.maxx = (double)this.so.CountyCollection.MaxX;
			this.env.miny = (double)this.so.CountyCollection.MinY;
			this.env.maxy = (double)this.so.CountyCollection.MaxY;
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

		/// <summary>
		/// resourceId_SelectedIndexChanged calls this method on postback, so a request that also
		/// clicks the button would reach it twice; the flag makes the second call return at once.
		/// </summary>
		private bool alreadyDone = false;
		private void getMapButton_Click(object sender, System.EventArgs e)
		{	
			if(alreadyDone == true)
				return;
			
			SqlCommand com = new SqlCommand();
			com.Connection = this.conn;

			if(this.perCapita)
			{
				// The LEFT JOIN keeps counties with no inventory, and ISNULL turns their empty sum
				// into 0. Example: 50 units in a county of 25,000 people gives 50 / 25 = 2 per
				// 1,000.
				com.CommandText = @"
					SELECT c.code as countyCode, c.name as countyName, c.id as countyId, c.population, ISNULL(CONVERT(decimal, SUM(i.value)) / (CONVERT(decimal, c.population) / 1000), 0.0) as value
					FROM County c
					LEFT OUTER JOIN Inventory i
					ON i.resourceId = @resourceId
					AND i.dataDescriptorId = @dataDescriptorId
					AND i.locationId IN
						(SELECT id
						FROM Location
						WHERE countyId = c.id)
					GROUP BY c.code, c.name, c.id, c.population
					ORDER BY countyName;";
			} else {
				com.CommandText = @"
					SELECT c.code as countyCode, c.name as countyName, c.id as countyId, ISNULL(SUM(i.value), 0.0) as value
					FROM County c
					LEFT OUTER JOIN Inventory i
					ON i.resourceId = @resourceId
					AND i.dataDescriptorId = @dataDescriptorId
					AND i.locationId IN
						(SELECT id
						FROM Location
						WHERE countyId = c.id)
					GROUP BY c.code, c.name, c.id
					ORDER BY countyName;";
			}

			com.Parameters.Add("@resourceId", this.resourceId.SelectedValue);
			com.Parameters.Add("@dataDescriptorId", this.dataDescriptorId.SelectedValue);

			SqlDataAdapter sda = new SqlDataAdapter(com);
			
			DataTable dt = new DataTable();
			sda.Fill(dt);
			
			if(this.perCapita)
			{
				dgPerCapita.Columns[2].HeaderText = this.resourceId.SelectedItem.Text +  " - " +
					this.dataDescriptorId.SelectedItem.Text + " per 1,000 people";
				dgPerCapita.DataSource = dt;
				String format = "";
				// Builds decimalPlaces minus one optional digits before a fixed last digit;
				// decimalPlaces 3 gives "{0:#,##0.##0}".
				for(int i=1; i<this.decimalPlaces; i++)
				{
					format += "#";
				}
				((BoundColumn)this.dgPerCapita.Columns[2]).DataFormatString = "{0:#,##0." + format + "0}";
				dgPerCapita.DataBind();
				this.dg.Visible = false;
			}
			else
			{
				dg.Columns[1].HeaderText = this.resourceId.SelectedItem.Text +  " - " +
					this.dataDescriptorId.SelectedItem.Text;
				dg.DataSource = dt;
				dg.DataBind();
				this.dgPerCapita.Visible = false;
			}

			Authentication authentication = new Authentication();
			String token = authentication.getToken(this.nvc["username"], this.nvc["password"]);

			this.mio.dataSource = this.dataSource;
			
			decimal maxValue = new decimal(0);
			decimal minValue = new decimal(0);
			foreach(DataRow dr in dt.Rows)
			{
				if(this.perCapita)
				{
					if((decimal)dr["value"] > maxValue)
						maxValue = (decimal)dr["value"];
					if((decimal)dr["value"] != new decimal(0) &&
						(decimal)dr["value"] < minValue)
						minValue = (decimal)dr["value"];
				}
				else
				{
					if((int)dr["value"] > maxValue)
						maxValue = (int)dr["value"];
				}
			}
			Layer l = null;

			int numClasses = 0;
			// When both extremes stay zero, no legend rows are drawn.
			if(!(minValue == new decimal(0) && maxValue == new decimal(0)))
			numClasses = 4;

			decimal[] range = new decimal[8];

			// Whole-number classes. Example: max 100 gives 1-25, 26-50, 51-75, 76-100.
			if(this.perCapita == false && maxValue >= new decimal(8))
			{
				range[0] = 1;
				range[1] = Math.Round(maxValue * new decimal(.25),0);
				range[2] = range[1] + new decimal(1);
				range[3] = Math.Round(maxValue * new decimal(.50),0);
				range[4] = range[3] + new decimal(1);
				range[5] = Math.Round(maxValue * new decimal(.75),0);
				range[6] = range[5] + new decimal(1);
				range[7] = maxValue;
			}
			else
			{
				// Fractional classes, used for per-capita values and for totals below 8. Example:
				// decimalPlaces 2 and max 3 give 0.01-0.75, 0.76-1.5, 1.51-2.25, 2.26-3.
				string formatLeaf = "";
				for(int i=1; i<this.decimalPlaces; i++)
				{
					formatLeaf += "0";
				}
				
				decimal rangeIncrement = decimal.Parse("0." + formatLeaf + "1");

				range[0] = rangeIncrement;
				range[1] = Math.Round(maxValue * new decimal(.25),this.decimalPlaces);
				range[2] = range[1] + rangeIncrement;
				range[3] = Math.Round(maxValue * new decimal(.50),this.decimalPlaces);
				range[4] = range[3] + rangeIncrement;
				range[5] = Math.Round(maxValue * new decimal(.75),this.decimalPlaces);
				range[6] = range[5] + rangeIncrement;
				range[7] = Math.Round(maxValue,this.decimalPlaces);
			}

			ThematicOptions to = new ThematicOptions();
			// The service is always asked for at least two classes, even when the legend has none.
			to.numberOfClasses = Math.Max(numClasses, 2);
			to.geographyLevel = "County";

			string[] colorCodes = new string[]{"CEE5C8","A4D4AE","52BA82","00865F"};

			// Legend row i pairs colorCodes[i] with range[2i] to range[2i+1].
			for(int i=0; i<numClasses; i++)
			{
				HtmlTableRow tr = new HtmlTableRow();
				
				HtmlTableCell td = new HtmlTableCell();
				td.BgColor = "#" + colorCodes[i];
				td.InnerHtml = "&nbsp;";
				tr.Cells.Add(td);
				
				td = new HtmlTableCell();
				td.InnerText = range[i * 2] + " - " + range[i * 2 + 1];
				tr.Cells.Add(td);

				legendTable.Rows.Add(tr);
			}

			// Maps each county code to its position in the collection; colorValues uses the same
			// positions as keys, which links each county to its color.
			Resin.ArcWeb_Mapping.KeyValue[] codeValues = new Resin.ArcWeb_Mapping.KeyValue[so.CountyCollection.Items.Count];
			for(int i=0; i<so.CountyCollection.Items.Count; i++)
			{
				Resin.ArcWeb_Mapping.KeyValue kv = new Resin.ArcWeb_Mapping.KeyValue();
				kv.key = (string)so.CountyCollection.ToArray()[i].Code;
				kv.value = i.ToString();
				codeValues[i] = kv;
			}

			Resin.ArcWeb_Mapping.KeyValue[] colorValues = new Resin.ArcWeb_Mapping.KeyValue[so.CountyCollection.Items.Count];
			for(int i=0; i<so.CountyCollection.Items.Count; i++)
			{
				Resin.ArcWeb_Mapping.KeyValue kv = new Resin.ArcWeb_Mapping.KeyValue();
				kv.key = i.ToString();
				// The query groups by county code, so the first matching row holds this county's
				// value.
				DataRow[] drArray = dt.Select("countyCode = " + so.CountyCollection.ToArray()[i].Code);

				if(this.perCapita)
				{
					decimal rowValue = (decimal)drArray[0]["value"];
					// Zero gets its own color. range[1], range[3] and range[5] are the upper
					// bounds of the first three classes, and anything higher takes the last color.
					// Example: with max 100, a value of 30 is above 25 and at most 50, so it takes
					// the second class.
					if(rowValue == new decimal(0))
					{
						kv.value = "204,204,204";
					} 
					else if(rowValue <= range[1] && rowValue > new decimal(0))
					{
						kv.value = "206,229,200";
					} 
					else if(rowValue <= range[3])
					{
						kv.value = "164,212,174";
					} 
					else if(rowValue <= range[5])
					{
						kv.value = "82,186,130";
					} 
					else 
					{
						kv.value = "0,134,95";
					}	
				} 
				else 
				{
					int rowValue = (int)drArray[0]["value"];
					if(rowValue == 0)
					{
						kv.value = "204,204,204";
					} 
					else if(rowValue <= range[1] && rowValue > 0)
					{
						kv.value = "206,229,200";
					} 
					else if(rowValue <= range[3])
					{
						kv.value = "164,212,174";
					} 
					else if(rowValue <= range[5])
					{
						kv.value = "82,186,130";
					} 
					else 
					{
						kv.value = "0,134,95";
					}
				}
				
				
				colorValues[i] = kv;
			}

			to.codeColorValues = colorValues;

			ArrayList al = new ArrayList();
			
			// Each checkbox becomes a layer, on when checked and off otherwise.
			foreach(ListItem lui in this.layers.Items)
			{
				l = new Layer();
				l.layerName = lui.Text;
				l.visibility = (lui.Selected == true) ? "on" : "off";
				al.Add(l);
			}

			this.mio.displayLayers = (Resin.ArcWeb_Mapping.Layer[])al.ToArray(new Resin.ArcWeb_Mapping.Layer().GetType());
			this.mio.drawScaleBar = true;

			// The token, envelope, options, county code map and thematic options go to the
			// service, and the returned image URL is shown.
			MapImageInfo mii = image.getThematicMap(this.env, this.mio, codeValues, to, token);
			imgMap.ImageUrl = mii.mapUrl;

			legendTable.Visible = true;
			imgMap.Visible = true;
			alreadyDone = true;
		}
		
		private void resourceId_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			SqlCommand com = new SqlCommand();
			com.Connection = this.conn;
			com.CommandText = @"
				SELECT dataDescriptorId, ISNULL(aggregateLabel, outputLabel) as aggregateLabel
				FROM DataDescriptorsByResourceType v
				JOIN Resource r
				ON r.resourceTypeId = v.resourceTypeId
				AND r.id = @resourceId
				ORDER BY v.displayOrder;";
			com.Parameters.Add("@resourceId", this.resourceId.SelectedValue);

			if (com.Connection.State != System.Data.ConnectionState.Open) 
			{
				com.Connection.Open();
			}
			SqlDataReader dr = com.ExecuteReader();
			this.dataDescriptorId.DataSource = dr;
			this.dataDescriptorId.DataValueField = "dataDescriptorId";
			this.dataDescriptorId.DataTextField = "aggregateLabel";
			this.dataDescriptorId.DataBind();
			this.dataDescriptorId.SelectedIndex = 0;
			dr.Close();
			com.Connection.Close();

			// On postback a new resource redraws the map at once, using its first descriptor.
			if(this.IsPostBack)
				getMapButton_Click(sender, e);

			// Registers a startup script that puts focus back on the resource list.
			this.RegisterStartupScript("focusREsourceId", "<script language='javascript'>\n//<!--\ndocument.forms[0].elements['resourceId'].focus();\n-->\n</script>");
		}
	}
}
