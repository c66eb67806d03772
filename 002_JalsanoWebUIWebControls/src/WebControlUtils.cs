using System;
using System.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Jalsano.Web.UI.WebControls
{
	public class WebControlUtils
	{
		/// <summary>
		/// The page index to bind with: the current one, or the last page when rows were removed
		/// and the current page is past the end of the grid's data source.
		/// </summary>
		public static int FixCurrentPageIndex(DataGrid grid)
		{
			object source = grid.DataSource;
			int count;
			if (source is DataTable)
				count = ((DataTable)source).DefaultView.Count;
			else if (source is DataSet)
				count = ((DataSet)source).Tables[0].DefaultView.Count;
			else if (source is ICollection)
				count = ((ICollection)source).Count;
			else
				return grid.CurrentPageIndex;
			if (!grid.AllowPaging || grid.PageSize <= 0)
				return 0;
			int pageCount = Math.Max(1, (count + grid.PageSize - 1) / grid.PageSize);
			return Math.Min(grid.CurrentPageIndex, pageCount - 1);
		}

		/// <summary>
		/// Reads the reader's next row and puts each column's value into the control of the
		/// same ID: text boxes, list controls by value, check boxes and HTML inputs.
		/// </summary>
		public static void BindControls(ControlCollection controls, IDataReader dr)
		{
			if (!dr.Read())
				return;
			for (int i = 0; i < dr.FieldCount; i++)
			{
				string value = dr.IsDBNull(i) ? "" : dr.GetValue(i).ToString();
				BindControl(controls, dr.GetName(i), value, dr.IsDBNull(i) ? null : dr.GetValue(i));
			}
		}

		private static void BindControl(ControlCollection controls, string id, string value, object raw)
		{
			foreach (Control c in controls)
			{
				if (c.ID == id)
				{
					if (c is TextBox)
						((TextBox)c).Text = value;
					else if (c is ListControl)
					{
						ListControl list = (ListControl)c;
						list.ClearSelection();
						ListItem item = list.Items.FindByValue(value);
						if (item != null)
							item.Selected = true;
					}
					else if (c is CheckBox)
						((CheckBox)c).Checked = raw is bool && (bool)raw;
					else if (c is HtmlInputCheckBox)
						((HtmlInputCheckBox)c).Checked = raw is bool && (bool)raw;
					else if (c is HtmlInputControl)
						((HtmlInputControl)c).Value = value;
					else if (c is HtmlSelect)
						((HtmlSelect)c).Value = value;
					else if (c is HtmlTextArea)
						((HtmlTextArea)c).Value = value;
					else if (c is Label)
						((Label)c).Text = value;
				}
				if (c.HasControls())
					BindControl(c.Controls, id, value, raw);
			}
		}
	}
}
