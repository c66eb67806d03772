/*
 * A serializable list of County objects that can compute aggregate facts across them. Those facts
 * are whether every county is complete, the combined bounding box, and a comma-joined id list.
 * Every property loops over Items on each read, so results reflect the current contents.
 */
using System;
using System.Collections;
using System.Text;

namespace Resin
{
	[Serializable()]
	public class CountyCollection
	{
		/// <summary>
		/// The list is untyped and exposed through Items. Adding a non-County makes ToArray and the
		/// loops below throw InvalidCastException.
		/// </summary>
		private ArrayList items;

		public CountyCollection()
		{
			this.items = new ArrayList();
		}

		public IList Items
		{
			get
			{
				return items;
			}
		}

		public County[] ToArray() 
		{
			return (County[]) this.items.ToArray(typeof(County));
		}

		/// <summary>
		/// An empty collection reports true, because no county fails the check.
		/// </summary>
		public bool IsComplete
		{
			get
			{
				foreach (County county in Items)
				{
					if (!county.IsComplete)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// An empty collection returns Double.MaxValue. Counties with an unset MinX also hold
		/// MaxValue, so they never lower the result.
		/// </summary>
		public double MinX
		{
			get
			{
				double minX = Double.MaxValue;
				foreach (County county in Items)
				{
					if (county.MinX < minX)
					{
						minX = county.MinX;
					}
				}
				return minX;
			}
		}

		/// <summary>
		/// Starts at Double.MinValue, the most negative double. A county with an unset MaxX still
		/// holds Double.MaxValue and so becomes the result.
		/// </summary>
		public double MaxX
		{
			get
			{
				double maxX = Double.MinValue;
				foreach (County county in Items)
				{
					if (county.MaxX > maxX)
					{
						maxX = county.MaxX;
					}
				}
				return maxX;
			}
		}

		public double MinY
		{
			get
			{
				double minY = Double.MaxValue;
				foreach (County county in Items)
				{
					if (county.MinY < minY)
					{
						minY = county.MinY;
					}
				}
				return minY;
			}
		}

		public double MaxY
		{
			get
			{
				double maxY = Double.MinValue;
				foreach (County county in Items)
				{
					if (county.MaxY > maxY)
					{
						maxY = county.MaxY;
					}
				}
				return maxY;
			}
		}

		/// <summary>
		/// For ids 3, 7 and 12 the loop builds "3,7,12," and the trailing comma is removed, giving
		/// "3,7,12". An empty collection gives "".
		/// </summary>
		public string idString
		{
			get
			{
				StringBuilder idStrBuilder = new StringBuilder();
				foreach (County county in Items)
				{
					idStrBuilder.Append(county.Id + ",");
				}
				if (idStrBuilder.Length > 0)
				{
					idStrBuilder.Remove(idStrBuilder.Length - 1, 1);
				}
				return idStrBuilder.ToString();
			}
		}
	}
}
