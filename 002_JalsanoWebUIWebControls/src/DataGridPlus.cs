using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.ComponentModel.Design;

namespace Jalsano.Web.UI.WebControls
{
	[ToolboxData("<{0}:DataGridPlus runat=server></{0}:DataGridPlus>")]
	public class DataGridPlus : System.Web.UI.WebControls.DataGrid
	{
		/// <summary>
		/// -1 means no record is chosen for editing, and DataBind then leaves paging alone.
		/// </summary>
		private int editItemId = -1;
		public DataGridPlus()
		{
		}

		public int EditItemId
		{
			set {this.editItemId = value;}
			get {return this.editItemId;}	
		}

		/// <summary>
		/// Before binding, finds the row whose key equals EditItemId and moves to its page and row.
		/// For example, with PageSize 10, row 23 gives page 2 and EditItemIndex 3.
		/// </summary>
		public override void DataBind()
		{
			if(this.EditItemId != -1)
			{
				object dataTableObject = base.DataSource;
				// Only a DataTable is searched; any other data source binds without repositioning.
				if(dataTableObject is System.Data.DataTable)
				{
					System.Data.DataTable dt = (System.Data.DataTable)dataTableObject;
					for(int i=0;i<dt.Rows.Count;i++)
					{
						// The key column must hold int values, or the cast throws.
						if((int)dt.Rows[i][base.DataKeyField] == this.EditItemId)
						{
							double pageIndex = Math.Floor( (double)i / (double)this.PageSize);
							base.CurrentPageIndex = (int)pageIndex;
							this.EditItemIndex = i - (base.CurrentPageIndex * this.PageSize);
							// Stops at the first match, so a duplicated key selects its earliest
							// row.
							break;
						}
					}
				}
			}
            base.DataBind();
		}

		/// <summary>
		/// Mono's DataGrid saves its control style (Width, ... set after Init) in slot 9 of its view
		/// state but reads slot 9 back as auto-generated columns, which throws InvalidCastException
		/// on the postback; the style is loaded here instead.
		/// </summary>
		protected override void LoadViewState(object savedState)
		{
			object[] pieces = savedState as object[];
			if (pieces != null && pieces.Length == 11 && pieces[9] != null && Type.GetType("Mono.Runtime") != null)
			{
				object style = pieces[9];
				pieces[9] = null;
				base.LoadViewState(pieces);
				((IStateManager)ControlStyle).LoadViewState(style);
				return;
			}
			base.LoadViewState(savedState);
		}
	}
}
