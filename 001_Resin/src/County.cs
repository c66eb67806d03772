/*
 * A serializable record of one county's identity, its centre point and its bounding box.
 * Double.MaxValue in any coordinate marks that value as not yet known. HasCoords and IsComplete
 * test for that marker, and UpdateCoords flags values that still need saving.
 */
using System;

namespace Resin
{
	[Serializable()]
	public class County
	{
		/// <summary>
		/// The id is held as text. The loader fills it from an integer column.
		/// </summary>
		private string id;
		private string name;
		private string code;
		private double latitude;
		private double longitude;
		private double minX;
		private double maxX;
		private double minY;
		private double maxY;
		/// <summary>
		/// Set when coordinates were obtained from outside the database and still need saving. The
		/// loader clears it after a successful UPDATE.
		/// </summary>
		private bool updateCoords;

		public County() 
		{
			// Starting every coordinate at Double.MaxValue lets HasCoords tell "never set" apart
			// from a real 0.
			this.latitude = this.longitude = this.minX = this.maxX = this.minY = this.maxY = Double.MaxValue;
		}

		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Code
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}

		public double Latitude
		{
			get
			{
				return latitude;
			}
			set
			{
				latitude = value;
			}
		}

		public double Longitude
		{
			get
			{
				return longitude;
			}
			set
			{
				longitude = value;
			}
		}

		public double MinX
		{
			get
			{
				return minX;
			}
			set
			{
				minX = value;
			}
		}

		public double MaxX
		{
			get
			{
				return maxX;
			}
			set
			{
				maxX = value;
			}
		}

		public double MinY
		{
			get
			{
				return minY;
			}
			set
			{
				minY = value;
			}
		}
		public double MaxY
		{
			get
			{
				return maxY;
			}
			set
			{
				maxY = value;
			}
		}
		/// <summary>
		/// The Id field is not checked. A county with a name, a code and all six coordinates counts
		/// as complete.
		/// </summary>
		public bool IsComplete
		{
			get
			{
				if (Name != null && Code != null && HasCoords)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// All six values must differ from the Double.MaxValue marker. One missing value, for
		/// example MaxY, makes this false.
		/// </summary>
		public bool HasCoords
		{
			get
			{
				if (Latitude != Double.MaxValue && Longitude != Double.MaxValue && MinX != Double.MaxValue && MaxX != Double.MaxValue && MinY != Double.MaxValue && MaxY != Double.MaxValue)
				{
					return true;
				}
				else 
				{
					return false;
				}
			}
		}

		public bool UpdateCoords
		{
			get
			{
				return updateCoords;
			}
			set
			{
				updateCoords = value;
			}
		}

	}
}
