/*
 * Keeps one signed-in user's state in a single Hashtable keyed by the SessionKeys strings, read
 * and written through typed properties that unbox or call ToString on read and store the raw value
 * on write. The constructor seeds most keys with null, false or -1, so role flags can be read at
 * once, while any int or string property throws until its value has been set. The role flags feed
 * the two highest-privilege getters, which return values from the static InputPrivilege and
 * OutputPrivilege fields. The sign-in page fills an instance and keeps it in session state.
 */
using System;
using System.Collections;

namespace Resin
{
  /// <summary>
  /// Key strings under which ResinSession stores each value; the constructor and a property must
  /// use the same field for a stored value to be found again.
  /// </summary>
  public class SessionKeys
	{
    	public static string UserId = "UserId";		
        public static string IsAdmin = "IsAdmin";
		
        public static string IsDataManager = "IsDataManager";
        public static string IsDataEnterer = "IsDataEnterer";
        public static string IsDataAnalyst = "IsDataAnalyst";

        public static string IsOutputAdmin = "IsOutputAdmin";
        public static string IsSeniorPlanner = "IsSeniorPlanner";
        public static string IsResponseDirector = "IsResponseDirector";
        public static string IsExternalVIP = "IsExternalVIP";
        
        public static string Username = "Username";		
        public static string HighestPrivilege = "HighestPrivilege";
		
        public static string FullName = "FullName";		
        public static string Name = "Name";		

		public static string OrganizationId = "OrganizationId";
		public static string OrganizationName = "OrganizationName";

		public static string LocationTypeId = "LocationTypeId";
		public static string LocationTypeName = "LocationTypeName";

		public static string SelectedLocationId = "SelectedLocationId";
		public static string SelectedLocationName = "SelectionLocationName";

		public static string SelectedResourceTypeId = "SelectedResourceTypeId";
		public static string SelectedResourceTypeName = "SelectedResourceTypeName";

		public static string LocationIdList = "LocationIdList";

    public static string UsesDemoData = "UsesDemoData";

    public static string ConnStringKey = "ConnStringKey";
		public static string EsriObject = "EsriObject";
		public static string CountyCollection = "CountyCollection";
	}

	/// <summary>
	/// Levels returned by HighestInputPrivilege; they have no initializer, so each starts at 0
	/// until assigned.
	/// </summary>
	public class InputPrivilege
    {
        public static ushort Admin;
        public static ushort DataManager;
		public static ushort DataEnterer;
        public static ushort DataAnalyst;
	}

	/// <summary>
	/// Levels returned by HighestOutputPrivilege, also 0 until assigned; the sign-in page treats a
	/// result above 0 as having an output role.
	/// </summary>
	public class OutputPrivilege
	{
		public static ushort Admin;
		public static ushort SeniorPlanner;
		public static ushort ResponseDirector;
		public static ushort ExternalVIP;
	}

	/// <summary>
	/// Serializable so the object can be kept in session state that serializes it; every value put
	/// in the table must itself be serializable for that to succeed.
	/// </summary>
	[Serializable()]
  public class ResinSession
  {
		/// <summary>
		/// Backing store for every property; values are held as object, so each getter casts back
		/// to its own type.
		/// </summary>
		Hashtable ht = null;

		/// <summary>
		/// Seeds the table so flag getters can unbox false right away and the nullable entries
		/// already exist; FullName and Name are not seeded, so their keys are absent and read as
		/// null until set.
		/// </summary>
		public ResinSession ()
		{
			ht = new Hashtable();
			ht.Add(SessionKeys.UserId, null);
			ht.Add(SessionKeys.IsAdmin, false);
			ht.Add(SessionKeys.IsDataManager, false);
            ht.Add(SessionKeys.IsDataEnterer, false);
            ht.Add(SessionKeys.IsDataAnalyst, false);
			ht.Add(SessionKeys.IsOutputAdmin, false);
			ht.Add(SessionKeys.IsSeniorPlanner, false);
			ht.Add(SessionKeys.IsResponseDirector, false);
			ht.Add(SessionKeys.IsExternalVIP, false);
            ht.Add(SessionKeys.Username, null);
			// This seeded -1 is never read by the HighestPrivilege property, which computes its
			// value from the role flags instead.
			ht.Add(SessionKeys.HighestPrivilege, -1);
			ht.Add(SessionKeys.OrganizationId, null);
			ht.Add(SessionKeys.OrganizationName, null);
			ht.Add(SessionKeys.LocationTypeId, null);
			ht.Add(SessionKeys.LocationTypeName, null);
			ht.Add(SessionKeys.SelectedLocationId, null);
			ht.Add(SessionKeys.SelectedLocationName, null);
			ht.Add(SessionKeys.SelectedResourceTypeId, null);
			ht.Add(SessionKeys.SelectedResourceTypeName, null);
			ht.Add(SessionKeys.LocationIdList, null);
			ht.Add(SessionKeys.UsesDemoData, false);
			ht.Add(SessionKeys.ConnStringKey, null);
			ht.Add(SessionKeys.EsriObject, null);
			ht.Add(SessionKeys.CountyCollection, null);
		}

    /// <summary>
    /// Chains to the parameterless constructor first, so the table exists and is seeded before
    /// UserId and FullName are written into it.
    /// </summary>
    public ResinSession(int userId, string fullName) : this()
    {
      this.UserId = userId;
      this.FullName = fullName;
    }

		/// <summary>
		/// Returns the live table, not a copy, so writes through it bypass the typed properties and
		/// must use the matching SessionKeys value and value type.
		/// </summary>
		public Hashtable Items
		{
			get {	return ht; }
		}

		/// <summary>
		/// Unboxes the stored value, so reading it while the entry is still the seeded null throws;
		/// every int property below behaves the same way.
		/// </summary>
		public int UserId
		{
			get {	return (int)ht[SessionKeys.UserId];}
			set {	ht[SessionKeys.UserId] = value;}
		}

    /// <summary>
    /// Calls ToString on the stored value, so reading it before it is set throws; every string
    /// property below behaves the same way.
    /// </summary>
    public string Username
    {
      get { return ht[SessionKeys.Username].ToString(); }
      set { ht[SessionKeys.Username] = value; }
    }

		/// <summary>
		/// Reports the input side only; output role flags never affect this value.
		/// </summary>
		public ushort HighestPrivilege
		{
      get {  return this.HighestInputPrivilege; }
		}	

		/// <summary>
		/// Checks the flags in the order Admin, DataManager, DataEnterer, DataAnalyst and returns
		/// the level of the first one set; for example, a user with both IsDataManager and
		/// IsDataAnalyst gets InputPrivilege.DataManager, and a user with no input flag gets 0.
		/// </summary>
		public ushort HighestInputPrivilege
		{
			get 
      {
        if (this.IsAdmin) return InputPrivilege.Admin;
        else if (this.IsDataManager) return InputPrivilege.DataManager; 
        else if (this.IsDataEnterer) return InputPrivilege.DataEnterer; 
        else if (this.IsDataAnalyst) return InputPrivilege.DataAnalyst;
        else return 0;
      }
		}	

		/// <summary>
		/// Same first-match rule over the output flags in the order OutputAdmin, SeniorPlanner,
		/// ResponseDirector, ExternalVIP, returning 0 when none is set.
		/// </summary>
		public ushort HighestOutputPrivilege
		{
			get 
			{
				if (this.IsOutputAdmin) return OutputPrivilege.Admin;
				else if (this.IsSeniorPlanner) return OutputPrivilege.SeniorPlanner; 
				else if (this.IsResponseDirector) return OutputPrivilege.ResponseDirector; 
				else if (this.IsExternalVIP) return OutputPrivilege.ExternalVIP; 
				else return 0;
			}
		}



		/// <summary>
		/// Each flag property unboxes a bool, which works from construction because the constructor
		/// seeds every flag with false.
		/// </summary>
		public bool IsAdmin
    {
      get { return (bool)ht[SessionKeys.IsAdmin];}
      set { ht[SessionKeys.IsAdmin] = value;}
    }

		public bool IsDataManager
    {
      get { return (bool)ht[SessionKeys.IsDataManager];}
      set { ht[SessionKeys.IsDataManager] = value;}
    }

		public bool IsDataEnterer
    {
      get { return (bool)ht[SessionKeys.IsDataEnterer];}
      set { ht[SessionKeys.IsDataEnterer] = value;}
    }

		public bool IsDataAnalyst
    {
      get { return (bool)ht[SessionKeys.IsDataAnalyst];}
      set { ht[SessionKeys.IsDataAnalyst] = value;}
    }

		public bool IsOutputAdmin
    {
      get { return (bool)ht[SessionKeys.IsOutputAdmin];}
      set { ht[SessionKeys.IsOutputAdmin] = value;}
    }

		public bool IsSeniorPlanner
    {
      get { return (bool)ht[SessionKeys.IsSeniorPlanner];}
      set { ht[SessionKeys.IsSeniorPlanner] = value;}
    }

		public bool IsResponseDirector
    {
      get { return (bool)ht[SessionKeys.IsResponseDirector];}
      set { ht[SessionKeys.IsResponseDirector] = value;}
    }

		public bool IsExternalVIP
    {
      get { return (bool)ht[SessionKeys.IsExternalVIP];}
      set { ht[SessionKeys.IsExternalVIP] = value;}
    }
			
		public int OrganizationId
		{
			get {	return (int)ht[SessionKeys.OrganizationId];}
			set {	ht[SessionKeys.OrganizationId] = value;}
		}

		public string OrganizationName
		{
			get {	return ht[SessionKeys.OrganizationName].ToString();}
			set {	ht[SessionKeys.OrganizationName] = value;}
		}
		
		public string FullName
		{
			get {	return ht[SessionKeys.FullName].ToString();}
			set {	ht[SessionKeys.FullName] = value;}
		}

		public string Name
		{
			get {	return ht[SessionKeys.Name].ToString();}
			set {	ht[SessionKeys.Name] = value;}
		}


		public int LocationTypeId
		{
			get {	return (int)ht[SessionKeys.LocationTypeId];}
			set {	ht[SessionKeys.LocationTypeId] = value;}
		}

		public string LocationTypeName
		{
			get {	return ht[SessionKeys.LocationTypeName].ToString();}
			set {	ht[SessionKeys.LocationTypeName] = value;}
		}


		public int SelectedLocationId
		{
			get {	return (int)ht[SessionKeys.SelectedLocationId];}
			set {	ht[SessionKeys.SelectedLocationId] = value;}
		}

		public string SelectedLocationName
		{
			get {	return ht[SessionKeys.SelectedLocationName].ToString();}
			set {	ht[SessionKeys.SelectedLocationName] = value;}
		}


        public int SelectedResourceTypeId
        { 
            get { return (int)ht[SessionKeys.SelectedResourceTypeId]; }
            set { ht[SessionKeys.SelectedResourceTypeId] = value; }
        }

		
        public String SelectedResourceTypeName
        {
            get { return ht[SessionKeys.SelectedResourceTypeName].ToString(); }
            set { ht[SessionKeys.SelectedResourceTypeName] = value; }
        }


		/// <summary>
		/// Reference-typed entries such as this list, EsriObject and CountyCollection simply return
		/// null until set, because casting null to a class type does not throw.
		/// </summary>
		public ArrayList LocationIdList
		{
			get {	return (ArrayList)ht[SessionKeys.LocationIdList];}
			set {	ht[SessionKeys.LocationIdList] = value;}
		}


        public bool UsesDemoData
        {
          get { return (bool)ht[SessionKeys.UsesDemoData]; }
          set { ht[SessionKeys.UsesDemoData] = value; }
        }
		
    	public string ConnStringKey
	    {
		    get {	return ht[SessionKeys.ConnStringKey].ToString();}
		    set {	ht[SessionKeys.ConnStringKey] = value;}
	    }

		public EsriObject EsriObject
		{
			get {	return (EsriObject)ht[SessionKeys.EsriObject];}
			set {	ht[SessionKeys.EsriObject] = value;}
		}

		public CountyCollection CountyCollection
		{
			get {	return (CountyCollection)ht[SessionKeys.CountyCollection];}
			set {	ht[SessionKeys.CountyCollection] = value;}
		}
  }
}
