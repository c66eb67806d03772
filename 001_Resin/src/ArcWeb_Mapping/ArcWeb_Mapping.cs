/*
 * Wraps a remote map-imaging SOAP service in a client proxy and defines the data classes it sends
 * and receives. MapImage inherits SoapHttpClientProtocol, and each operation comes as a blocking
 * method plus a Begin/End pair. Every one of them hands an operation name and an argument array to
 * the base class, which serializes them in RPC/encoded form, posts them to Url and returns the
 * decoded reply as an object array whose first element is the result. The classes below are
 * field-only containers whose names and SoapType attributes fix the wire format. Results can be
 * fed back into later calls: the Layer arrays from getLayerInfo have the type of
 * MapImageOptions.displayLayers, and the Envelope in a MapImageInfo is the type that getMap and
 * the coordinate conversions accept.
 */
namespace Resin.ArcWeb_Mapping {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// DebuggerStepThrough makes the debugger step over these proxy methods. Each SoapInclude
    /// registers a type with the serializer the proxy builds, so the encoded type names of
    /// KeyValue, Layer and the overlay and point classes are known in requests and replies.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="IMapImage", Namespace="http://arcweb.esri.com/v2")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(KeyValue))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(CircleDescription))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Layer))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(MarkerDescription))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(PolygonDescription))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(SimplePoint))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(LineDescription))]
    public class MapImage : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The endpoint is the appSetting named after this class, else the fixed address here; set
        /// Url after construction to point at another host without editing this line.
        /// </summary>
        public MapImage() {
            // The key is the fully qualified class name. When it is absent, AppSettings yields
            // null and the ?? picks the built-in address. PlaceFinder reads its own key, so the
            // two endpoints are configured independently.
            this.Url = System.Configuration.ConfigurationSettings.AppSettings["Resin.ArcWeb_Mapping.MapImage"] ?? "https://arcweb.esri.com/services/v2/MapImage";
        }
        
        /// <summary>
        /// The first SoapRpcMethod argument is the SOAPAction sent with the request. The request
        /// and response elements use the given namespace, and the return value is read from the
        /// element named Result; every operation in this class follows the same pattern.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getVersion", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public string getVersion() {
            // The array is empty because the operation takes no parameters. Invoke looks the
            // method up by the name passed, so the string must match a method or MessageName of
            // this class. A SOAP fault from the server is thrown as a SoapException rather than
            // returned.
            object[] results = this.Invoke("getVersion", new object[0]);
            // The results array has one entry per return value and out parameter, and with no out
            // parameters index 0 is the Result element. A nil Result comes back as null, which the
            // cast passes through.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts the same call without blocking. The callback runs when the reply arrives, and
        /// asyncState is handed back through the IAsyncResult, which must later be passed to
        /// EndgetVersion.
        /// </summary>
        public System.IAsyncResult BegingetVersion(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getVersion", new object[0], callback, asyncState);
        }
        
        /// <summary>
        /// EndInvoke waits if the call is still running and rethrows any failure from it, so errors
        /// from the asynchronous call surface here and not in the Begin method.
        /// </summary>
        public string EndgetVersion(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getMap", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public MapImageInfo getMap(Envelope mapExtent, MapImageOptions mapImageOptions, string token) {
            // The arguments must follow the order of the method's parameters, because the
            // serializer pairs them with the parameter list by position. Reordering this array
            // without the signature would send each value under the wrong element name.
            object[] results = this.Invoke("getMap", new object[] {
                        mapExtent,
                        mapImageOptions,
                        token});
            // A nil Result yields null rather than an exception, so check the return value before
            // reading mapUrl or mapExtent. An InvalidCastException arises only if the reply
            // decodes to another type.
            return ((MapImageInfo)(results[0]));
        }
        
        /// <summary>
        /// Same argument order as getMap. Collect the result with EndgetMap on the returned
        /// IAsyncResult.
        /// </summary>
        public System.IAsyncResult BegingetMap(Envelope mapExtent, MapImageOptions mapImageOptions, string token, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMap", new object[] {
                        mapExtent,
                        mapImageOptions,
                        token}, callback, asyncState);
        }
        
        public MapImageInfo EndgetMap(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MapImageInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getLayerInfo", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public Layer[] getLayerInfo(string dataSource) {
            // The dataSource string is passed through unchanged. The proxy holds no list of valid
            // names, so a rejected value comes back from the server as a SoapException.
            object[] results = this.Invoke("getLayerInfo", new object[] {
                        dataSource});
            return ((Layer[])(results[0]));
        }
        
        public System.IAsyncResult BegingetLayerInfo(string dataSource, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getLayerInfo", new object[] {
                        dataSource}, callback, asyncState);
        }
        
        public Layer[] EndgetLayerInfo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Layer[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getMarkerNames", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public string[] getMarkerNames(string iconDataSource) {
            // Sends only the icon source and no token, whereas getMyMarkerNames adds a token. The
            // returned names are plain strings that can be placed in MarkerDescription.name.
            object[] results = this.Invoke("getMarkerNames", new object[] {
                        iconDataSource});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetMarkerNames(string iconDataSource, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMarkerNames", new object[] {
                        iconDataSource}, callback, asyncState);
        }
        
        public string[] EndgetMarkerNames(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getMyMarkerNames", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public string[] getMyMarkerNames(string iconDataSource, string token) {
            // The token is forwarded verbatim as the last argument. The proxy never stores it, so
            // every call that needs one must be given it again.
            object[] results = this.Invoke("getMyMarkerNames", new object[] {
                        iconDataSource,
                        token});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetMyMarkerNames(string iconDataSource, string token, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getMyMarkerNames", new object[] {
                        iconDataSource,
                        token}, callback, asyncState);
        }
        
        public string[] EndgetMyMarkerNames(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getBestMap", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public MapImageInfo getBestMap(MapImageOptions mapImageOptions, string token) {
            // Unlike getMap, no Envelope is sent, only the options and a token. The returned
            // MapImageInfo.mapExtent is therefore the only place the caller learns which extent
            // the image covers.
            object[] results = this.Invoke("getBestMap", new object[] {
                        mapImageOptions,
                        token});
            return ((MapImageInfo)(results[0]));
        }
        
        public System.IAsyncResult BegingetBestMap(MapImageOptions mapImageOptions, string token, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getBestMap", new object[] {
                        mapImageOptions,
                        token}, callback, asyncState);
        }
        
        public MapImageInfo EndgetBestMap(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MapImageInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getBestMapEnvelope", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public Envelope getBestMapEnvelope(MapImageOptions mapImageOptions) {
            // Takes only the options, with no token. It returns the bare Envelope rather than a
            // MapImageInfo, so no image addresses come back.
            object[] results = this.Invoke("getBestMapEnvelope", new object[] {
                        mapImageOptions});
            return ((Envelope)(results[0]));
        }
        
        public System.IAsyncResult BegingetBestMapEnvelope(MapImageOptions mapImageOptions, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getBestMapEnvelope", new object[] {
                        mapImageOptions}, callback, asyncState);
        }
        
        public Envelope EndgetBestMapEnvelope(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Envelope)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("convertPixelCoordToMapCoord", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public Point convertPixelCoordToMapCoord(Envelope viewExtent, MapImageSize mapImageSize, PixelCoord mapClickPoint) {
            // No conversion happens on the client: the extent, the image size and the clicked
            // pixel go to the service, and the Point comes back from it. PixelCoord holds ints
            // while Point holds doubles, so a map position converted to pixels and back returns
            // whatever that whole pixel maps to, not the original fractional value.
            object[] results = this.Invoke("convertPixelCoordToMapCoord", new object[] {
                        viewExtent,
                        mapImageSize,
                        mapClickPoint});
            return ((Point)(results[0]));
        }
        
        public System.IAsyncResult BeginconvertPixelCoordToMapCoord(Envelope viewExtent, MapImageSize mapImageSize, PixelCoord mapClickPoint, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("convertPixelCoordToMapCoord", new object[] {
                        viewExtent,
                        mapImageSize,
                        mapClickPoint}, callback, asyncState);
        }
        
        public Point EndconvertPixelCoordToMapCoord(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Point)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("convertMapCoordToPixelCoord", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public PixelCoord convertMapCoordToPixelCoord(Envelope viewExtent, MapImageSize mapImageSize, Point mapCoord) {
            // Pass the same viewExtent and mapImageSize that were used to request the image, or
            // the pixel returned will not line up with it. Only whole-number pixel positions come
            // back.
            object[] results = this.Invoke("convertMapCoordToPixelCoord", new object[] {
                        viewExtent,
                        mapImageSize,
                        mapCoord});
            return ((PixelCoord)(results[0]));
        }
        
        public System.IAsyncResult BeginconvertMapCoordToPixelCoord(Envelope viewExtent, MapImageSize mapImageSize, Point mapCoord, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("convertMapCoordToPixelCoord", new object[] {
                        viewExtent,
                        mapImageSize,
                        mapCoord}, callback, asyncState);
        }
        
        public PixelCoord EndconvertMapCoordToPixelCoord(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((PixelCoord)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getLayerInfoForExtent", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public Layer[] getLayerInfoForExtent(string dataSource, MapImageSize mapImageSize, Envelope mapExtent) {
            // The arguments are dataSource, size and extent, in that order, which differs from
            // getMap, where the extent comes first. The reply uses the same Layer type as
            // getLayerInfo.
            object[] results = this.Invoke("getLayerInfoForExtent", new object[] {
                        dataSource,
                        mapImageSize,
                        mapExtent});
            return ((Layer[])(results[0]));
        }
        
        public System.IAsyncResult BegingetLayerInfoForExtent(string dataSource, MapImageSize mapImageSize, Envelope mapExtent, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getLayerInfoForExtent", new object[] {
                        dataSource,
                        mapImageSize,
                        mapExtent}, callback, asyncState);
        }
        
        public Layer[] EndgetLayerInfoForExtent(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((Layer[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getThematicGeographiesForExtent", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public string[] getThematicGeographiesForExtent(string thematicDataSource, MapImageSize mapImageSize, Envelope mapExtent) {
            // The argument order is the same as in getLayerInfoForExtent, with a thematic source
            // in place of the map source. The geography names come back as strings.
            object[] results = this.Invoke("getThematicGeographiesForExtent", new object[] {
                        thematicDataSource,
                        mapImageSize,
                        mapExtent});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetThematicGeographiesForExtent(string thematicDataSource, MapImageSize mapImageSize, Envelope mapExtent, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getThematicGeographiesForExtent", new object[] {
                        thematicDataSource,
                        mapImageSize,
                        mapExtent}, callback, asyncState);
        }
        
        public string[] EndgetThematicGeographiesForExtent(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getThematicFields", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public string[] getThematicFields(string thematicDataSource) {
            // Returns field names as strings. One of them is what the string overload of
            // getThematicMap takes as thematicField.
            object[] results = this.Invoke("getThematicFields", new object[] {
                        thematicDataSource});
            return ((string[])(results[0]));
        }
        
        public System.IAsyncResult BegingetThematicFields(string thematicDataSource, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getThematicFields", new object[] {
                        thematicDataSource}, callback, asyncState);
        }
        
        public string[] EndgetThematicFields(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// This overload names a single thematicField. The KeyValue overload below supplies the
        /// data itself instead.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getThematicMap", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public MapImageInfo getThematicMap(Envelope mapExtent, MapImageOptions mapImageOptions, string thematicField, ThematicOptions thematicOptions, string token) {
            // The same five-slot layout as the other overload, but slot three holds a string here.
            object[] results = this.Invoke("getThematicMap", new object[] {
                        mapExtent,
                        mapImageOptions,
                        thematicField,
                        thematicOptions,
                        token});
            return ((MapImageInfo)(results[0]));
        }
        
        public System.IAsyncResult BegingetThematicMap(Envelope mapExtent, MapImageOptions mapImageOptions, string thematicField, ThematicOptions thematicOptions, string token, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getThematicMap", new object[] {
                        mapExtent,
                        mapImageOptions,
                        thematicField,
                        thematicOptions,
                        token}, callback, asyncState);
        }
        
        public MapImageInfo EndgetThematicMap(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MapImageInfo)(results[0]));
        }
        
        /// <summary>
        /// The two C# overloads share the SOAPAction getThematicMap. WebMethodAttribute registers
        /// this one under the message name getThematicMap1, so the proxy can tell the two parameter
        /// lists apart.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getThematicMap", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        [System.Web.Services.WebMethodAttribute(MessageName="getThematicMap1")]
        public MapImageInfo getThematicMap(Envelope mapExtent, MapImageOptions mapImageOptions, KeyValue[] thematicData, ThematicOptions thematicOptions, string token) {
            // Invoke must receive the message name getThematicMap1. Passing getThematicMap would
            // select the other overload, whose third parameter is a string, not KeyValue[].
            object[] results = this.Invoke("getThematicMap1", new object[] {
                        mapExtent,
                        mapImageOptions,
                        thematicData,
                        thematicOptions,
                        token});
            return ((MapImageInfo)(results[0]));
        }
        
        /// <summary>
        /// The Begin and End methods of this overload carry the 1 suffix. Since every End method
        /// takes only an IAsyncResult, pair each End with the Begin that produced the result.
        /// </summary>
        public System.IAsyncResult BegingetThematicMap1(Envelope mapExtent, MapImageOptions mapImageOptions, KeyValue[] thematicData, ThematicOptions thematicOptions, string token, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getThematicMap1", new object[] {
                        mapExtent,
                        mapImageOptions,
                        thematicData,
                        thematicOptions,
                        token}, callback, asyncState);
        }
        
        public MapImageInfo EndgetThematicMap1(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((MapImageInfo)(results[0]));
        }
    }
    
    /// <summary>
    /// Each public field maps to an encoded element of the same name, so renaming a field changes
    /// the wire format. A new Envelope has all four bounds at 0 until set. This class is separate
    /// from the PlaceFinder Envelope even though its SOAP name matches, so values must be copied
    /// field by field between the two.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="Envelope", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class Envelope {
        
        public double minx;
        
        public double miny;
        
        public double maxx;
        
        public double maxy;
        
        public CoordinateSystem coordinateSystem;
    }
    
    /// <summary>
    /// Both members are free-form strings with no check on the client. Envelope and Point each
    /// carry their own reference to one of these.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="CoordinateSystem", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class CoordinateSystem {
        
        public string projection;
        
        public string datumTransformation;
    }
    
    /// <summary>
    /// Used for thematicData in getThematicMap and for ThematicOptions.codeColorValues. The proxy
    /// does nothing to reject a duplicate key.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="KeyValue", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2/")]
    public class KeyValue {
        
        public string key;
        
        public string value;
    }
    
    /// <summary>
    /// The int and bool fields are value types and are always serialized, so an unset
    /// numberOfClasses goes out as 0 and unset flags as false.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="ThematicOptions", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class ThematicOptions {
        
        public string classificationMethod;
        
        public string geographyLevel;
        
        public int numberOfClasses;
        
        public string colorPalette;
        
        public string[] classColors;
        
        public string[] classLabels;
        
        public KeyValue[] codeColorValues;
        
        public bool showOnlyThematicInLegend;
    }
    
    /// <summary>
    /// mapUrl and legendUrl are plain strings, and the proxy does not download the images they
    /// name. The caller must fetch them separately.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="MapImageInfo", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class MapImageInfo {
        
        public string mapUrl;
        
        public string legendUrl;
        
        public Envelope mapExtent;
    }
    
    /// <summary>
    /// Both fields are strings, so visibility is sent exactly as set. The proxy does not interpret
    /// it.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="Layer", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class Layer {
        
        public string layerName;
        
        public string visibility;
    }
    
    /// <summary>
    /// radius is a double and radiusUnits a free string. Nothing on the client checks that they
    /// agree.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="CircleDescription", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class CircleDescription {
        
        public Point center;
        
        public double radius;
        
        public string radiusUnits;
        
        public string boundaryColor;
    }
    
    /// <summary>
    /// This Point is separate from the PlaceFinder Point, even though the SOAP type name and
    /// namespace match.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="Point", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class Point {
        
        public double x;
        
        public double y;
        
        public CoordinateSystem coordinateSystem;
    }
    
    /// <summary>
    /// transparency is a double that is always serialized, 0 if unset. The outline is drawn from
    /// geometry, which uses the same Geometry class as lines.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="PolygonDescription", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class PolygonDescription {
        
        public Geometry geometry;
        
        public string fillColor;
        
        public string boundaryColor;
        
        public string fillType;
        
        public double transparency;
    }
    
    /// <summary>
    /// Polygons and lines both use this class. The coordinate system belongs to the whole geometry,
    /// while each SimplePoint carries only x and y.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="Geometry", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class Geometry {
        
        public SimplePoint[] points;
        
        public int[] parts;
        
        public int type;
        
        public CoordinateSystem coordinateSystem;
    }
    
    /// <summary>
    /// Unlike Point, this has no coordinate system of its own and relies on the enclosing
    /// Geometry's.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="SimplePoint", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class SimplePoint {
        
        public double x;
        
        public double y;
    }
    
    /// <summary>
    /// thickness is an int and transparency a double. Both are always serialized, so unset values
    /// go out as 0.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="LineDescription", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class LineDescription {
        
        public Geometry geometry;
        
        public string color;
        
        public int thickness;
        
        public double transparency;
    }
    
    /// <summary>
    /// No SoapInclude names this class. The serializer still reaches it through the type of
    /// MarkerDescription.labelDescription. Its int fields fontSize and interval go out as 0 when
    /// unset.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="LabelDescription", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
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
    /// name is a string that can come from getMarkerNames or getMyMarkerNames. location is a full
    /// Point with its own coordinate system.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="MarkerDescription", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class MarkerDescription {
        
        public string name;
        
        public string iconDataSource;
        
        public string color;
        
        public string label;
        
        public LabelDescription labelDescription;
        
        public Point location;
    }
    
    /// <summary>
    /// Holds whole pixel positions only, so any fractional pixel value is lost.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="PixelCoord", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class PixelCoord {
        
        public int x;
        
        public int y;
    }
    
    /// <summary>
    /// The same size object is needed by the conversion and extent-based calls, and it should match
    /// the size requested here so pixel positions correspond.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="MapImageSize", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class MapImageSize {
        
        public int width;
        
        public int height;
    }
    
    /// <summary>
    /// Collects everything getMap, getBestMap, getBestMapEnvelope and getThematicMap need besides
    /// the extent. The bool flags default to false and are always sent, so a scale bar or legend
    /// appears only if the flag is set. The overlay arrays may be left null.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="MapImageOptions", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.mapimage/")]
    public class MapImageOptions {
        
        public string dataSource;
        
        public MapImageSize mapImageSize;
        
        public string mapImageFormat;
        
        public string backgroundColor;
        
        public CoordinateSystem outputCoordSys;
        
        public bool drawScaleBar;
        
        public PixelCoord scaleBarPixelLocation;
        
        public bool returnLegend;
        
        public MarkerDescription[] markers;
        
        public LineDescription[] lines;
        
        public PolygonDescription[] polygons;
        
        public CircleDescription[] circles;
        
        public Layer[] displayLayers;
    }
}
