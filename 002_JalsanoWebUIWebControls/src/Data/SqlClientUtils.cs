using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Jalsano.Data.SqlClient
{
	/// <summary>
	/// Builds insert and update commands from a table's schema (the table SqlDataReader.GetSchemaTable()
	/// gives, with TableName set to the table), one parameter @column per column, and binds
	/// their values from form fields or controls named like the columns.
	/// </summary>
	public class SqlClientUtils
	{
		public static DataTable GetSchemaTable(string tableName, SqlConnection conn)
		{
			return GetSchemaTable(tableName, conn, false);
		}

		/// <summary>
		/// Reads the schema of a table, with its key columns, opening the connection if needed;
		/// closeConnection closes it afterwards, else it is left open for the command that follows.
		/// </summary>
		public static DataTable GetSchemaTable(string tableName, SqlConnection conn, bool closeConnection)
		{
			if (conn.State != ConnectionState.Open)
				conn.Open();
			SqlCommand com = new SqlCommand("SELECT * FROM [" + tableName + "];", conn);
			using (SqlDataReader dr = com.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
			{
				DataTable dt = dr.GetSchemaTable();
				dt.TableName = tableName;
				if (closeConnection)
					conn.Close();
				return dt;
			}
		}

		public static SqlCommand CreateInsertCommand(DataTable schema)
		{
			return CreateInsertCommand(schema, new string[0]);
		}

		/// <summary>
		/// INSERT of every column but the identity and the skipped ones.
		/// </summary>
		public static SqlCommand CreateInsertCommand(DataTable schema, string[] skipColumns)
		{
			SqlCommand com = new SqlCommand();
			StringBuilder names = new StringBuilder();
			StringBuilder values = new StringBuilder();
			foreach (DataRow col in schema.Rows)
			{
				string name = (string)col["ColumnName"];
				if (IsIdentity(col) || Array.IndexOf(skipColumns, name) >= 0)
					continue;
				if (names.Length > 0)
				{
					names.Append(", ");
					values.Append(", ");
				}
				names.Append("[" + name + "]");
				values.Append("@" + name);
				com.Parameters.Add(CreateParameter(col));
			}
			com.CommandText = "INSERT INTO [" + schema.TableName + "] (" + names + ") VALUES (" + values + ");";
			return com;
		}

		public static SqlCommand CreateUpdateCommand(DataTable schema)
		{
			return CreateUpdateCommand(schema, new string[0]);
		}

		public static SqlCommand CreateUpdateCommand(DataTable schema, string excludeColumn)
		{
			return CreateUpdateCommand(schema, new string[] { excludeColumn });
		}

		/// <summary>
		/// UPDATE of every column but the key and the excluded ones, for the row whose key is
		/// @key (the primary key, else the identity, else id).
		/// </summary>
		public static SqlCommand CreateUpdateCommand(DataTable schema, string[] excludeColumns)
		{
			SqlCommand com = new SqlCommand();
			StringBuilder sets = new StringBuilder();
			StringBuilder where = new StringBuilder();
			foreach (DataRow col in schema.Rows)
			{
				string name = (string)col["ColumnName"];
				if (IsKey(schema, col))
				{
					where.Append((where.Length > 0 ? " AND " : "") + "[" + name + "] = @" + name);
					com.Parameters.Add(CreateParameter(col));
				}
				else if (Array.IndexOf(excludeColumns, name) < 0)
				{
					sets.Append((sets.Length > 0 ? ", " : "") + "[" + name + "] = @" + name);
					com.Parameters.Add(CreateParameter(col));
				}
			}
			com.CommandText = "UPDATE [" + schema.TableName + "] SET " + sets + " WHERE " + where + ";";
			return com;
		}

		/// <summary>
		/// Gives each parameter that holds no value yet the form field of its column's name;
		/// a missing field is NULL, and so is an empty one of a column that is not text; a bit
		/// column takes false for a missing, empty, "0", "false" or "off" field. A server
		/// control in a grid row posts under its unique ID (grid$ctl03$name), so a field whose name
		/// ends with $name or :name counts when there is none named exactly so.
		/// </summary>
		public static void BindParameters(SqlParameterCollection parameters, NameValueCollection form)
		{
			foreach (SqlParameter p in parameters)
			{
				if (p.Value == null)
					p.Value = ToValue(p, FormValue(form, p.ParameterName.TrimStart('@')));
			}
		}

		private static string FormValue(NameValueCollection form, string name)
		{
			if (form[name] != null)
				return form[name];
			foreach (string key in form.AllKeys)
			{
				if (key != null && (key.EndsWith("$" + name) || key.EndsWith(":" + name)))
					return form[key];
			}
			return null;
		}

		/// <summary>
		/// Same as the form version, with the values of the controls whose ID is a column name.
		/// </summary>
		public static void BindParameters(SqlParameterCollection parameters, ControlCollection controls)
		{
			NameValueCollection values = new NameValueCollection();
			CollectValues(controls, values);
			BindParameters(parameters, values);
		}

		private static void CollectValues(ControlCollection controls, NameValueCollection values)
		{
			foreach (Control c in controls)
			{
				if (c.ID != null)
				{
					if (c is TextBox)
						values[c.ID] = ((TextBox)c).Text;
					else if (c is ListControl)
						values[c.ID] = ((ListControl)c).SelectedValue;
					else if (c is CheckBox)
						values[c.ID] = ((CheckBox)c).Checked ? "true" : null;
					else if (c is HtmlInputCheckBox)
						values[c.ID] = ((HtmlInputCheckBox)c).Checked ? "true" : null;
					else if (c is HtmlInputControl)
						values[c.ID] = ((HtmlInputControl)c).Value;
					else if (c is HtmlSelect)
						values[c.ID] = ((HtmlSelect)c).Value;
					else if (c is HtmlTextArea)
						values[c.ID] = ((HtmlTextArea)c).Value;
				}
				if (c.HasControls())
					CollectValues(c.Controls, values);
			}
		}

		private static object ToValue(SqlParameter p, string value)
		{
			if (p.SqlDbType == SqlDbType.Bit)
				return value != null && value != "" && value != "0" && value.ToLower() != "false" && value.ToLower() != "off";
			if (value == null || (value == "" && !IsText(p.SqlDbType)))
				return DBNull.Value;
			return value;
		}

		private static bool IsText(SqlDbType type)
		{
			return type == SqlDbType.NVarChar || type == SqlDbType.VarChar || type == SqlDbType.NChar
				|| type == SqlDbType.Char || type == SqlDbType.NText || type == SqlDbType.Text;
		}

		private static SqlParameter CreateParameter(DataRow col)
		{
			SqlParameter p = new SqlParameter("@" + col["ColumnName"], (SqlDbType)Convert.ToInt32(col["ProviderType"]));
			if (col["ColumnSize"] != DBNull.Value && IsText(p.SqlDbType))
				p.Size = Convert.ToInt32(col["ColumnSize"]);
			return p;
		}

		private static bool IsIdentity(DataRow col)
		{
			return Flag(col, "IsIdentity") || Flag(col, "IsAutoIncrement");
		}

		private static bool IsKey(DataTable schema, DataRow col)
		{
			foreach (DataRow other in schema.Rows)
			{
				if (Flag(other, "IsKey"))
					return Flag(col, "IsKey");
			}
			foreach (DataRow other in schema.Rows)
			{
				if (IsIdentity(other))
					return IsIdentity(col);
			}
			return (string)col["ColumnName"] == "id";
		}

		private static bool Flag(DataRow col, string name)
		{
			return col.Table.Columns.Contains(name) && col[name] is bool && (bool)col[name];
		}
	}
}
