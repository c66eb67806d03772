/*
 * Client proxy and data types for a remote SOAP route-finding service. The synchronous methods of
 * RouteFinder call Invoke. The asynchronous ones pair BeginInvoke with EndInvoke. Each method
 * packs its arguments into an object array in parameter order and casts element 0 of the reply to
 * its declared return type. The classes below carry only public fields, which XmlSerializer maps
 * to SOAP-encoded types in the namespaces given by their SoapType attributes. A findRoute call
 * sends a RouteStop array, a RouteFinderOptions tree and a token string, and gets back one
 * RouteInfo.
 */
namespace Resin.ArcWeb_RouteFinder {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// SoapInclude registers types the serializer cannot reach from the method signatures alone,
    /// such as those used only inside MapImageOptions arrays. Without these entries, sending or
    /// receiving them would fail at serialization time.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="IRouteFinder", Namespace="http://arcweb.esri.com/v2")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Layer))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(LineDescription))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PolygonDescription))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(CircleDescription))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SimplePoint))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(MarkerDescription))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RouteStop))]
    public class RouteFinder : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The endpoint can be changed without recompiling by adding an appSettings key with the
        /// proxy's full type name.
        /// </summary>
        public RouteFinder() {
            // The ?? fallback applies only when the key is absent. An empty string in config is
            // kept as the Url.
            this.Url = System.Configuration.ConfigurationSettings.AppSettings["Resin.ArcWeb_RouteFinder.RouteFinder"] ?? "http://arcweb.esri.com/services/v2/RouteFinder";
        }
        
        /// <summary>
        /// RPC style with SOAP encoding: the request element is named getVersion, and the reply
        /// value is read from an element named Result in the same namespace.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getVersion", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public string getVersion() {
            // An empty array is sent because the operation takes no parameters. A SOAP fault from
            // the server surfaces here as a SoapException rather than as a return value.
            object[] results = this.Invoke("getVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The returned IAsyncResult must be handed to EndgetVersion, which blocks until the reply
        /// arrives if it has not yet done so.
        /// </summary>
        public System.IAsyncResult BegingetVersion(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getVersion", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// EndInvoke rethrows any fault raised during the call, so errors appear here and not in
        /// BegingetVersion.
        /// </summary>
        public string EndgetVersion(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Same RPC mapping as getVersion. The three parameters are sent as accessors named
        /// routeStops, routeFinderOptions and token.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("findRoute", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public RouteInfo findRoute(RouteStop[] routeStops, RouteFinderOptions routeFinderOptions, string token) {
            // The order in this array must match the method's parameter list, because the protocol
            // binds values to parameters by position.
            object[] results = this.Invoke("findRoute", new object[] {
                        routeStops,
                        routeFinderOptions,
                        token});
            // A nil Result comes back as null, so callers should check before reading its fields.
            return ((RouteInfo)(results[0]));
        }
        
        /// <summary>
        /// Arguments go in the same positional order as findRoute. The callback and state are
        /// passed through to BeginInvoke unchanged.
        /// </summary>
        public System.IAsyncResult BeginfindRoute(RouteStop[] routeStops, RouteFinderOptions routeFinderOptions, string token, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("findRoute", new object[] {
                        routeStops,
                        routeFinderOptions,
                        token}, callback, asyncState);
        }
        
        /// <summary>
        /// Returns the same RouteInfo shape as the synchronous findRoute, and throws any fault that
        /// findRoute would throw.
        /// </summary>
        public RouteInfo EndfindRoute(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RouteInfo)(results[0]));
        }
        
        /// <summary>
        /// Returns a string array read from the Result element. It has no parameters, like
        /// getVersion.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getLanguages", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public string[] getLanguages() {
            object[] results = this.Invoke("getLanguages", new object[0]);
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// Must be completed with EndgetLanguages using the returned IAsyncResult.
        /// </summary>
        public System.IAsyncResult BegingetLanguages(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getLanguages", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// The cast expects the reply to deserialize as string[]. A null reply yields null.
        /// </summary>
        public string[] EndgetLanguages(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
    }
    
    /// <summary>
    /// One waypoint in a findRoute request: a free-text description plus a Point. Stops are sent in
    /// array order.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("RouteStop", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.routefinder/")]
    public class RouteStop {
        
        public string description;
        
        /// <summary>
        /// Carries its own CoordinateSystem, so each stop can name how its x and y are to be read.
        /// </summary>
        public Point point;
    }
    
    /// <summary>
    /// A coordinate pair tagged with a coordinate system. Being doubles, x and y are always sent
    /// and default to 0 when left unset.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("Point", "http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class Point {
        
        public double x;
        
        public double y;
        
        public CoordinateSystem coordinateSystem;
    }
    
    /// <summary>
    /// Both members are plain strings passed through to the service without parsing here.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("CoordinateSystem", "http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class CoordinateSystem {
        
        public string projection;
        
        public string datumTransformation;
    }
    
    /// <summary>
    /// Text and measures for one route segment, or for the whole route when used as
    /// RouteInfo.totalDescription.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("SegDescription", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.routefinder/")]
    public class SegDescription {
        
        public string description1;
        
        public string description2;
        
        public string description3;
        
        /// <summary>
        /// The units travel as a string beside distance, so distance alone cannot be compared
        /// across replies without reading this.
        /// </summary>
        public string distanceUnits;
        
        public double distance;
        
        public double time;
        
        /// <summary>
        /// The bounding box of this segment, in the same Envelope shape used for map extents.
        /// </summary>
        public Envelope segmentExtent;
    }
    
    /// <summary>
    /// An axis-aligned box given by its minimum and maximum x and y, plus the coordinate system
    /// those numbers belong to.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("Envelope", "http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class Envelope {
        
        public double minx;
        
        public double miny;
        
        public double maxx;
        
        public double maxy;
        
        public CoordinateSystem coordinateSystem;
    }
    
    /// <summary>
    /// Describes a rendered map by two strings for the map and legend images, plus the extent the
    /// image covers.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("MapImageInfo", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class MapImageInfo {
        
        public string mapUrl;
        
        public string legendUrl;
        
        public Envelope mapExtent;
    }
    
    /// <summary>
    /// The reply of findRoute. It bundles the map image details, the path geometry, per-segment
    /// descriptions in array order, and one total description.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("RouteInfo", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.routefinder/")]
    public class RouteInfo {
        
        public MapImageInfo mapImageInfo;
        
        public Geometry routePath;
        
        public SegDescription[] segDescriptions;
        
        public SegDescription totalDescription;
    }
    
    /// <summary>
    /// The points are held as one flat array. The parts array and the type number are sent as
    /// integers whose meaning this code does not interpret.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("Geometry", "http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class Geometry {
        
        public SimplePoint[] points;
        
        public int[] parts;
        
        public int type;
        
        public CoordinateSystem coordinateSystem;
    }
    
    /// <summary>
    /// An x, y pair with no coordinate system of its own. It appears inside Geometry.points and is
    /// also listed in SoapInclude on RouteFinder.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("SimplePoint", "http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class SimplePoint {
        
        public double x;
        
        public double y;
    }
    
    /// <summary>
    /// The visibility is a string rather than a bool, so its accepted values are whatever the
    /// service defines.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("Layer", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class Layer {
        
        public string layerName;
        
        public string visibility;
    }

    /// <summary>
    /// A circle to draw on a map. The radius is a double paired with a units string, and the colour
    /// is a string.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("CircleDescription", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class CircleDescription {
        
        public Point center;
        
        public double radius;
        
        public string radiusUnits;
        
        public string boundaryColor;
    }
    
    /// <summary>
    /// A polygon overlay. Its transparency is a double, so it is always sent and is 0 when not set.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("PolygonDescription", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class PolygonDescription {
        
        public Geometry geometry;
        
        public string fillColor;
        
        public string boundaryColor;
        
        public string fillType;
        
        public double transparency;
    }
    
    /// <summary>
    /// A line overlay. Thickness is an int and transparency a double, so both are always sent even
    /// when left unset.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("LineDescription", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class LineDescription {
        
        public Geometry geometry;
        
        public string color;
        
        public int thickness;
        
        public double transparency;
    }
    
    /// <summary>
    /// Text styling for a marker label. All alignment, colour and style values are strings passed
    /// through unparsed.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("LabelDescription", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class LabelDescription {
        
        public string antialiasing;
        
        public string font;
        
        public string fontColor;
        
        public int fontSize;
        
        public string fontStyle;
        
        public string halignment;
        
        public int interval;
        
        public string outlineColor;
        
        public double transparency;
        
        public string valignment;
    }
    
    /// <summary>
    /// A point marker with an optional label. Its location uses the full Point type, with a
    /// coordinate system.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("MarkerDescription", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class MarkerDescription {
        
        public string name;
        
        public string iconDataSource;
        
        public string color;
        
        public string label;
        
        public LabelDescription labelDescription;
        
        public Point location;
    }
    
    /// <summary>
    /// A position in image pixels. It uses ints, unlike the double-based map coordinates.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("PixelCoord", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class PixelCoord {
        
        public int x;
        
        public int y;
    }
    
    /// <summary>
    /// Output image size in pixels. Both ints are always sent and default to 0.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("MapImageSize", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class MapImageSize {
        
        public int width;
        
        public int height;
    }
    
    /// <summary>
    /// Drawing settings for a returned map. The marker, line, polygon, circle and layer arrays are
    /// the reason those types are registered with SoapInclude.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("MapImageOptions", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class MapImageOptions {
        
        public string dataSource;
        
        public MapImageSize mapImageSize;
        
        public string mapImageFormat;
        
        public string backgroundColor;
        
        public CoordinateSystem outputCoordSys;
        
        /// <summary>
        /// The bool fields here are always serialized, so leaving them unset sends false rather
        /// than omitting them.
        /// </summary>
        public bool drawScaleBar;
        
        public PixelCoord scaleBarPixelLocation;
        
        public bool returnLegend;
        
        public MarkerDescription[] markers;
        
        public LineDescription[] lines;
        
        public PolygonDescription[] polygons;
        
        public CircleDescription[] circles;
        
        public Layer[] displayLayers;
    }
    
    /// <summary>
    /// Styling for the drawn route line. It has the same colour, thickness and transparency trio as
    /// LineDescription.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("RouteDisplayOptions", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.routefinder/")]
    public class RouteDisplayOptions {
        
        public string color;
        
        public int thickness;
        
        public double transparency;
    }
    
    /// <summary>
    /// Routing parameters. The routeType string and hwyPref int are passed through uninterpreted,
    /// and filterExtent reuses the Envelope shape.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("RouteOptions", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.routefinder/")]
    public class RouteOptions {
        
        public string routeType;
        
        public int hwyPref;
        
        public bool returnEnvelopes;
        
        public Envelope filterExtent;
        
        public double precision;
    }
    
    /// <summary>
    /// The root options object for findRoute, passed as its second argument. It nests route,
    /// display and map-image options.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute("RouteFinderOptions", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.routefinder/")]
    public class RouteFinderOptions {
        
        public string dataSource;
        
        public bool returnDirections;
        
        public bool returnGeometry;
        
        public bool returnMap;
        
        public string language;
        
        public string units;
        
        public RouteOptions routeOptions;
        
        public RouteDisplayOptions routeDisplayOptions;
        
        public MapImageOptions mapImageOptions;
    }
}
