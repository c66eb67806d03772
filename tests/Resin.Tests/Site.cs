using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Resin.Tests
{
	/// <summary>
	/// Starts the site with start.sh on free loopback ports, with a fresh database, for the
	/// tests of the "site" collection, and stops it after them.
	/// </summary>
	public class SiteFixture : IDisposable
	{
		public static readonly string Root = FindRoot();
		public string RunDir, BaseUrl, ConnString, MailDir;

		public SiteFixture()
		{
			RunDir = Path.Combine(Path.GetTempPath(), "resin-test-" + Guid.NewGuid().ToString("N").Substring(0, 8));
			int web = FreePort(), sql = FreePort();
			string env = "RUN_DIR=" + RunDir + " NO_BUILD=1 WEB_PORT=" + web + " FCGI_PORT=" + FreePort() + " SQL_PORT=" + sql
				+ " ARCWEB_PORT=" + FreePort() + " SMTP_PORT=" + FreePort() + " " + ExtraEnvironment;
			string output = Bash(env + " bash start.sh");
			BaseUrl = output.Trim().Substring(output.Trim().LastIndexOf('\n') + 1);
			Assert.StartsWith("http://", BaseUrl);
			ConnString = "Data Source=127.0.0.1," + sql + ";Initial Catalog=resin;User ID=resin;Password=resin;Pooling=false;";
			MailDir = Path.Combine(RunDir, "mail");
			BeforeFirstRequest();
			new Browser(BaseUrl).Get("login.aspx");
		}

		protected virtual string ExtraEnvironment { get { return ""; } }

		/// <summary>Runs once the database is up, before the application starts.</summary>
		protected virtual void BeforeFirstRequest() { }

		public object Scalar(string sql, params object[] nameValues)
		{
			using (SqlConnection conn = new SqlConnection(ConnString))
			{
				conn.Open();
				SqlCommand com = new SqlCommand(sql, conn);
				for (int i = 0; i < nameValues.Length; i += 2)
					com.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
				return com.ExecuteScalar();
			}
		}

		/// <summary>The number the query gives, as for a COUNT(*).</summary>
		public int Count(string sql, params object[] nameValues) { return Convert.ToInt32(Scalar(sql, nameValues)); }

		/// <summary>A new browser signed in as the admin, on the page.</summary>
		public Browser Admin(string page)
		{
			Browser b = new Browser(BaseUrl).Login("admin", "admin");
			b.Get(BaseUrl + page);
			return b;
		}

		/// <summary>
		/// Adds an active user of the organization with the given roles, its password hashed as
		/// the sign-in page hashes it, and returns its id.
		/// </summary>
		public int AddUser(string credName, string password, int organizationId, params int[] roleIds)
		{
			string hash = BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.Unicode.GetBytes(password)));
			int id = Convert.ToInt32(Scalar("INSERT INTO [User] (name, credName, credPass, organizationId) VALUES (@name, @credName, @credPass, @organizationId); SELECT SCOPE_IDENTITY();",
				"@name", credName + " Person", "@credName", credName, "@credPass", hash, "@organizationId", organizationId));
			foreach (int roleId in roleIds)
				Scalar("INSERT INTO XrefUserRole (userId, roleId) VALUES (@userId, @roleId);", "@userId", id, "@roleId", roleId);
			return id;
		}

		public void Dispose()
		{
			Bash("RUN_DIR=" + RunDir + " bash start.sh stop");
		}

		static string Bash(string command)
		{
			ProcessStartInfo psi = new ProcessStartInfo("bash", "-c \"cd '" + Root + "' && " + command + " 2>&1\"");
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			using (Process p = Process.Start(psi))
			{
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				if (p.ExitCode != 0)
					throw new Exception(command + " failed: " + output);
				return output;
			}
		}

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		static string FindRoot()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "start.sh")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return dir;
		}
	}

	[CollectionDefinition("site")]
	public class SiteCollection : ICollectionFixture<SiteFixture> { }

	/// <summary>
	/// A user's browser: keeps cookies, follows redirects, and posts a page's form back with
	/// its hidden fields, as a browser does.
	/// </summary>
	public class Browser
	{
		public CookieContainer Cookies = new CookieContainer();
		public string BaseUrl, Url, Html, ContentType;

		public Browser(string baseUrl) { BaseUrl = baseUrl; }

		public string Get(string path)
		{
			return Send(new Uri(new Uri(BaseUrl), path).ToString(), null);
		}

		public Browser Login(string user, string password)
		{
			Get(BaseUrl + "login.aspx");
			Submit("username", user, "password", password, "loginButton", "Login");
			return this;
		}

		/// <summary>
		/// Posts the current page's form; each name/value pair replaces that field (null drops it).
		/// </summary>
		public string Submit(params string[] nameValues)
		{
			List<KeyValuePair<string, string>> fields = Form();
			for (int i = 0; i < nameValues.Length; i += 2)
			{
				fields.RemoveAll(f => f.Key == nameValues[i]);
				if (nameValues[i + 1] != null)
					fields.Add(new KeyValuePair<string, string>(nameValues[i], nameValues[i + 1]));
			}
			StringBuilder body = new StringBuilder();
			foreach (KeyValuePair<string, string> f in fields)
				body.Append((body.Length > 0 ? "&" : "") + HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value));
			Match action = Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"");
			string target = action.Success ? HttpUtility.HtmlDecode(action.Groups[1].Value) : Url;
			return Send(new Uri(new Uri(Url), target).ToString(), body.ToString());
		}

		/// <summary>
		/// Posts back as a link button or grid command does, through __doPostBack.
		/// </summary>
		public string PostBack(string eventTarget, string eventArgument = "", params string[] nameValues)
		{
			List<string> all = new List<string> { "__EVENTTARGET", eventTarget, "__EVENTARGUMENT", eventArgument };
			all.AddRange(nameValues);
			return Submit(all.ToArray());
		}

		/// <summary>The first table row of the page containing the text.</summary>
		public string Row(string text)
		{
			foreach (Match m in Regex.Matches(Html, "<tr[^>]*>.*?</tr>", RegexOptions.Singleline))
				if (m.Value.Contains(text))
					return m.Value;
			throw new Exception("no row " + text + " in " + Url);
		}

		/// <summary>The __doPostBack target of the link with the text, in Row(rowText) when given, else in the page.</summary>
		public string Link(string linkText, string rowText = null)
		{
			Match m = Regex.Match(rowText == null ? Html : Row(rowText), "<a\\b[^>]*__doPostBack\\((?:&#39;|')([^'&]*)(?:&#39;|')[^>]*>\\s*" + Regex.Escape(linkText) + "\\s*</a>");
			if (!m.Success)
				throw new Exception("no link " + linkText + (rowText == null ? "" : " in row " + rowText) + " in " + Url);
			return m.Groups[1].Value;
		}

		/// <summary>The form name ending in $id (in a grid row: grid$ctl03$id), in Row(rowText) when given, else in the page.</summary>
		public string Field(string id, string rowText = null)
		{
			return Regex.Match(rowText == null ? Html : Row(rowText), "name=\"([^\"]*\\$" + id + ")\"").Groups[1].Value;
		}

		/// <summary>The text of the HTML: tags and scripts stripped, entities decoded, whitespace collapsed.</summary>
		public static string Text(string html)
		{
			return Regex.Replace(HttpUtility.HtmlDecode(Regex.Replace(html, "<script.*?</script>|<[^>]*>", " ", RegexOptions.Singleline)), "\\s+", " ");
		}

		public List<KeyValuePair<string, string>> Form()
		{
			List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
			foreach (Match m in Regex.Matches(Html, "<input\\b[^>]*>", RegexOptions.IgnoreCase))
			{
				string type = (Attr(m.Value, "type") ?? "text").ToLower(), name = Attr(m.Value, "name");
				if (name == null || type == "submit" || type == "button" || type == "image" || type == "reset")
					continue;
				if ((type == "checkbox" || type == "radio") && Attr(m.Value, "checked") == null)
					continue;
				fields.Add(new KeyValuePair<string, string>(name, Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "")));
			}
			foreach (Match m in Regex.Matches(Html, "<select\\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
			{
				string name = Attr(m.Groups[1].Value, "name");
				MatchCollection options = Regex.Matches(m.Groups[2].Value, "<option\\b([^>]*)>(.*?)</option>", RegexOptions.Singleline);
				bool any = false;
				foreach (Match o in options)
					if (Attr(o.Groups[1].Value, "selected") != null)
					{
						fields.Add(new KeyValuePair<string, string>(name, Attr(o.Groups[1].Value, "value") ?? o.Groups[2].Value));
						any = true;
					}
				if (!any && options.Count > 0 && Attr(m.Groups[1].Value, "multiple") == null && (Attr(m.Groups[1].Value, "size") ?? "1") == "1")
					fields.Add(new KeyValuePair<string, string>(name, Attr(options[0].Groups[1].Value, "value") ?? options[0].Groups[2].Value));
			}
			foreach (Match m in Regex.Matches(Html, "<textarea\\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
				fields.Add(new KeyValuePair<string, string>(Attr(m.Groups[1].Value, "name"), HttpUtility.HtmlDecode(m.Groups[2].Value)));
			return fields;
		}

		public static string Attr(string tag, string name)
		{
			Match m = Regex.Match(tag, "\\s" + name + "(?:\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)'|([^\\s>]+)))?(?=[\\s/>]|$)", RegexOptions.IgnoreCase);
			if (!m.Success)
				return null;
			return HttpUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
		}

		string Send(string url, string body)
		{
			HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
			req.CookieContainer = Cookies;
			req.AllowAutoRedirect = true;
			req.Timeout = 120000;
			if (body != null)
			{
				req.Method = "POST";
				req.ContentType = "application/x-www-form-urlencoded";
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				using (Stream s = req.GetRequestStream())
					s.Write(bytes, 0, bytes.Length);
			}
			HttpWebResponse res;
			try { res = (HttpWebResponse)req.GetResponse(); }
			catch (WebException e) when (e.Response != null) { res = (HttpWebResponse)e.Response; }
			using (res)
			using (StreamReader r = new StreamReader(res.GetResponseStream()))
			{
				Url = res.ResponseUri.ToString();
				ContentType = res.ContentType;
				Html = r.ReadToEnd();
				if ((int)res.StatusCode >= 500)
					throw new Exception(url + " answered " + (int)res.StatusCode + ": " + Html);
				return Html;
			}
		}
	}
}
