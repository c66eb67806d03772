using System.Text;
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Resin.ArcWeb_RouteFinder;

namespace Resin.analysis
{
	/// <summary>
	/// Generates directions in text and map form from a Location to an inputted Point (x,y).
	/// Requires URL params locationId, x, y.
	/// </summary>
	public class Directions : ResinAnalysisPage
	{
		// Option to retrieve close up image of location
		// Can only set in Directions.aspx.cs file, not in the querystring.
		protected bool showEndPointCloseUp = false;

		protected Label locationName;
		protected Label totalDescription;
		protected Image imgMap;
		protected Image imgEndMap;
		protected DataGrid dgDescription;
		
		protected virtual void Page_Load(System.Object sender, System.EventArgs e) 
		{

			//GET LOCATION (END) X,Y
			Point locationPoint = new Point();

			RouteStop mapEnd = new RouteStop(); 
			
			SqlCommand com = new SqlCommand();
			com.Connection = conn;

			com.CommandText = "SELECT * FROM Location WHERE id = @id;";
			com.Parameters.Add("@id", Request.Params["locationId"]);
			com.Connection.Open();
			SqlDataReader sdr = com.ExecuteReader();

			// When no location is found, the reader and connection are closed before the exception
			// is thrown.
			if (sdr.Read())
			{
				locationName.Text = sdr.GetString(sdr.GetOrdinal("name"));
				locationPoint.x = sdr.GetDouble(sdr.GetOrdinal("longitude"));
				locationPoint.y = sdr.GetDouble(sdr.GetOrdinal("latitude"));

				mapEnd.point = locationPoint;
				mapEnd.description= sdr.GetString(sdr.GetOrdinal("name"));

				sdr.Close();
				com.Connection.Close();
			}
			else
			{
				sdr.Close();
				com.Connection.Close();
				throw new InvalidOperationException("No location found where id = " + Request.Params["locationId"] + ".");
			}

			//GET INPUT (START) X,Y
			Point inputPoint = new Point();
			// Double.Parse throws on non-numeric input and reads the value in the server's current
			// culture.
			inputPoint.x = Double.Parse(Request.Params["x"]);
			inputPoint.y = Double.Parse(Request.Params["y"]);

			RouteStop mapStart = new RouteStop();
			mapStart.point = inputPoint;
			mapStart.description = "Starting Point";


			//CALL ARCWEB FOR DIRECTIONS			
			// stops - route starting point followed by ending point
			RouteStop[] stops = {mapStart, mapEnd};
			
			// options
			RouteFinderOptions routeFinderOptions = new RouteFinderOptions();
			routeFinderOptions.dataSource = "TA.Streets.US";
			routeFinderOptions.returnDirections = true;
			routeFinderOptions.returnGeometry = true;
			// for getting the map image of the generated driving directions..
			routeFinderOptions.returnMap = true;

			// label that accompanies the markers on the map
			LabelDescription label = new LabelDescription();
			label.fontSize = 14;
			// Colours are "R,G,B" strings, giving black label text with a white outline.
			label.fontColor = "0,0,0";
			label.outlineColor = "255,255,255";

			// start marker which is the same as the input field point
			MarkerDescription startMarker = new MarkerDescription();
			startMarker.location = inputPoint;
			startMarker.iconDataSource = "ESRI.Simple.Icons";
			startMarker.name = "triangle";
			startMarker.label = "Start";
			startMarker.labelDescription = label;

			// destination marker which is the same as the input location point
			MarkerDescription destinationMarker = new MarkerDescription();
			destinationMarker.location = locationPoint;
			destinationMarker.iconDataSource = "ESRI.Simple.Icons";
			destinationMarker.name = "triangle";
			destinationMarker.label = "End";
			destinationMarker.labelDescription = label;

			// add the markers to the route
			routeFinderOptions.mapImageOptions = new MapImageOptions();
			routeFinderOptions.mapImageOptions.markers = new MarkerDescription[] {startMarker, destinationMarker};

			// get the token which is going to be passed in to the Web Service methods
			ArcWeb_Authentication.Authentication authentication = new ArcWeb_Authentication.Authentication();
			// One token is fetched per request and passed to every service call below, including
			// the close-up map.
			string token = authentication.getToken(EsriObject.Username, EsriObject.Password);

			// create our route and return our route info.
			RouteFinder routeFinder = new RouteFinder();
			RouteInfo routeInfo = routeFinder.findRoute(stops, routeFinderOptions, token);

			//SHOW MAP
			imgMap.ImageUrl = routeInfo.mapImageInfo.mapUrl;

			//SHOW DRIVING DIRECTIONS
			totalDescription.Text = routeInfo.totalDescription.description1 
				+ "<br>" + routeInfo.totalDescription.description2
				+ "<br>" + routeInfo.totalDescription.description3;

			// The data source has to stay an ICollection, because dgDescription_ItemDataBound
			// casts it to read its count.
			dgDescription.DataSource = routeInfo.segDescriptions;
			dgDescription.DataBind();

			//IF REQUIRED SHOW END POINT CLOSE UP
			if (showEndPointCloseUp)
			{
				ArcWeb_Mapping.MapImage mapImage = new ArcWeb_Mapping.MapImage();
				ArcWeb_Mapping.MapImageOptions endMapOptions = new ArcWeb_Mapping.MapImageOptions();
				endMapOptions.dataSource = "GDT.Streets.US";

				// marker on the location point
				ArcWeb_Mapping.Point endPoint = new ArcWeb_Mapping.Point();
				endPoint.x = locationPoint.x;
				endPoint.y = locationPoint.y;

				ArcWeb_Mapping.MarkerDescription endMarker = new ArcWeb_Mapping.MarkerDescription();
				endMarker.location = endPoint;
				endMarker.iconDataSource = "ESRI.Simple.Icons";
				endMarker.name = "triangle";
				endMapOptions.markers = new ArcWeb_Mapping.MarkerDescription[] {endMarker};

				// small extent around the location point
				double offset = 0.001;
				ArcWeb_Mapping.Envelope extent = new ArcWeb_Mapping.Envelope();
				extent.minx = locationPoint.x - offset;
				extent.maxx = locationPoint.x + offset;
				extent.miny = locationPoint.y - offset;
				extent.maxy = locationPoint.y + offset;

				ArcWeb_Mapping.MapImageInfo endMapInfo = mapImage.getMap(extent, endMapOptions, token);
				imgEndMap.ImageUrl = endMapInfo.mapUrl;
			}

		}
		
		protected override void OnInit(EventArgs e)
		{
			// required parameters must be passed
			if (!EsriObject.UseEsri)
				throw new InvalidOperationException("ESRI is not enabled.");
			if (Request.Params["locationId"] == null)
				throw new ArgumentException("Location ID not provided.", "locationId");
			if (Request.Params["x"] == null)
				throw new ArgumentException("Longitude not provided.", "x");
			if (Request.Params["y"] == null)
				throw new ArgumentException("Latitude not provided.", "y");

			// init required designer things
			InitializeComponent();
			// format data grid row
			dgDescription.ItemDataBound += new DataGridItemEventHandler(dgDescription_ItemDataBound);
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}

		private void dgDescription_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			SegDescription seg = e.Item.DataItem as SegDescription;
			
			if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
			{
				// Steps are numbered from 1.
				e.Item.Cells[0].Text = (e.Item.ItemIndex + 1).ToString() + ". ";
				
				// The first step leaves out description1, the last shows all three and the others
				// show the first two; a one-step route takes the first branch.
				if (e.Item.ItemIndex == 0)
				{
					e.Item.Cells[1].Text = seg.description2 + ", " + seg.description3;
				}
				else if (e.Item.ItemIndex == ((ICollection)dgDescription.DataSource).Count - 1)
				{
					e.Item.Cells[1].Text = seg.description1 + ", " + seg.description2 + ", " + seg.description3;
				}
				else
				{
					e.Item.Cells[1].Text = seg.description1 + ", " + seg.description2;
				}
			}
			
		}


	}
}
