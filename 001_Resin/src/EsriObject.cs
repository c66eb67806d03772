/*
 * Process-wide switch and credentials for the remote geodata service, kept in static fields. Init
 * reads them once from a config section at start-up, and others read UseEsri, Username and
 * Password afterwards.
 */
using System;
using System.Collections.Specialized;

namespace Resin
{
	/// <summary>
	/// Summary description for Esri.
	/// </summary>
	[Serializable()]
	public class EsriObject 
	{
		/// <summary>
		/// The feature starts off. It stays off unless Init sees useEsri set to "true", or a caller
		/// sets it.
		/// </summary>
		static private bool useEsri = false;

		static private string username;

		static private string password;

		static private string[] countyCodes;

		public EsriObject() {}

		static public void Init(NameValueCollection nvc)
		{
			if (nvc != null)
			{
				string useEsriStr = nvc["useEsri"];
				// The value is compared case-insensitively, so "TRUE" also enables the service.
				// Any other value leaves UseEsri unchanged.
				if (useEsriStr != null && String.Compare(useEsriStr, "true", true) == 0)
				{
					UseEsri = true;
					string username = nvc["userName"].ToString();
					if (username != null)
					{
						Username = username;
					}

					string password = nvc["password"].ToString();
					if (password != null)
					{
						Password = password;
					}
				}
			}
		}
		static public bool UseEsri
		{
			get
			{
				return useEsri;
			}
			set
			{
				useEsri = value;
			}
		}

		/// <summary>
		/// Once a non-null value is stored, any further set throws InvalidOperationException. A
		/// second Init with the service enabled would therefore throw.
		/// </summary>
		static public string Username
		{
			get
			{
				return username;
			}
			set
			{
				if (username == null)
				{
					username = value;
				}
				else
				{
					throw new InvalidOperationException("Cannot change username.");
				}
			}
		}

		static public string Password
		{
			get
			{
				return password;
			}
			set
			{
				if (password == null)
				{
					password = value;
				}
				else
				{
					throw new InvalidOperationException("Cannot change password.");
				}
			}
		}

		public string[] CountyCodes
		{
			get
			{
				return countyCodes;
			}
		}
	}
}
