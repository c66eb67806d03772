/*
 * Builds the design-time preview of a DoubleList: three sample items are put in its available list
 * and the filter box is widened before the base designer renders it. The finally block clears the
 * samples and calls AddEmptyListItem, so the component is left without them whether or not
 * rendering threw. A failure gives the error HTML, and empty output gives a plain text input.
 */
using System;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace Jalsano.Web.UI.WebControls.Design
{
	public class DoubleListDesigner : ControlDesigner
	{
		public override string GetDesignTimeHtml()
		{
			DoubleList dualList = null;
			string designTimeHtml = null;
			try
			{
				ControlCollection childControls = ((System.Web.UI.Control)base.Component).Controls;
				dualList = (DoubleList)base.Component;
				//add some sample data
				dualList.AvailableListBox.Items.Clear();
				dualList.AvailableListBox.Items.Add("List Item 1");
				dualList.AvailableListBox.Items.Add("List Item 2");
				dualList.AvailableListBox.Items.Add("List Item 3");
				dualList.AvailableFilterTextBox.Columns = 10;
				designTimeHtml = base.GetDesignTimeHtml();			
			}
			catch(Exception e)
			{
				designTimeHtml = this.GetErrorDesignTimeHtml(e);
			}
			finally
			{
				if(dualList != null)
				{
					dualList.AvailableListBox.Items.Clear();
					dualList.AddEmptyListItem(dualList.AvailableListBox);
				}
			}
			
			if(designTimeHtml == null || designTimeHtml.Length == 0)
				designTimeHtml = this.GetEmptyDesignTimeHtml();
			
			return designTimeHtml;
		}

		protected override string GetEmptyDesignTimeHtml()
		{
			return "<input type='text'/>";
		}

        /// <summary>
        /// Any Control passes this check; only components that are neither a Control nor an
        /// INamingContainer are rejected.
        /// </summary>
        public override void Initialize(System.ComponentModel.IComponent component)
		{
			//disallow non container controls 
			if(!(component is Control || component is INamingContainer))
				throw new ArgumentException("Component must be a container control.", "component");
            base.Initialize(component);
		}

		protected override string GetErrorDesignTimeHtml(Exception e)
		{
            return base.GetErrorDesignTimeHtml(e);
		}
	}
}
