/*
 * Client-side SOAP RPC proxy for a remote address-lookup service, plus field-only classes that the
 * XML serializer maps to and from the service's encoded types. Each remote operation has a
 * blocking method built on Invoke and a Begin/End pair that starts the same call and collects it
 * later, so an End method must receive the IAsyncResult returned by its matching Begin. Arguments
 * go out as an object array in parameter order. The reply comes back as an object array whose
 * first slot holds the Result element, cast to the declared type. getAddress turns a Point into an
 * Address, findAddress turns an Address into a LocationInfo of candidate Locations, and
 * getCountries lists country strings for a data source; all three send a token string with the
 * call.
 */
namespace Resin.ArcWeb_AddressFinder {
using System.Diagnostics;
using System.Web.Services;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System;
using System.Xml.Serialization;

/// <remarks/>
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="IAddressFinder", Namespace="http://arcweb.esri.com/v2")]
[System.Xml.Serialization.SoapIncludeAttribute(typeof(Location))]
public class AddressFinder : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    /// <remarks/>
    public AddressFinder() {
        // All calls from this proxy go to the address in the appSetting named after this class,
        // else to this fixed HTTPS endpoint, unless Url is changed on the instance.
        this.Url = System.Configuration.ConfigurationSettings.AppSettings["Resin.ArcWeb_AddressFinder.AddressFinder"] ?? "https://arcweb.esri.com/services/v2/AddressFinder";
    }
    
    /// <summary>
    /// The action name and the request and response namespaces set here are what the service
    /// receives, and the reply is read from an element named Result, so changing any of these
    /// strings changes the wire format on both sides.
    /// </summary>
    [System.Web.Services.Protocols.SoapRpcMethodAttribute("getVersion", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
    [return: System.Xml.Serialization.SoapElementAttribute("Result")]
    public string getVersion() {
        // An empty array must still be passed so that Invoke builds a request with no parameters.
        object[] results = this.Invoke("getVersion", new object[0]);
        // The return value sits first in the results array; a null Result passes through the
        // string cast as null.
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BegingetVersion(System.AsyncCallback callback, object asyncState) {
        // Starts the same request without blocking; the callback runs on completion and asyncState
        // comes back on the returned IAsyncResult.
        return this.BeginInvoke("getVersion", new object[0], callback, asyncState);
    }
    
    /// <remarks/>
    public string EndgetVersion(System.IAsyncResult asyncResult) {
        // EndInvoke blocks until the call started by BegingetVersion finishes and throws any
        // exception that call raised.
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    
    [System.Web.Services.Protocols.SoapRpcMethodAttribute("getAddress", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
    [return: System.Xml.Serialization.SoapElementAttribute("Result")]
    public Address getAddress(Point point, AddressFinderOptions addressFinderOptions, string token) {
        // The array order must match the RPC signature: point, then options, then token.
        object[] results = this.Invoke("getAddress", new object[] {
                    point,
                    addressFinderOptions,
                    token});
        // The Address is returned exactly as deserialized; its fields are not checked here.
        return ((Address)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BegingetAddress(Point point, AddressFinderOptions addressFinderOptions, string token, System.AsyncCallback callback, object asyncState) {
        // Same argument order as the blocking getAddress, with the callback and state added for
        // the asynchronous call.
        return this.BeginInvoke("getAddress", new object[] {
                    point,
                    addressFinderOptions,
                    token}, callback, asyncState);
    }
    
    /// <remarks/>
    public Address EndgetAddress(System.IAsyncResult asyncResult) {
        // Pass only the IAsyncResult from BegingetAddress, because the reply is cast to Address.
        object[] results = this.EndInvoke(asyncResult);
        return ((Address)(results[0]));
    }
    
    /// <remarks/>
    
    [System.Web.Services.Protocols.SoapRpcMethodAttribute("findAddress", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
    [return: System.Xml.Serialization.SoapElementAttribute("Result")]
    public LocationInfo findAddress(Address address, AddressFinderOptions addressFinderOptions, string token) {
        // The address to look up goes first, followed by the options and the token, matching the
        // order the service expects.
        object[] results = this.Invoke("findAddress", new object[] {
                    address,
                    addressFinderOptions,
                    token});
        // LocationInfo carries the candidate matches together with hasMore and errorCode as the
        // service set them, and nothing is inspected here.
        return ((LocationInfo)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginfindAddress(Address address, AddressFinderOptions addressFinderOptions, string token, System.AsyncCallback callback, object asyncState) {
        // Argument order is kept identical to the blocking findAddress.
        return this.BeginInvoke("findAddress", new object[] {
                    address,
                    addressFinderOptions,
                    token}, callback, asyncState);
    }
    
    /// <remarks/>
    public LocationInfo EndfindAddress(System.IAsyncResult asyncResult) {
        // Pair this call only with BeginfindAddress, because the result is cast to LocationInfo.
        object[] results = this.EndInvoke(asyncResult);
        return ((LocationInfo)(results[0]));
    }
    
    /// <remarks/>
    
    [System.Web.Services.Protocols.SoapRpcMethodAttribute("getCountries", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
    [return: System.Xml.Serialization.SoapElementAttribute("Result")]
    public string[] getCountries(string datasource, string token) {
        // Here the data source goes out as a bare string, not wrapped in AddressFinderOptions as
        // in the other lookups.
        object[] results = this.Invoke("getCountries", new object[] {
                    datasource,
                    token});
        // A null Result comes back as null, not as an empty array, so callers should handle both.
        return ((string[])(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BegingetCountries(string datasource, string token, System.AsyncCallback callback, object asyncState) {
        // Argument order matches the blocking getCountries: datasource, then token.
        return this.BeginInvoke("getCountries", new object[] {
                    datasource,
                    token}, callback, asyncState);
    }
    
    /// <remarks/>
    public string[] EndgetCountries(System.IAsyncResult asyncResult) {
        // Pair this call only with BegingetCountries, because the result is cast to a string
        // array.
        object[] results = this.EndInvoke(asyncResult);
        return ((string[])(results[0]));
    }
}

/// <remarks/>
[System.Xml.Serialization.SoapTypeAttribute("Point", "http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
public class Point {
    
    /// <remarks/>
    public double x;
    
    /// <remarks/>
    public double y;
    
    /// <remarks/>
    public CoordinateSystem coordinateSystem;
}

/// <remarks/>
[System.Xml.Serialization.SoapTypeAttribute("CoordinateSystem", "http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
public class CoordinateSystem {
    
    /// <remarks/>
    public string projection;
    
    /// <remarks/>
    public string datumTransformation;
}

/// <remarks/>
[System.Xml.Serialization.SoapTypeAttribute("Envelope", "http://www.themindelectric.com/package/com.esri.is.services.common.v2.geom/")]
public class Envelope {
    
    /// <remarks/>
    public double minx;
    
    /// <remarks/>
    public double miny;
    
    /// <remarks/>
    public double maxx;
    
    /// <remarks/>
    public double maxy;
    
    /// <remarks/>
    public CoordinateSystem coordinateSystem;
}

/// <remarks/>
[System.Xml.Serialization.SoapTypeAttribute("Location", "http://www.themindelectric.com/package/com.esri.is.services.common.v2/")]
public class Location {
    
    /// <remarks/>
    public Point point;
    
    /// <remarks/>
    public string description1;
    
    /// <remarks/>
    public string description2;
    
    /// <remarks/>
    public double score;
    
    /// <remarks/>
    public string matchType;
    
    /// <remarks/>
    public string type;
    
    /// <remarks/>
    public Envelope locationExtent;
}

/// <remarks/>
[System.Xml.Serialization.SoapTypeAttribute("LocationInfo", "http://www.themindelectric.com/package/com.esri.is.services.common.v2/")]
public class LocationInfo {
    
    /// <remarks/>
    public string matchType;
    
    /// <remarks/>
    public Location[] candidates;
    
    /// <remarks/>
    public bool hasMore;
    
    /// <remarks/>
    public string errorCode;
}

/// <remarks/>
[System.Xml.Serialization.SoapTypeAttribute("Address", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.addressfinder/")]
public class Address {
    
    /// <remarks/>
    public string houseNumber;
    
    /// <remarks/>
    public string street;
    
    /// <remarks/>
    public string intersection;
    
    /// <remarks/>
    public string city;
    
    /// <remarks/>
    public string state_prov;
    
    /// <remarks/>
    public string zone;
    
    /// <remarks/>
    public string country;
}

/// <remarks/>
[System.Xml.Serialization.SoapTypeAttribute("AddressFinderOptions", "http://www.themindelectric.com/package/com.esri.is.services.glue.v2.addressfinder/")]
public class AddressFinderOptions {
    
    /// <remarks/>
    public string dataSource;
}
}
