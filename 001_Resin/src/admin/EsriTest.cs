/*
 * An admin test page that geocodes a stored location through the ArcWeb services and draws a map
 * of the result. On the first request the list box is filled with every Location's name and id,
 * and choosing an entry copies that location's address, city, state and zip into the text boxes.
 * The button gets a token with the configured credentials and sends the text box values to the
 * address finder. It then shows the first candidate's x and y and binds all candidates to the
 * grid. The same token is passed to GetMap, which requests a map for that first point and lists
 * the returned layers on the page.
 */
using System;
using System.Data;
using System.Configuration;
using System.Collections.Specialized;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text;

using Resin.ArcWeb_Authentication;
using Resin.ArcWeb_AddressFinder;
using Resin.ArcWeb_Mapping;
using Envelope = Resin.ArcWeb_Mapping.Envelope;

namespace Resin.admin
{
	/// <summary>
	/// Summary description for EsriTest.
	/// </summary>
	public class EsriTest :Resin.admin.ResinAdminPage
	{
		protected System.Web.UI.WebControls.ListBox location;
		protected System.Web.UI.WebControls.TextBox	street;
		protected System.Web.UI.WebControls.TextBox	city;
		protected System.Web.UI.WebControls.TextBox	state;
		protected System.Web.UI.WebControls.TextBox	zip;
		protected System.Web.UI.WebControls.Button	getCoordsButton;
		protected System.Web.UI.WebControls.DataGrid dgLocationInfo;
		protected System.Web.UI.WebControls.Image mapImage;
		protected System.Web.UI.WebControls.Label	esriX;
		protected System.Web.UI.WebControls.Label	esriY;

		SqlDataAdapter	sda;
		DataSet			ds;
		string			esriUsername;
		string			esriPassword;

	#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Both credentials come from the esriSettings configuration section, read as a
			// name/value collection on every request.
			esriUsername = ((NameValueCollection)System.Configuration.ConfigurationSettings.GetConfig("esriSettings"))["username"];
			esriPassword = ((NameValueCollection)System.Configuration.ConfigurationSettings.GetConfig("esriSettings"))["password"];

			getCoordsButton.Click += new System.EventHandler(this.getCoordsButton_Click);
			location.SelectedIndexChanged += new System.EventHandler(this.location_SelectedIndexChanged);

			// The handlers are attached before base.OnInit, whose admin check may redirect away
			// from the page.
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

		#region Page Methods
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Binding only on the first request keeps the list from being rebuilt on postbacks,
			// which would drop the user's selection before the change event reads it.
			if(!IsPostBack)
			{
				PopulateControls();
			}
		}
		private void PopulateControls()
		{

			ds = new DataSet();
			// Fill adds one table to the empty data set, so Tables[0] below is the Location list.
			FillDataSet(ref ds);
			location.DataSource = ds.Tables[0];
			location.DataTextField = "name";
			location.DataValueField = "id";
			location.DataBind();
		}
		private void FillDataSet(ref DataSet ds)
		{
			sda = new SqlDataAdapter("SELECT id, name FROM Location ORDER BY name;", conn);
			sda.Fill(ds);
		}

		private void location_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			sda = new SqlDataAdapter(@"
				SELECT address, c.name as city, s.name as state, zipCode as zip
				FROM Location l
				JOIN City c on l.cityId = c.id
				JOIN State s on l.stateId = s.id
				WHERE l.id = @id;", conn);
			// The selected value is the location id as a string, taken from the DataValueField set
			// when the list was bound.
			sda.SelectCommand.Parameters.Add("@id", location.SelectedValue);
			ds = new DataSet();
			sda.Fill(ds);

			// Clearing first means that a location with no matching row leaves all four boxes
			// empty, for example one whose cityId or stateId has no City or State row under the
			// inner joins.
			street.Text	= String.Empty;
			city.Text	= String.Empty;
			state.Text	= String.Empty;
			zip.Text	= String.Empty;

			if(ds.Tables[0].Rows.Count > 0)
			{
				DataRow dr = ds.Tables[0].Rows[0];

				street.Text	= dr["address"].ToString();
				city.Text	= dr["city"].ToString();
				state.Text	= dr["state"].ToString();
				zip.Text	= dr["zip"].ToString();
			}
		}


		/// <summary>
		/// Requests a 1000 by 1000 pixel map with a 25 mile circle and a cross marker labelled
		/// center at point. It then shows the map image and writes the layer list and the extent's
		/// bounds as labels on the page.
		/// </summary>
		private void GetMap( Resin.ArcWeb_Mapping.Point point, string token )
		{
			String dataSource   = "GDT.Streets.US";

			MapImage mapImageService = new MapImage();

			MapImageOptions mio = new MapImageOptions();
			mio.dataSource = dataSource;

			MapImageSize size = new MapImageSize();
			size.height = 1000;
			size.width  = 1000;

			mio.mapImageSize = size;

			CircleDescription myCircle = new CircleDescription();
			myCircle.center     = point;
			myCircle.radius     = 25;
			myCircle.radiusUnits = "miles";

			mio.circles = new CircleDescription[]{myCircle};

			MarkerDescription myMarker = new MarkerDescription();
			myMarker.iconDataSource = "ESRI.Simple.Icons";
			myMarker.name           = "cross";
			myMarker.location       = point;
			myMarker.label          = "center";
		
			LabelDescription myLabel = new LabelDescription();
			myLabel.transparency = 1;
			myLabel.fontSize     = 128;		
			myMarker.labelDescription = myLabel;

			mio.markers = new MarkerDescription[]{myMarker};


			// The extent is fixed and does not depend on point; its four bounds are echoed at the
			// end of the method.
			Envelope ev = new Envelope();
			ev.minx = -77.7;
			ev.maxx = -75.5;
			ev.miny = 40.8;
			ev.maxy = 41.2;
	
			// try to get layer info
			Layer[] layers = mapImageService.getLayerInfoForExtent(dataSource, size, ev);

			// turn on the layer of interest for each state (if it has any)
			foreach(Layer l in layers)
			{
				// Layers other than these two keep the visibility the service returned for this
				// extent.
				switch(l.layerName)
				{
					case "US MSA Boundaries":
						l.visibility = "on";
						break;
					case "Major Parks":
						l.visibility = "off";
						break;
					default:
						break;
				}
			}
			// hard code add the layers that are on and of interest for PA


			Layer myLayer = new Layer();
			myLayer.layerName   = "US MSA Boundaries";
			myLayer.visibility  = "off";

			// The layer array, with the visibility changes above, is what the map request uses to
			// decide which layers to draw.
			mio.displayLayers = layers;

			ThematicOptions to = new ThematicOptions();
			to.numberOfClasses = 2;

			// The token from getCoordsButton_Click authorises the map request.
			MapImageInfo map = mapImageService.getMap( ev, mio, token );

			mapImage.ImageUrl = map.mapUrl;

			Label l3 = new Label();
			for(int j = 0; j < layers.Length; j++)
			{
				// Each line gives one layer's name and final visibility, so the output matches
				// what was sent in displayLayers.
				l3.Text += layers[j].layerName + ": " + layers[j].visibility + "<br>" + Environment.NewLine;
			}
			// Added to the end of the page's control collection, so it renders after the existing
			// markup.
			Page.Controls.Add(l3);

			Label l2 = new Label();
			l2.Text = ev.minx.ToString() + " " + ev.maxx.ToString() + " " + ev.miny.ToString() + " " + ev.maxy.ToString();
			Page.Controls.Add(l2);
		}

		private void getCoordsButton_Click(object sender, System.EventArgs e)
		{
			Authentication	auth =new Authentication();
			// One token is fetched per click and used for both the address lookup and the map.
			string			token = auth.getToken(esriUsername, esriPassword);

			AddressFinder	finder =new AddressFinder();
			Address			myAddress =new Address();
			myAddress.street		=street.Text;
			myAddress.city			=city.Text;
			myAddress.state_prov	=state.Text;
			// The zip code goes into the address's zone field and the state text into state_prov.
			myAddress.zone			=zip.Text;

			AddressFinderOptions options =new AddressFinderOptions();
			options.dataSource="GDT.Streets.US";

			LocationInfo coords =finder.findAddress(myAddress, options, token);
			// With no candidate, nothing on the page is updated and no map is requested.
			if((coords.candidates!=null)&&(coords.candidates.Length>0))
			{
				esriX.Text=coords.candidates[0].point.x.ToString();
				esriY.Text=coords.candidates[0].point.y.ToString();

				// GetMap takes the mapping service's Point type, so the first candidate's x and y
				// are copied into a new one.
				Resin.ArcWeb_Mapping.Point point =new Resin.ArcWeb_Mapping.Point();
				point.x = coords.candidates[0].point.x;
				point.y = coords.candidates[0].point.y;

				StringBuilder potMatches =new StringBuilder();
				for(int i=0; i<coords.candidates.Length; i++)
				{
					potMatches.Append(@"\n" + coords.candidates[i].description1);
				}

				// The grid lists every candidate, while only the first one sets the labels and the
				// map.
				dgLocationInfo.DataSource = coords.candidates;
				dgLocationInfo.DataBind();
				this.GetMap(point, token);
			}
		}
		#endregion

	}
}
