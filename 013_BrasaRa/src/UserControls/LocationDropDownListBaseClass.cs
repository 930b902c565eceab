using BrasaRa.WebComponents;
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace BrasaRa.UserControls
{
    /// <summary>
    /// Wraps ddlLocation, exposes its list operations, and re-raises its selection change as this
    /// control's own event. Subclasses fill the list.
    /// </summary>
    public abstract class LocationDropDownListBaseClass : SS_BaseUserControl
    {
        #region Constants

        /// <summary>
        /// Item value of the "all" entry. SelectedItemIsAllLocations compares values against it,
        /// not display text, so the text can be localized.
        /// </summary>
        public const String AllLocationsValue = "All Locations";
        public const String OnlineValue = "online";

        #endregion

        #region Framework object

        protected Framework ss = new Framework();

        #endregion

        #region Properties

        protected bool saveSelectedItem = true;
        protected DropDownList ddlLocation;

        /// <summary>
        /// Raised when the selected item of the dropdownlist changes.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        public void InsertItem(int index, ListItem listItem)
        {
            ddlLocation.Items.Insert(index, listItem);
        }

        /// <summary>
        /// Removes by item, not by index. An item that is not in the list is ignored.
        /// </summary>
        public void RemoveItemAt(ListItem item)
        {
            ddlLocation.Items.Remove(item);
        }

        public ListItem FindItem(String text)
        {
            return this.ddlLocation.Items.FindByText(text);
        }

        public string SelectedText
        {
            // Requires at least one item; with an empty list SelectedItem is null and this throws.
            get { return ddlLocation.SelectedItem.Text; }
        }

        public ListItemCollection Items
        {
            get { return ddlLocation.Items; }
        }

        public void ClearSelection()
        {
            ddlLocation.ClearSelection();
        }
        
        /// <summary>
        /// Indicates whether this dropdownlist is being used by the Site Control Center. 
        /// This is because the preferences to use are different.
        /// </summary>
        public bool SSCMode { get; set; }

        /// <summary>
        /// Indicates the index of the selected item in the list .
        /// </summary>
        public Int32 SelectedIndex
        {
            get
            {
                return ddlLocation.SelectedIndex;
            }
            set
            {
                ddlLocation.SelectedIndex = value;
            }
        }
        
        /// <summary>
        /// Indicates whether the selected item in the list is the "All Locations" item.
        /// </summary>
        public Boolean SelectedItemIsAllLocations
        {
            get
            {
                // Exact, case-sensitive value comparison. With no selection, SelectedValue is
                // empty and this is false.
                return this.SelectedValue.Equals(AllLocationsValue);
            }
        }

        /// <summary>
        /// Selects the item with the given value; falls back to the first item if the selection fails.
        /// </summary>
        public Boolean SelectItemByValue(String location)
        {
            // Returns false only when the index assignment throws; in that case the first item is
            // selected.
            Boolean result = false;
            try
            {
                this.ddlLocation.SelectedIndex = this.ddlLocation.Items.IndexOf(this.ddlLocation.Items.FindByValue(location));
                result = true;
            }
            catch
            {
                this.ddlLocation.SelectedIndex = 0;
            }
            return result;
        }
        
        /// <summary>
        /// Returns or sets the selected value in the dropdownlist.
        /// </summary>
        public String SelectedValue 
        {
            get
            {
                return ddlLocation.SelectedValue;
            }
            set
            {
                // Once items are loaded, setting a value that is not in the list throws.
                // SelectItemByValue tolerates a miss instead.
                ddlLocation.SelectedValue = value;
            }
        }
        
        /// <summary>
        /// Sets or gets whether changing the selected item posts back automatically.
        /// </summary>
        public bool AutoPostBack
        {
            get
            {
                return ddlLocation.AutoPostBack;
            }
            set
            {
                ddlLocation.AutoPostBack = value;
            }
        }

        /// <summary>
        /// Allows the user's current selection to be persisted at the next page load. 
        /// Values are stored per user. Default = true.
        /// </summary>
        public Boolean SaveSelectedItem
        {
            get { return saveSelectedItem; }
            set { this.saveSelectedItem = value; }
        }

        /// <summary>
        /// Returns or sets the tab index of the dropdownlist.
        /// </summary>
        public short TabIndex
        {
            get
            {
                return ddlLocation.TabIndex;
            }
            set
            {
                ddlLocation.TabIndex = value;
            }
        }
        /// <summary>
        /// Returns or sets the width of the dropdownlist.
        /// </summary>
        public Unit Width
        {
            get
            {
                return ddlLocation.Width;
            }
            set
            {
                ddlLocation.Width = value;
            }
        }
        
        /// <summary>
        /// Returns or sets whether the dropdownlist is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return ddlLocation.Enabled;
            }
            set
            {
                ddlLocation.Enabled = value;
            }
        }

        /// <summary>
        /// Returns or sets the tooltip of the dropdownlist.
        /// </summary>
        public string ToolTip
        {
            get
            {
                return ddlLocation.ToolTip;
            }
            set
            {
                ddlLocation.ToolTip = value;
            }
        }        
        #endregion
        
        /// <summary>
        /// Virtual so a subclass can persist the selection first and then call base. The null check
        /// covers the case where nothing is subscribed.
        /// </summary>
        protected virtual void ddlLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.SelectedIndexChanged != null)
                this.SelectedIndexChanged(this, e);
        }
    }
}
