/*
 * Wraps a remote place-name search service in a SOAP client proxy built like the mapping one. Each
 * operation has a blocking method and a Begin/End pair that pass the operation name and arguments
 * to SoapHttpClientProtocol and take the first element of the decoded reply. findPlace sends a
 * name with PlaceFinderOptions and gets back a LocationInfo listing Location candidates, each with
 * a Point, an Envelope and a score, while getTypes and getCountryCodes return KeyValue lists. The
 * geometry classes repeat the mapping namespace's SOAP names but are distinct CLR types, so
 * results must be copied field by field before going to the mapping proxy.
 */
namespace Resin.ArcWeb_PlaceFinder {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Only KeyValue and Location are registered as extra SOAP types here. The remaining classes
    /// are reached through the method signatures and field types.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="IPlaceFinder", Namespace="http://arcweb.esri.com/v2")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(KeyValue))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(Location))]
    public class PlaceFinder : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public PlaceFinder() {
            // Reads its own appSetting key, named after this class, and falls back to the built-in
            // address only when that key is missing.
            this.Url = System.Configuration.ConfigurationSettings.AppSettings["Resin.ArcWeb_PlaceFinder.PlaceFinder"] ?? "http://arcweb.esri.com/services/v2/PlaceFinder";
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getVersion", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public string getVersion() {
            object[] results = this.Invoke("getVersion", new object[0]);
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BegingetVersion(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getVersion", new object[0], callback, asyncState);
        }
        
        public string EndgetVersion(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getTypes", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public KeyValue[] getTypes(string dataSource, string token) {
            // The dataSource and token are forwarded verbatim in that order. The returned
            // key/value pairs are plain strings.
            object[] results = this.Invoke("getTypes", new object[] {
                        dataSource,
                        token});
            return ((KeyValue[])(results[0]));
        }
        
        public System.IAsyncResult BegingetTypes(string dataSource, string token, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getTypes", new object[] {
                        dataSource,
                        token}, callback, asyncState);
        }
        
        public KeyValue[] EndgetTypes(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((KeyValue[])(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("findPlace", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public LocationInfo findPlace(string placeName, PlaceFinderOptions placeFinderOptions, string token) {
            // The placeName, options and token must stay in this order to line up with the
            // parameter list. A nil Result gives null, so check the value before reading
            // candidates.
            object[] results = this.Invoke("findPlace", new object[] {
                        placeName,
                        placeFinderOptions,
                        token});
            return ((LocationInfo)(results[0]));
        }
        
        public System.IAsyncResult BeginfindPlace(string placeName, PlaceFinderOptions placeFinderOptions, string token, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("findPlace", new object[] {
                        placeName,
                        placeFinderOptions,
                        token}, callback, asyncState);
        }
        
        public LocationInfo EndfindPlace(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LocationInfo)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("getCountryCodes", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("Result")]
        public KeyValue[] getCountryCodes(string dataSource, string token) {
            // Same argument shape and return type as getTypes, but a different operation name.
            object[] results = this.Invoke("getCountryCodes", new object[] {
                        dataSource,
                        token});
            return ((KeyValue[])(results[0]));
        }
        
        public System.IAsyncResult BegingetCountryCodes(string dataSource, string token, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getCountryCodes", new object[] {
                        dataSource,
                        token}, callback, asyncState);
        }
        
        public KeyValue[] EndgetCountryCodes(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((KeyValue[])(results[0]));
        }
    }
    
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="Point", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class Point {
        
        public double x;
        
        public double y;
        
        public CoordinateSystem coordinateSystem;
    }
    
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="CoordinateSystem", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class CoordinateSystem {
        
        public string projection;
        
        public string datumTransformation;
    }
    
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="KeyValue", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2/")]
    public class KeyValue {
        
        public string key;
        
        public string value;
    }
    
    /// <summary>
    /// score is a double that is always present in the object, 0 if the reply omits it. Point and
    /// locationExtent are separate objects and either may be null.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="Location", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2/")]
    public class Location {
        
        public Point point;
        
        public string description1;
        
        public string description2;
        
        public double score;
        
        public string matchType;
        
        public string type;
        
        public Envelope locationExtent;
    }
    
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="Envelope", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
    public class Envelope {
        
        public double minx;
        
        public double miny;
        
        public double maxx;
        
        public double maxy;
        
        public CoordinateSystem coordinateSystem;
    }
    
    /// <summary>
    /// candidates is an array that can be null or empty, so read errorCode and matchType as well
    /// rather than indexing straight into it.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="LocationInfo", Namespace="http://www.themindelectric.com/package/com.esri.is.services.common.v2/")]
    public class LocationInfo {
        
        public string matchType;
        
        public Location[] candidates;
        
        public bool hasMore;
        
        public string errorCode;
    }
    
    /// <summary>
    /// startIndex and count are ints that are always serialized, so leaving them unset sends 0 for
    /// both. filterEnvelope may be null.
    /// </summary>
    [System.Xml.Serialization.SoapTypeAttribute(TypeName="PlaceFinderOptions", Namespace="http://www.themindelectric.com/package/com.esri.is.services.glue.v2.placefinder/")]
    public class PlaceFinderOptions {
        
        public string dataSource;
        
        public string filterType;
        
        public string searchType;
        
        public string filterCountry;
        
        public Envelope filterEnvelope;
        
        public int startIndex;
        
        public int count;
    }
}
