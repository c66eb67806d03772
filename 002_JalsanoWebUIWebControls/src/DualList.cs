/*
 * Builds a two-list picker: an available ListBox and a chosen ListBox with four move controls
 * between them, plus an optional filter text box. The move controls are created as Button or
 * LinkButton according to ButtonType. CreateChildControls builds every child, and most accessors
 * call EnsureChildControls first, so settings that shape creation (ButtonType, ShowEmptyItems)
 * have to be set before the first such access. Each click goes through Button_Click, which moves
 * items, keeps the placeholder items in step and optionally sorts the target. ButtonStyle is kept
 * in its own view-state slot, and Render lays the parts out in a one-row, three-cell table.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Collections;

namespace Jalsano.Web.UI.WebControls
{
	/// <summary>
	/// Chooses the control class used for the four move controls when CreateChildControls runs;
	/// changing it afterwards does not replace controls already created.
	/// </summary>
	public enum ButtonType
	{
		Button,
		LinkButton
	}

	[ToolboxData("<{0}:DoubleList runat=server></{0}:DoubleList>")]
	[DefaultProperty("Text"), DesignerAttribute(typeof(Jalsano.Web.UI.WebControls.Design.DoubleListDesigner))]
	public class DoubleList : WebControl, INamingContainer
	{
		private string text;
		/// <summary>
		/// Defaults for the two placeholder items. Both pairs are equal, and ListItem.Equals
		/// compares text and value, so either placeholder matches the other until one is changed
		/// through the Empty* properties.
		/// </summary>
		private static string DEFAULT_EMPTY_AVAILABLE_TEXT = "-- empty --";
		private static string DEFAULT_EMPTY_AVAILABLE_VALUE = string.Empty;
		private static string DEFAULT_EMPTY_CHOSEN_TEXT = "-- empty --";
		private static string DEFAULT_EMPTY_CHOSEN_VALUE = string.Empty;

		private TextBox availableFilterTextBox = null;
		private Button availableFilterButton = null;
		private ListBox availableListBox = null;
		private ListBox chosenListBox = null;
		/// <summary>
		/// Placeholders shown in an empty list when ShowEmptyItems is true; the same two objects
		/// are reused for the life of the child controls, so code finds them through Contains and
		/// Equals rather than by position.
		/// </summary>
		private ListItem emptyAvailableListItem = null;
		private ListItem emptyChosenListItem = null;
		/// <summary>
		/// Typed as WebControl because each holds either a Button or a LinkButton; the text setters
		/// and AddButton/AddLinkButton cast to the concrete class.
		/// </summary>
		private WebControl addToChosenButton = null;
		private WebControl addAllToChosenButton = null;
		private WebControl removeFromChosenButton = null;
		private WebControl removeAllFromChosenButton = null;
		private bool autoSort = false;
		private bool showAvailableFilterTextBox = false;
		private bool showMoveAllButtons = false;
		private bool showEmptyItems = false;
		/// <summary>
		/// Stays null until ButtonStyle is read; Render, SaveViewState and TrackViewState check the
		/// field, so an untouched style is never created or saved.
		/// </summary>
		private Style buttonStyle = null;

		[Category("Appearance"), Bindable(true), DefaultValue("")] 
		public string Text
		{
			get {return this.text;}
			set {this.text = value;}
		}

		[DefaultValue("Button"), 
		Category("Appearance"), 
		Description("Either Button or LinkButton.")]
		public Jalsano.Web.UI.WebControls.ButtonType ButtonType
		{
			get {return this.buttonType;}
			set {this.buttonType = value;}
		}
		/// <summary>
		/// Read when child controls are created, so it must be set before then; the text setters
		/// set the text of the buttons as they were created.
		/// </summary>
		private Jalsano.Web.UI.WebControls.ButtonType buttonType = Jalsano.Web.UI.WebControls.ButtonType.Button;

		[Category("Style"), Description("The style to be applied to the button"),
		PersistenceMode(PersistenceMode.InnerProperty), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content), NotifyParentProperty(true)]
		public Style ButtonStyle
		{ 
			// Created on first read. If this control is already tracking view state, the new style
			// starts tracking too, so later changes to it are saved in slot 1 by SaveViewState.
			get
			{
				if(this.buttonStyle == null)
				{
					this.buttonStyle = new Style();
					if(base.IsTrackingViewState)
						((System.Web.UI.IStateManager)this.buttonStyle).TrackViewState();
				}
				return this.buttonStyle;
			}
		}

		/// <summary>
		/// Write-only. EnsureChildControls runs first so the button exists, and the text goes to
		/// whichever of Button or LinkButton was created, so ButtonType must already be final.
		/// </summary>
		public string AddToChosenButtonText
		{
			set
			{
				EnsureChildControls();
				if(this.addToChosenButton is Button)
					((Button)this.addToChosenButton).Text = value;
				else if(this.addToChosenButton is LinkButton)
					((LinkButton)this.addToChosenButton).Text = value;
			}
		}

		public string AddAllToChosenButtonText
		{
			set
			{
				EnsureChildControls();
				if(this.addAllToChosenButton is Button)
					((Button)this.addAllToChosenButton).Text = value;
				else if(this.addAllToChosenButton is LinkButton)
					((LinkButton)this.addAllToChosenButton).Text = value;
			}
		}

		public string RemoveFromChosenButtonText
		{
			set
			{
				EnsureChildControls();
				if(this.removeFromChosenButton is Button)
					((Button)this.removeFromChosenButton).Text = value;
				else if(this.removeFromChosenButton is LinkButton)
					((LinkButton)this.removeFromChosenButton).Text = value;
			}
		}

		public string RemoveAllFromChosenButtonText
		{
			set
			{
				EnsureChildControls();
				if(this.removeAllFromChosenButton is Button)
					((Button)this.removeAllFromChosenButton).Text = value;
				else if(this.removeAllFromChosenButton is LinkButton)
					((LinkButton)this.removeAllFromChosenButton).Text = value;
			}
		}

		public override ControlCollection Controls
		{
			//ensure child controls have been created before the collection is returned
			get {EnsureChildControls(); return base.Controls;}
		}

		public TextBox AvailableFilterTextBox
		{
			//ensure child controls have been created before the reference is returned
			get {EnsureChildControls(); return this.availableFilterTextBox;}
		}

		public ListBox AvailableListBox
		{
			//ensure child controls have been created before the reference is returned
			get {EnsureChildControls(); return this.availableListBox;}
		}

		public ListBox ChosenListBox
		{
			//ensure child controls have been created before the reference is returned
			get {EnsureChildControls(); return this.chosenListBox;}
		}

		/// <summary>
		/// True for no items, or for a single item that equals the chosen placeholder; with the
		/// default texts the available placeholder also counts, because the two compare equal.
		/// </summary>
		public bool IsChosenListBoxEmpty
		{
			get
			{
				EnsureChildControls();
				if(this.chosenListBox.Items.Count < 1)
					return true;
				else if(this.chosenListBox.Items.Count == 1 && this.chosenListBox.Items[0].Equals(this.emptyChosenListItem))
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Joins the chosen texts with a comma and a space, placeholder included; for example,
		/// items A and B give "A, B", and an empty list gives an empty string.
		/// </summary>
		public string ChosenListTextString
		{
			get
			{
				EnsureChildControls();		
				
				string listString = "";
				int i = 0;
				foreach(ListItem li in chosenListBox.Items)
				{
					if(i > 0) listString += ", ";
					listString += li.Text;
					i++;
				}
				return listString;
			}
		}

		/// <summary>
		/// Joins values with a bare comma; for example, 1 and 2 give "1,2". A lone default
		/// placeholder contributes its empty value, so the result is an empty string.
		/// </summary>
		public string ChosenListValueString
		{
			get
			{
				EnsureChildControls();		
				
				StringBuilder listString = new StringBuilder();
				int i = 0;
				foreach(ListItem li in chosenListBox.Items)
				{
					if(i > 0) listString.Append(",");
					listString.Append(li.Value);
					i++;
				}
				return listString.ToString();
			}
		}

		[DefaultValue("False"), Category("Behavior"), 
		Description("Automatically resort lists when items are added")]
		public bool AutoSort
		{
			set {this.autoSort = value;}
			get {return this.autoSort;}
		}

		[DefaultValue("False"), Category("Behavior"), 
		Description("Show text box to filter available list by.")]
		public bool ShowAvailableFilterTextBox
		{
			set {this.showAvailableFilterTextBox = value;}
			get {return this.showAvailableFilterTextBox;}
		}

		[DefaultValue("False"), Category("Behavior"), 
		Description("Show add all and remove all buttons.")]
		public bool ShowMoveAllButtons
		{
			set {this.showMoveAllButtons = value;}
			get {return this.showMoveAllButtons;}
		}

		[Category("Behavior"), DefaultValue("False"), 
		Description("Show explicit item in empty lists")]
		public bool ShowEmptyItems
		{
			set {this.showEmptyItems = value;}
			get {return this.showEmptyItems;}
		}

		/// <summary>
		/// Reads and writes the live text box, whose starting width is 8 columns from
		/// CreateChildControls.
		/// </summary>
		[Category("Appearance"), 
		Description("Number of columns in the available filter text box.")]
		public int AvailableFilterTextBoxColumns
		{
			get {EnsureChildControls(); return this.availableFilterTextBox.Columns;}
			set {EnsureChildControls(); this.availableFilterTextBox.Columns = value;}
		}

		/// <summary>
		/// These edit the shared placeholder objects in place, so a change appears at once in
		/// whichever list holds the placeholder.
		/// </summary>
		public string EmptyAvailableText
		{
			set {this.EnsureChildControls(); this.emptyAvailableListItem.Text = value;}
			get {this.EnsureChildControls(); return this.emptyAvailableListItem.Text;}
		}

		public string EmptyAvailableValue
		{
			set {this.EnsureChildControls(); this.emptyAvailableListItem.Value = value;}
			get {this.EnsureChildControls(); return this.emptyAvailableListItem.Value;}
		}

		public string EmptyChosenText
		{
			set {this.EnsureChildControls(); this.emptyChosenListItem.Text = value;}
			get {this.EnsureChildControls(); return this.emptyChosenListItem.Text;}
		}

		public string EmptyChosenValue
		{
			set {this.EnsureChildControls(); this.emptyChosenListItem.Value = value;}
			get {this.EnsureChildControls(); return this.emptyChosenListItem.Value;}
		}

		/// <summary>
		/// Write-only and applied to both lists; Render may show the available list with two fewer
		/// rows while the filter box is shown.
		/// </summary>
		public int Rows
		{
			set
			{
				EnsureChildControls();
				this.availableListBox.Rows = value;
				this.chosenListBox.Rows = value;
			}
		}

		#region "Event Handling"

		protected override void OnLoad(EventArgs e)
		{
			//this ensures that all child controls are created for postback controls
			//and allows event handling for them
			EnsureChildControls();			
			base.OnLoad(e);
		}

		/// <summary>
		/// Controls.Clear lets a repeat call rebuild from scratch. IDs are fixed so posted values
		/// and click events map to the same children on each request.
		/// </summary>
		protected override void CreateChildControls()
		{
			Controls.Clear();

			//create the components for the available side
			this.availableFilterTextBox = new TextBox();
			this.availableFilterTextBox.ID = "availableFilterTextBox";
			this.availableFilterTextBox.AutoPostBack = false;
			this.availableFilterTextBox.Columns = 8;
			Controls.Add(this.availableFilterTextBox);	

			this.availableFilterButton = new Button();
			this.availableFilterButton.ID = "availableFilterButton";
			this.availableFilterButton.Text = "filter";
			
			this.availableListBox = new ListBox();
			this.availableListBox.ID = "availableListBox";
			this.availableListBox.SelectionMode = ListSelectionMode.Multiple;
			this.availableListBox.Rows = 12;
			// AddEmptyListItem runs here, so the starting placeholder appears only if
			// ShowEmptyItems is already true when children are created. The list field must be
			// assigned first, because AddEmptyListItem picks the placeholder by comparing against
			// it.
			this.emptyAvailableListItem = new ListItem(DoubleList.DEFAULT_EMPTY_AVAILABLE_TEXT, DoubleList.DEFAULT_EMPTY_AVAILABLE_VALUE);
			this.AddEmptyListItem(this.availableListBox);
			Controls.Add(this.availableListBox);

			//create the components for the button area
			if(this.ButtonType == Jalsano.Web.UI.WebControls.ButtonType.Button)
			{
				this.addToChosenButton = new Button();
				this.AddButton(this.addToChosenButton, "addToChosenButton", "  >  ");
			
				this.addAllToChosenButton= new Button();
				this.AddButton(this.addAllToChosenButton, "addAllToChosenButton", " >> ");
			
				this.removeAllFromChosenButton= new Button();
				this.AddButton(this.removeAllFromChosenButton, "removeAllFromChosenButton", " << ");
			
				this.removeFromChosenButton = new Button();
				this.AddButton(this.removeFromChosenButton, "removeFromChosenButton", "  <  ");
			}
			else if(this.ButtonType == Jalsano.Web.UI.WebControls.ButtonType.LinkButton)
			{
				this.addToChosenButton = new LinkButton();
				this.AddLinkButton(this.addToChosenButton, "addToChosenButton", "  >  ");
			
				this.addAllToChosenButton= new LinkButton();
				this.AddLinkButton(this.addAllToChosenButton, "addAllToChosenButton", " >> ");
			
				this.removeAllFromChosenButton= new LinkButton();
				this.AddLinkButton(this.removeAllFromChosenButton, "removeAllFromChosenButton", " << ");
			
				this.removeFromChosenButton = new LinkButton();
				this.AddLinkButton(this.removeFromChosenButton, "removeFromChosenButton", "  <  ");
			}

			//create the components for the chosen side
			this.chosenListBox = new ListBox();
			this.chosenListBox.ID = "chosenListBox";
			this.chosenListBox.SelectionMode = ListSelectionMode.Multiple;
			this.chosenListBox.Rows = 12;
			this.emptyChosenListItem = new ListItem(DoubleList.DEFAULT_EMPTY_CHOSEN_TEXT, DoubleList.DEFAULT_EMPTY_CHOSEN_VALUE);
			this.AddEmptyListItem(this.chosenListBox);
			Controls.Add(this.chosenListBox);
		}
        
		/// <summary>
		/// Writes this control's own attributes onto the outer table, then puts the available side,
		/// the move controls and the chosen list in three cells of one row. It uses the child
		/// fields directly and relies on the child controls already existing.
		/// </summary>
		protected override void Render(HtmlTextWriter writer)
		{
			AddAttributesToRender(writer);
			writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "5", false); 
			writer.RenderBeginTag(HtmlTextWriterTag.Table);
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.RenderBeginTag(HtmlTextWriterTag.Td);

			// The configured row count is kept so the list can be put back after rendering; for
			// example, 12 rows render as 10 with the filter shown, then return to 12.
			int rows = this.availableListBox.Rows;
			if(this.showAvailableFilterTextBox)
			{
				this.availableFilterTextBox.RenderControl(writer);
				writer.Write("&nbsp;");
				this.availableFilterButton.RenderControl(writer);
				writer.RenderBeginTag(HtmlTextWriterTag.Br);
				writer.RenderEndTag();
				// Reduces Rows by 2, to at least 1, to make room for the filter row, for this
				// render only.
				this.availableListBox.Rows = Math.Max(1, rows - 2);
			}
			this.availableListBox.RenderControl(writer);
			this.availableListBox.Rows = rows;

			writer.RenderEndTag();
			writer.AddAttribute(HtmlTextWriterAttribute.Valign, "Middle", false); 
			writer.AddAttribute(HtmlTextWriterAttribute.Align, "Center", false); 
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			
			//Formatting - set the style on the buttons
			if(this.buttonStyle != null)
			{
				this.addToChosenButton.ApplyStyle(this.ButtonStyle);
				this.addAllToChosenButton.ApplyStyle(this.ButtonStyle);
				this.removeFromChosenButton.ApplyStyle(this.ButtonStyle);
				this.removeAllFromChosenButton.ApplyStyle(this.ButtonStyle);
			}
			
			this.addToChosenButton.RenderControl(writer);
			writer.RenderBeginTag(HtmlTextWriterTag.Br);
			writer.RenderEndTag();

			// Only the output depends on this flag; the move-all controls exist and are wired to
			// Button_Click either way.
			if(this.ShowMoveAllButtons)
			{
				this.addAllToChosenButton.RenderControl(writer);
				writer.RenderBeginTag(HtmlTextWriterTag.Br);
				writer.RenderEndTag();

				this.removeAllFromChosenButton.RenderControl(writer);
				writer.RenderBeginTag(HtmlTextWriterTag.Br);
				writer.RenderEndTag();
			}

			this.removeFromChosenButton.RenderControl(writer);
			writer.RenderBeginTag(HtmlTextWriterTag.Br);
			writer.RenderEndTag();

			writer.RenderEndTag();
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			this.chosenListBox.RenderControl(writer);
			writer.RenderEndTag();

			writer.RenderEndTag();
			writer.RenderEndTag();
		}

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

		/// <summary>
		/// Expects the two-slot array written by SaveViewState: slot 0 holds the base state and
		/// slot 1 the button style. A null state means SaveViewState had nothing to store. Loading
		/// slot 1 creates ButtonStyle through its getter.
		/// </summary>
		protected override void LoadViewState(object savedState)  
		{
			if (savedState == null)
				base.LoadViewState(savedState);
			else
			{
				object[] state = (object[]) savedState;
				
				if ((state == null) || (state.Length != 2))
					throw new ArgumentException("Invalid view state");

				base.LoadViewState(state[0]);

				//Load any state for the call to style
				if (state[1] != null)
					((System.Web.UI.IStateManager)ButtonStyle).LoadViewState(state[1]);
			}
		}

		/// <summary>
		/// Returns null when neither slot holds anything, so no state is stored; LoadViewState
		/// handles that through its null branch.
		/// </summary>
		protected override object SaveViewState()  
		{
			object[] state = new object[2];

			state[0] = base.SaveViewState();
			state[1] = (buttonStyle == null) ? null : ((System.Web.UI.IStateManager)this.buttonStyle).SaveViewState();

			//Check to make sure we saved some state somewhere
			foreach (object o in state)
				if (o != null) return state;
             
			return null;
		}
 
		/// <summary>
		/// A style created later starts tracking in the ButtonStyle getter instead.
		/// </summary>
		protected override void TrackViewState()  
		{
			base.TrackViewState();
			if (buttonStyle != null)
				((System.Web.UI.IStateManager)this.buttonStyle).TrackViewState();
		}

		#endregion

		#region "button functions"

		/// <summary>
		/// All four controls share Button_Click, which tells them apart by reference; a control of
		/// another class is neither configured nor added.
		/// </summary>
		private void AddButton(WebControl button, string id, string text)
		{
			Button b = button as Button;
			if(b != null)
			{
				b.ID = id;
				b.Text = text;
				b.Click += new EventHandler(this.Button_Click);
				Controls.Add(b);
			}
		}

		private void AddLinkButton(WebControl button, string id, string text)
		{
			LinkButton lb = button as LinkButton;
			if(lb != null)
			{
				lb.ID = id;
				lb.Text = text;
				lb.Click += new EventHandler(this.Button_Click);
				Controls.Add(lb);
			}
		}

		/// <summary>
		/// The single-arrow controls move selected items and the double-arrow ones move every item.
		/// After the move the source gets its placeholder back if it is now empty, and the target
		/// loses a placeholder once it holds more than one item; for example, chosen [placeholder]
		/// plus A becomes [A]. Sorting, when AutoSort is on, applies to the target only.
		/// </summary>
		private void Button_Click(object sender, EventArgs e)
		{
			ListBox from = null;
			ListBox to = null;
			bool selectedOnly = false;
			string filter = null;

			// Items moved back to the available list pass through the current filter text. Items
			// that fail the filter stay in the chosen list.
			if(sender.Equals(this.addToChosenButton))
			{
				from = this.availableListBox; to = this.chosenListBox; selectedOnly = true;
			}
			else if(sender.Equals(this.removeFromChosenButton))
			{
				from = this.chosenListBox; to = this.availableListBox; selectedOnly = true;
				filter = this.availableFilterTextBox.Text;
			}
			else if(sender.Equals(this.addAllToChosenButton))
			{
				from = this.availableListBox; to = this.chosenListBox; selectedOnly = false;
			}
			else if(sender.Equals(this.removeAllFromChosenButton))
			{
				from = this.chosenListBox; to = this.availableListBox; selectedOnly = false;
				filter = this.availableFilterTextBox.Text;
			}
			else
				return;

			this.MoveListItems(from, to, selectedOnly, filter);
			this.AddEmptyListItem(from);
			this.RemoveEmptyListItem(to);

			if(this.autoSort)
				this.SortListBoxItems(to);
		}

		private void MoveListItems(ListBox fromListBox, ListBox toListBox, bool selectedOnly, string filter)
		{
			// With nothing selected, the single-arrow controls have nothing to move.
			if(selectedOnly && fromListBox.SelectedIndex == -1)
				return;

			// Items are collected first and moved from a copied array, because changing a
			// ListItemCollection while enumerating it would throw.
			ArrayList movedItems = new ArrayList();
			foreach(ListItem li in fromListBox.Items)
			{
				if(!selectedOnly || li.Selected)
					movedItems.Add(li);
			}
			ListItem[] itemsToMove = (ListItem[])movedItems.ToArray(new ListItem().GetType());
			movedItems = null;

			foreach(ListItem li in itemsToMove)
			{
				// A case-insensitive substring test. A null filter passes everything, and so does
				// an empty one, since IndexOf of an empty string is 0. For example, filter "ap"
				// lets "Apple" move but leaves "Pear" where it is.
				if(filter == null || li.Text.ToLower().IndexOf(filter.ToLower()) > -1)
				{
					toListBox.Items.Add(li);
					if(fromListBox.Items.Contains(li))
						fromListBox.Items.Remove(li);
				}
			}
		}

		/// <summary>
		/// Acts only when the list holds more than one item, so a lone placeholder stays; both
		/// placeholders are checked because either can have been moved into this list.
		/// </summary>
		private void RemoveEmptyListItem(ListBox listBox)
		{
			if(listBox.Items.Count > 1)
			{
				if(listBox.Items.Contains(this.emptyAvailableListItem))
					listBox.Items.Remove(this.emptyAvailableListItem);
				if(listBox.Items.Contains(this.emptyChosenListItem))
					listBox.Items.Remove(this.emptyChosenListItem);
			}
		}

		/// <summary>
		/// Sorts a copy by text with ListItemComparer, then binds it back. DataBind rebuilds the
		/// list from each element's Text and Value, so the list ends up holding new ListItem
		/// objects.
		/// </summary>
		private void SortListBoxItems(ListBox listBox)
		{
			if(listBox == null)
				throw new ArgumentException("The ListBox is null", "listBox");
			
			ListItemCollection listItems = listBox.Items;
            ArrayList listItemsArrayList = new ArrayList(listItems);
			listItemsArrayList.Sort(new ListItemComparer());
			listBox.DataSource = listItemsArrayList;
			listBox.DataTextField = "Text";
			listBox.DataValueField = "Value";
			listBox.DataBind();
		}

		/// <summary>
		/// Public so the designer can restore the placeholder after its sample data. Only an empty
		/// list gets one, and only the available or chosen list of this control, matched by
		/// reference; any other ListBox is left unchanged.
		/// </summary>
		public void AddEmptyListItem(ListBox listBox)
		{
			if(this.ShowEmptyItems && listBox != null && listBox.Items.Count == 0)
				if(listBox.Equals(this.availableListBox))
					listBox.Items.Add(this.emptyAvailableListItem);
				else if(listBox.Equals(this.chosenListBox))
					listBox.Items.Add(this.emptyChosenListItem);
		}

		/// <summary>
		/// For each item in compareToListBox, removes the first item in listBox with the same text
		/// and value; for example, available [A, B, C] against chosen [B] becomes [A, C]. The scan
		/// ends at the first placeholder met in compareToListBox. The inner loop breaks straight
		/// after removing, so its enumerator is never advanced over a changed collection.
		/// </summary>
		public void RemoveDuplicateListItems(ListBox listBox, ListBox compareToListBox)
		{
			if(listBox == null)
				throw new ArgumentException("The ListBox is null.", "listBox");
			if(compareToListBox == null)
				throw new ArgumentException("The ListBox is null.", "compareToListBox");
            
			foreach(ListItem li in compareToListBox.Items)
			{
				if(li.Equals(this.emptyAvailableListItem) || li.Equals(this.emptyChosenListItem))
					break;

				foreach(ListItem liDup in listBox.Items)
				{
					if(li.Text == liDup.Text && li.Value == liDup.Value)
					{
						listBox.Items.Remove(liDup);
						break;
					}
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// Orders items by Text alone with string.CompareTo, which is culture-sensitive; Value takes no
	/// part. SortListBoxItems uses it.
	/// </summary>
	internal class ListItemComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			ListItem xig = (ListItem)x;
			ListItem yig = (ListItem)y;
			return xig.Text.CompareTo(yig.Text);
		}
	}

}
