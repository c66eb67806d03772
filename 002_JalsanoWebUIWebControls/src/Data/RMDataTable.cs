using System.Data;

namespace Jalsano.Data
{
	/// <summary>
	/// A DataTable filled from an open data reader.
	/// </summary>
	public class RMDataTable : DataTable
	{
		public RMDataTable(IDataReader dr)
		{
			Load(dr);
		}
	}
}
