/*
 * SOAP RPC client proxy for a remote authentication service that issues and checks token strings.
 * getToken sends a username and password and returns a token string. A second overload adds an
 * integer expiration; the message name getToken1 tells it apart from the first, while both use the
 * same SOAP action. validateToken sends a token and returns an integer. Every operation has a
 * blocking form and a Begin/End pair that must be used together, and each result is the first
 * element of the returned object array, cast to the method's return type.
 */
namespace Resin.ArcWeb_Authentication {
using System.Diagnostics;
using System.Web.Services;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System;
using System.Xml.Serialization;

/// <remarks/>
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Web.Services.WebServiceBindingAttribute(Name="IAuthentication", Namespace="http://arcweb.esri.com/v2")]
public class Authentication : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    /// <remarks/>
    public Authentication() {
        // Token requests go to the address in the appSetting named after this class, else to this
        // fixed HTTPS endpoint; the username and password are sent in the SOAP body.
        this.Url = System.Configuration.ConfigurationSettings.AppSettings["Resin.ArcWeb_Authentication.Authentication"] ?? "https://arcweb.esri.com/services/v2/Authentication";
    }
    
    /// <summary>
    /// Uses the same RPC namespace settings as the other operations, with the version string read
    /// from the Result element.
    /// </summary>
    [System.Web.Services.Protocols.SoapRpcMethodAttribute("getVersion", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
    [return: System.Xml.Serialization.SoapElementAttribute("Result")]
    public string getVersion() {
        object[] results = this.Invoke("getVersion", new object[0]);
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BegingetVersion(System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("getVersion", new object[0], callback, asyncState);
    }
    
    /// <remarks/>
    public string EndgetVersion(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    
    [System.Web.Services.Protocols.SoapRpcMethodAttribute("getToken", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
    [return: System.Xml.Serialization.SoapElementAttribute("Result")]
    public string getToken(string username, string password) {
        // The credentials go out as ordinary RPC arguments in this order, and the proxy does
        // nothing else to them before sending.
        object[] results = this.Invoke("getToken", new object[] {
                    username,
                    password});
        // The token comes back as an opaque string and is not inspected here.
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BegingetToken(string username, string password, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("getToken", new object[] {
                    username,
                    password}, callback, asyncState);
    }
    
    /// <remarks/>
    public string EndgetToken(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapRpcMethodAttribute("getToken", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
    [return: System.Xml.Serialization.SoapElementAttribute("Result")]
    [System.Web.Services.WebMethodAttribute(MessageName="getToken1")]
    public string getToken(string username, string password, int expiration) {
        // Invoke must be given getToken1, the MessageName on this overload, because both overloads
        // share the C# name getToken.
        object[] results = this.Invoke("getToken1", new object[] {
                    username,
                    password,
                    expiration});
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BegingetToken1(string username, string password, int expiration, System.AsyncCallback callback, object asyncState) {
        // The asynchronous pair uses the message name, because BegingetToken and EndgetToken
        // already belong to the two-argument overload.
        return this.BeginInvoke("getToken1", new object[] {
                    username,
                    password,
                    expiration}, callback, asyncState);
    }
    
    /// <remarks/>
    public string EndgetToken1(System.IAsyncResult asyncResult) {
        object[] results = this.EndInvoke(asyncResult);
        return ((string)(results[0]));
    }
    
    /// <remarks/>
    
    [System.Web.Services.Protocols.SoapRpcMethodAttribute("validateToken", RequestNamespace="http://arcweb.esri.com/v2", ResponseNamespace="http://arcweb.esri.com/v2")]
    [return: System.Xml.Serialization.SoapElementAttribute("Result")]
    public int validateToken(string token) {
        object[] results = this.Invoke("validateToken", new object[] {
                    token});
        // The integer is returned exactly as the service sends it; this proxy gives its values no
        // meaning.
        return ((int)(results[0]));
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginvalidateToken(string token, System.AsyncCallback callback, object asyncState) {
        return this.BeginInvoke("validateToken", new object[] {
                    token}, callback, asyncState);
    }
    
    /// <remarks/>
    public int EndvalidateToken(System.IAsyncResult asyncResult) {
        // Pair this call only with BeginvalidateToken, because the result is unboxed to int.
        object[] results = this.EndInvoke(asyncResult);
        return ((int)(results[0]));
    }
}
}
