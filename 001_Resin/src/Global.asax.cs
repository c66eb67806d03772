/*
 * Runs start-up for the web application. Application_Start builds role home URLs from the virtual
 * path, sets privilege bit values and reads a highlight colour. When the remote geodata service is
 * enabled, it also checks the credentials and loads counties from the live database and the
 * optional demo database. CreateCountyCollection reads each County row, asks the place-finding
 * service for any missing coordinates and writes found values back. Service and save errors are
 * appended as text to the ArrayList under "adminEsriMessages". A failed credential check or an
 * incomplete county turns EsriObject.UseEsri off.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.Services.Protocols;
using System.Data.SqlClient;

namespace Resin
{
	/// <summary>
	/// Summary description for Global.
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		public Global()
		{
			InitializeComponent();
		}	
		
		/// <summary>
		/// Sets Application["appPath"] first, so the home URLs hold the application path.
		/// </summary>
		protected void Application_Start(Object sender, EventArgs e)
		{
			// For a virtual path of "/" the trim gives "" and the result is "/". For "/Resin" it
			// gives "/Resin/". Every home URL below relies on this trailing slash.
			Application["appPath"] = HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/') + "/";
			ResinApplication.defaultHomeUrl = Application["appPath"] + "logout.aspx";
			ResinApplication.adminHomeUrl = Application["appPath"] + "admin/home.aspx";
			ResinApplication.dataManagerHomeUrl = Application["appPath"] + "manager/default.aspx";
			ResinApplication.dataEntererHomeUrl = Application["appPath"] + "dataentry/default.aspx";
			ResinApplication.dataAnalystHomeUrl = Application["appPath"] + "common/Reports.aspx";

			#region create privilege constants
			//
			// input privileges
			//
			InputPrivilege.Admin = 1 << 8;
			// Distinct single bits: Admin is 256, DataManager 128, DataEnterer 64 and DataAnalyst
			// 32.
			InputPrivilege.DataManager = 1 << 7;
			InputPrivilege.DataEnterer = 1 << 6;
			InputPrivilege.DataAnalyst  = 1 << 5;

			//
			// output privileges
			//
			OutputPrivilege.Admin = 1 << 8;
			// The output roles use the same bit positions as the input roles, 256 down to 32, in a
			// separate class.
			OutputPrivilege.SeniorPlanner = 1 << 7;
			OutputPrivilege.ResponseDirector = 1 << 6;
			OutputPrivilege.ExternalVIP = 1 << 5;
			#endregion

			//
			// retrieve appliction-wide emergency color and store it as an application variable
			//
			string emergencyColorSetting = ConfigurationSettings.AppSettings["emergencyColor"];
			Color emergencyColor;
			if (emergencyColorSetting != null)
			{
				//
				// in case there is a leading #
				//
				if (emergencyColorSetting.StartsWith("#"))
				{
					// Drops only the first character, so "#FFCC33" becomes "FFCC33".
					emergencyColorSetting = emergencyColorSetting.Substring(1, emergencyColorSetting.Length - 1);
				}

				// The value is read as three two-digit hex pairs. For "FFCC33" that gives red 0xFF
				// = 255, green 0xCC = 204 and blue 0x33 = 51, with alpha left at 255. Fewer than
				// six characters throws ArgumentOutOfRangeException, and non-hex characters throw
				// FormatException.
				emergencyColor = Color.FromArgb(Int32.Parse(emergencyColorSetting.Substring(0, 2), System.Globalization.NumberStyles.HexNumber), Int32.Parse(emergencyColorSetting.Substring(2, 2), System.Globalization.NumberStyles.HexNumber), Int32.Parse(emergencyColorSetting.Substring(4, 2), System.Globalization.NumberStyles.HexNumber));
				Application["emergencyColor"] = emergencyColor;
			}
			else
			{
				Application["emergencyColor"] = Color.FromArgb(255, 204, 51);
			}

			//
			// esri setup
			//
			NameValueCollection esriSettings = (NameValueCollection) System.Configuration.ConfigurationSettings.GetConfig("esriSettings");
			// A missing esriSettings section yields null, which Init treats as "service off".
			EsriObject.Init(esriSettings);

			//
			// createthe esri message collection so that it is available to other pages
			//
			Application.Add("adminEsriMessages", new ArrayList());

			// Everything inside this block is skipped when the service is disabled. In that case
			// the messages list is created empty and no county collections are stored.
			if (EsriObject.UseEsri)
			{
				Resin.ArcWeb_Authentication.Authentication auth;
				try 
				{
					auth = new Resin.ArcWeb_Authentication.Authentication();
					// Checks the credentials first; if that fails, no county collections are
					// stored and the service is turned off.
					auth.getToken(EsriObject.Username, EsriObject.Password);
				}
				catch (SoapException se)
				{
					((ArrayList) Application["adminEsriMessages"]).Add(se.Message);
					// Only SoapException is caught here. Other exceptions from the service call
					// propagate out of Application_Start.
					EsriObject.UseEsri = false;
					return;
				}

				//
				// create a collection of all of the county objects for the live database and store it as an application variable
				//
				CountyCollection liveCounties = CreateCountyCollection(ConfigurationSettings.AppSettings["connString"]);
				// An empty table only adds a message. The empty collection is still stored and
				// counts as complete.
				if (liveCounties.Items.Count == 0)
				{
					((ArrayList) Application["adminEsriMessages"]).Add("There are no counties defined in the live database.");
				}
				Application.Add("liveCounties", liveCounties);

				//
				// create a collection of all counties for the demo database and store it as an application variable
				//
				string demoConnString = ConfigurationSettings.AppSettings["demoConnString"];
				CountyCollection demoCounties = null;
				// The demo counties are loaded only for a non-empty connection string. Otherwise
				// no "demoCounties" entry is added and the completeness check below skips it.
				if (demoConnString != null && demoConnString.Length > 0)
				{
					demoCounties = CreateCountyCollection(demoConnString);
					if (demoCounties.Items.Count == 0)
					{
						((ArrayList) Application["adminEsriMessages"]).Add("There are no counties defined in the demo database.");
					}
					Application.Add("demoCounties", demoCounties);
				}

				//
				// make sure that all counties have complete information
				//
				if (!liveCounties.IsComplete || (demoCounties != null && !demoCounties.IsComplete)) 
				{
					((ArrayList) Application["adminEsriMessages"]).Add("At least one county record has incomplete coorrdinate information. The system was unable to retrieve the information from ESRI. You may adjust the information by hand in the 'County' database table.");
					// The collections already stored stay in Application state. Only the flag that
					// enables the service is cleared.
					EsriObject.UseEsri = false;
				}


			}
		}

		/// <summary>
		/// Loads every County row joined to its state name on a single connection. It fills in any
		/// missing coordinates from the place-finding service and saves those back. The same
		/// SqlCommand is reused for the UPDATEs after the reader is closed. The connection is
		/// closed in the finally block of the save phase.
		/// </summary>
		private CountyCollection CreateCountyCollection(string connString)
		{
			CountyCollection counties = new CountyCollection();

			SqlCommand cmd = new SqlCommand();
			// The joined state name is needed only to build the place-search text. Column lookups
			// by name throw IndexOutOfRangeException if the table lacks one.
			cmd.CommandText = "SELECT County.*, State.name as stateName" 
				+ " FROM County JOIN State ON County.stateId = State.id;";
			cmd.Connection = new SqlConnection(connString);
			cmd.Connection.Open();
			SqlDataReader dr = cmd.ExecuteReader();
			while (dr.Read())
			{
				County county = new County();

				int ordinal = dr.GetOrdinal("id");
				if (!dr.IsDBNull(ordinal))
				{
					// NULL columns are skipped, leaving the County default: a null string, or
					// Double.MaxValue for coordinates.
					county.Id = dr.GetInt32(ordinal).ToString();
				}

				ordinal = dr.GetOrdinal("name");
				if (!dr.IsDBNull(ordinal))
				{
					county.Name = dr.GetString(ordinal);
				}

				ordinal = dr.GetOrdinal("code");
				if (!dr.IsDBNull(ordinal))
				{
					county.Code = dr.GetString(ordinal);
				}

				ordinal = dr.GetOrdinal("latitude");
				if (!dr.IsDBNull(ordinal))
				{
					county.Latitude = dr.GetDouble(ordinal);
				}

				ordinal = dr.GetOrdinal("longitude");
				if (!dr.IsDBNull(ordinal))
				{
					county.Longitude = dr.GetDouble(ordinal);
				}

				ordinal = dr.GetOrdinal("minX");
				if (!dr.IsDBNull(ordinal))
				{
					county.MinX = dr.GetDouble(ordinal);
				}

				ordinal = dr.GetOrdinal("maxX");
				if (!dr.IsDBNull(ordinal))
				{
					county.MaxX = dr.GetDouble(ordinal);
				}

				ordinal = dr.GetOrdinal("minY");
				if (!dr.IsDBNull(ordinal))
				{
					county.MinY = dr.GetDouble(ordinal);
				}

				ordinal = dr.GetOrdinal("maxY");
				if (!dr.IsDBNull(ordinal))
				{
					county.MaxY = dr.GetDouble(ordinal);
				}
				
				//
				// attempt to set the coordinates from ESRI if they are incomplete
				//
				if (!county.HasCoords)
				{
					// Every county that lacks coordinates gets its own token request and lookup.
					// Only SoapException is caught, so a NULL state name or another error ends the
					// whole load.
					try 
					{
						ordinal = dr.GetOrdinal("stateName");
						string stateName = dr.GetString(ordinal);

						Resin.ArcWeb_Authentication.Authentication auth = new Resin.ArcWeb_Authentication.Authentication();
						string token = auth.getToken(EsriObject.Username, EsriObject.Password);

						Resin.ArcWeb_PlaceFinder.PlaceFinder finder = new Resin.ArcWeb_PlaceFinder.PlaceFinder();
						Resin.ArcWeb_PlaceFinder.PlaceFinderOptions options = new Resin.ArcWeb_PlaceFinder.PlaceFinderOptions();
						options.dataSource = "ESRI.Gazetteer.World";
						options.filterCountry = "US";
						options.filterType = "H";
						options.count = 1;
						options.startIndex = 0;

						// A county named "Adams" in state "Ohio" is searched as "Adams County,
						// Ohio".
						string findPlaceStr = county.Name + " County, " + stateName;
						Resin.ArcWeb_PlaceFinder.LocationInfo info = finder.findPlace(findPlaceStr, options, token);
						
						// Coordinates are copied only for exactly one candidate. Point y becomes
						// Latitude and x becomes Longitude. Zero or several candidates leave the
						// coordinates unset, with a message added.
						if (info.candidates != null && info.candidates.Length == 1)
						{
							Resin.ArcWeb_PlaceFinder.Location place = info.candidates[0];
							county.Latitude = place.point.y;
							county.Longitude = place.point.x;
							county.MinX = place.locationExtent.minx;
							county.MaxX = place.locationExtent.maxx;
							county.MinY = place.locationExtent.miny;
							county.MaxY = place.locationExtent.maxy;

							// Marks the county for the write-back pass after the reader closes.
							county.UpdateCoords = true;
						}
						else if (info.candidates == null || info.candidates.Length == 0)
						{
							((ArrayList) Application["adminEsriMessages"]).Add("ESRI found no match for '" + findPlaceStr + "'");
						}
						else if (info.candidates.Length > 1)
						{
							((ArrayList) Application["adminEsriMessages"]).Add("ESRI found multiple matches for '" + findPlaceStr + "'");							
						}
					}
					catch (SoapException se)
					{
						((ArrayList) Application["adminEsriMessages"]).Add(se.Message);
					}
				}
				// Each county is added whatever the lookup outcome. One left without coordinates
				// later makes IsComplete false.
				counties.Items.Add(county);
			}

			// The reader must be closed before the same connection can run the UPDATE statements
			// below.
			dr.Close();

			//
			// save back stuff that we got from esri
			//
			try 
			{
				foreach (County county in counties.Items)
				{
					if (county.UpdateCoords)
					{
						// The command is reused with its open connection, and all six coordinates
						// are written for the row's id.
						cmd.CommandText = @"
						UPDATE County 
						SET latitude = @latitude, longitude = @longitude, minX = @minX, maxX = @maxX, minY = @minY, maxY = @maxY
						WHERE id = @id;";
						// Clearing is needed because the same parameter names are added again for
						// every county.
						cmd.Parameters.Clear();
						cmd.Parameters.Add("@latitude", county.Latitude);
						cmd.Parameters.Add("@longitude", county.Longitude);
						cmd.Parameters.Add("@minX", county.MinX);
						cmd.Parameters.Add("@maxX", county.MaxX);
						cmd.Parameters.Add("@minY", county.MinY);
						cmd.Parameters.Add("@maxY", county.MaxY);
						cmd.Parameters.Add("@id", county.Id);
						cmd.ExecuteNonQuery();
						// The flag is cleared only after the row is saved. If an earlier county
						// fails, this and later counties keep the flag set.
						county.UpdateCoords = false;
					}
				}
			}
			catch (SqlException sqle)
			{
				((ArrayList) Application["adminEsriMessages"]).Add("Error saving county info to database. " + sqle.Message);
			}
			finally
			{
				cmd.Connection.Close();
			}

			return counties;
		}
		
		protected void Session_Start(Object sender, EventArgs e)
		{
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
			// Fills in "appPath" only when Application_Start did not set it. "/Resin" becomes
			// "/Resin/", and "/" stays "/".
			if (Application["appPath"] == null) 
			{
				string appPath = Request.ApplicationPath;
				if (!appPath.EndsWith("/"))
				{
					appPath = appPath + "/";
				}
				Application["appPath"] = appPath;
			}
		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_Error(Object sender, EventArgs e)
		{
		}

		protected void Session_End(Object sender, EventArgs e)
		{
		}

		protected void Application_End(Object sender, EventArgs e)
		{
		}
			
		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion
	}
}
