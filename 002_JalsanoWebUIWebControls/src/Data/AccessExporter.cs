/*
 * Reads each listed table in full from SQL Server into a DataTable. It then creates a table of the
 * same name in the Access database, with columns typed from the DataTable's column types, and
 * inserts the rows one at a time through one parameterized command. Only columns are created, with
 * no keys or constraints. A row count per table goes to OutputStream when one is set. The SQL
 * connection is left open or closed as it was found, while the Access connection is opened and
 * closed here.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.IO;
using System.Text;

namespace Jalsano.Data.SqlClient
{
	/// <summary>
	/// Copies the inventory tables from the SQL Server database into an (empty) Access database,
	/// creating each table there, and writes a line per table to OutputStream.
	/// </summary>
	public class AccessExporter
	{
		public SqlConnection SqlConnection;
		public OleDbConnection AccessConnection;
		public TextWriter OutputStream;

		private static string[] tables = { "State", "County", "City", "ZipCode", "Organization", "LocationType",
			"Location", "ResourceType", "Resource", "Unit", "DataDescriptor", "InventoryClass",
			"XrefLocationTypeResource", "XrefResourceTypeDataDescriptor", "XrefInventoryClassDataDescriptor", "Inventory" };

		public void FillAccessDatabase()
		{
			// Only a connection that this method opened is closed again in the finally block.
			bool sqlWasClosed = SqlConnection.State != ConnectionState.Open;
			if (sqlWasClosed)
				SqlConnection.Open();
			AccessConnection.Open();
			try
			{
				foreach (string table in tables)
				{
					DataTable dt = new DataTable(table);
					new SqlDataAdapter("SELECT * FROM [" + table + "];", SqlConnection).Fill(dt);
					CopyTable(dt);
					if (OutputStream != null)
					{
						OutputStream.WriteLine(table + ": " + dt.Rows.Count + " rows exported");
						OutputStream.Flush();
					}
				}
			}
			finally
			{
				AccessConnection.Close();
				if (sqlWasClosed)
					SqlConnection.Close();
			}
		}

		private void CopyTable(DataTable dt)
		{
			StringBuilder columns = new StringBuilder();
			StringBuilder names = new StringBuilder();
			StringBuilder marks = new StringBuilder();
			foreach (DataColumn c in dt.Columns)
			{
				string sep = columns.Length > 0 ? ", " : "";
				columns.Append(sep + "[" + c.ColumnName + "] " + AccessType(c.DataType));
				names.Append(sep + "[" + c.ColumnName + "]");
				marks.Append(sep + "?");
			}
			new OleDbCommand("CREATE TABLE [" + dt.TableName + "] (" + columns + ")", AccessConnection).ExecuteNonQuery();

			OleDbCommand insert = new OleDbCommand("INSERT INTO [" + dt.TableName + "] (" + names + ") VALUES (" + marks + ")", AccessConnection);
			foreach (DataColumn c in dt.Columns)
				insert.Parameters.Add(new OleDbParameter(c.ColumnName, c.DataType == typeof(string) ? OleDbType.LongVarWChar : OleDbType.Variant));
			foreach (DataRow row in dt.Rows)
			{
				for (int i = 0; i < dt.Columns.Count; i++)
					insert.Parameters[i].Value = row[i];
				insert.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Maps CLR types to Access column types, and any type not listed, string included, becomes
		/// MEMO.
		/// </summary>
		private static string AccessType(Type type)
		{
			if (type == typeof(int) || type == typeof(short) || type == typeof(byte))
				return "INTEGER";
			if (type == typeof(long) || type == typeof(double) || type == typeof(float) || type == typeof(decimal))
				return "DOUBLE";
			if (type == typeof(bool))
				return "BIT";
			if (type == typeof(DateTime))
				return "DATETIME";
			return "MEMO";
		}
	}
}
