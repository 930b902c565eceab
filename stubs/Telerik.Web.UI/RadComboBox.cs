// Stand-in for the package Telerik.Web.UI (no registry here serves it): the combo box, as a &lt;select&gt; that posts back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>One entry of a RadComboBox; a control, so that an item template can be instantiated in it.</summary>
    public class RadComboBoxItem : Control, INamingContainer
    {
        public RadComboBoxItem() { }

        public RadComboBoxItem(string text) : this(text, text) { }

        public RadComboBoxItem(string text, string value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public string Value { get; set; }
        public bool Selected { get; set; }
        public bool Enabled { get; set; } = true;
        public object DataItem { get; set; }
    }

    public class RadComboBoxItemCollection : List<RadComboBoxItem>
    {
        public RadComboBoxItem FindItemByValue(string value)
        {
            return Find(i => i.Value == value);
        }

        public RadComboBoxItem FindItemByText(string text)
        {
            return Find(i => i.Text == text);
        }
    }

    public class RadComboBoxSelectedIndexChangedEventArgs : EventArgs
    {
        public RadComboBoxSelectedIndexChangedEventArgs(string text, string oldText, string value, string oldValue)
        {
            Text = text;
            OldText = oldText;
            Value = value;
            OldValue = oldValue;
        }

        public string Text { get; private set; }
        public string OldText { get; private set; }
        public string Value { get; private set; }
        public string OldValue { get; private set; }
    }

    public class RadComboBoxItemsRequestedEventArgs : EventArgs
    {
        public string Text { get; set; }
        public int NumberOfItems { get; set; }
        public bool EndOfItems { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// A drop-down list with free text: renders a &lt;select&gt; of its items (or, when it has none, a text box);
    /// the posted value selects the item, Text is the selected item's text or the typed text. An &lt;ItemTemplate&gt;
    /// is instantiated in each item (e.g. a tree view inside the first item).
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class RadComboBox : DataBoundControl, INamingContainer, IPostBackDataHandler
    {
        private readonly RadComboBoxItemCollection items = new RadComboBoxItemCollection();

        public event EventHandler<RadComboBoxSelectedIndexChangedEventArgs> SelectedIndexChanged;
        public event EventHandler<RadComboBoxItemsRequestedEventArgs> ItemsRequested;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadComboBoxItemCollection Items
        {
            get { return items; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateContainer(typeof(RadComboBoxItem))]
        [Browsable(false)]
        public ITemplate ItemTemplate { get; set; }

        public string DataTextField { get; set; }
        public string DataValueField { get; set; }
        public bool AutoPostBack { get; set; }
        /// <summary>
        /// AllowCustomText is never read: a posted value that matches no item always becomes Text.
        /// In Telerik, this setting decides whether the user may type text that matches no item.
        /// </summary>
        public bool AllowCustomText { get; set; }
        /// <summary>
        /// EnableLoadOnDemand is read only when the combo box is bound to null, where it clears the
        /// items. Nothing on the client asks for items, so ItemsRequested runs only when
        /// RequestItems is called. In Telerik, the text the user types raises ItemsRequested
        /// through a callback.
        /// </summary>
        public bool EnableLoadOnDemand { get; set; }
        public string EmptyMessage { get; set; }
        public string OnClientSelectedIndexChanged { get; set; }

        public string Text
        {
            get { return (string)ViewState["Text"] ?? (SelectedItem == null ? string.Empty : SelectedItem.Text); }
            set { ViewState["Text"] = value; }
        }

        public int SelectedIndex
        {
            get { return items.FindIndex(i => i.Selected); }
            set
            {
                for (int i = 0; i < items.Count; i++) items[i].Selected = i == value;
                ViewState["SelectedValue"] = value >= 0 && value < items.Count ? items[value].Value : null;
            }
        }

        public RadComboBoxItem SelectedItem
        {
            get { int index = SelectedIndex; return index < 0 ? null : items[index]; }
        }

        public string SelectedValue
        {
            get
            {
                var item = SelectedItem;
                return item != null ? item.Value : ((string)ViewState["SelectedValue"] ?? string.Empty);
            }
            set
            {
                ViewState["SelectedValue"] = value;
                foreach (var item in items) item.Selected = item.Value == value;
            }
        }

        public void ClearSelection()
        {
            foreach (var item in items) item.Selected = false;
            ViewState["SelectedValue"] = null;
            ViewState["Text"] = null;
        }

        /// <summary>Asks the ItemsRequested handlers for the items matching the text typed so far.</summary>
        public void RequestItems(string text)
        {
            if (ItemsRequested != null)
            {
                ItemsRequested(this, new RadComboBoxItemsRequestedEventArgs { Text = text });
            }
        }

        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            if (data == null)
            {
                // a load-on-demand combo box bound to nothing drops the items it had: they are requested again
                if (EnableLoadOnDemand)
                {
                    items.Clear();
                }
                return;
            }
            items.Clear();
            foreach (object row in data)
            {
                var item = new RadComboBoxItem
                {
                    Text = string.IsNullOrEmpty(DataTextField) ? Convert.ToString(row) : Convert.ToString(DataBinder.GetPropertyValue(row, DataTextField)),
                    Value = string.IsNullOrEmpty(DataValueField) ? Convert.ToString(row) : Convert.ToString(DataBinder.GetPropertyValue(row, DataValueField)),
                    DataItem = row
                };
                items.Add(item);
            }
            ChildControlsCreated = false;
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            foreach (var item in items)
            {
                if (ItemTemplate != null && item.Controls.Count == 0)
                {
                    ItemTemplate.InstantiateIn(item);
                }
                Controls.Add(item);
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.RegisterRequiresPostBack(this);
            // the items declared in the markup get their ItemTemplate now, so the page can find its controls on load
            EnsureChildControls();
        }

        protected override void LoadViewState(object savedState)
        {
            var state = savedState as object[];
            if (state == null)
            {
                base.LoadViewState(savedState);
                return;
            }
            base.LoadViewState(state[0]);
            items.Clear();
            var saved = (Pair[])state[1];
            foreach (var pair in saved)
            {
                items.Add(new RadComboBoxItem((string)pair.First, (string)pair.Second));
            }
            string selected = (string)ViewState["SelectedValue"];
            foreach (var item in items) item.Selected = selected != null && item.Value == selected;
        }

        protected override object SaveViewState()
        {
            var saved = items.ConvertAll(i => new Pair(i.Text, i.Value)).ToArray();
            return new object[] { base.SaveViewState(), saved };
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null)
            {
                return false;
            }
            string oldValue = SelectedValue, oldText = Text;
            var match = items.FindItemByValue(posted);
            if (match != null)
            {
                SelectedValue = posted;
                ViewState["Text"] = null;
            }
            else
            {
                ClearSelection();
                Text = posted;
            }
            ViewState["OldValue"] = oldValue;
            ViewState["OldText"] = oldText;
            return oldValue != SelectedValue || oldText != Text;
        }

        public void RaisePostDataChangedEvent()
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, new RadComboBoxSelectedIndexChangedEventArgs(Text, (string)ViewState["OldText"], SelectedValue, (string)ViewState["OldValue"]));
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "RadComboBox" + (string.IsNullOrEmpty(CssClass) ? "" : " " + CssClass));
            writer.RenderBeginTag(HtmlTextWriterTag.Span);

            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_Input");
            if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            // The client handler named by OnClientSelectedIndexChanged is called with the select
            // or input element and an empty object. Telerik passes the client combo box object and
            // event arguments that give the chosen item.
            string change = (OnClientSelectedIndexChanged ?? string.Empty)
                + (string.IsNullOrEmpty(OnClientSelectedIndexChanged) ? "" : "(this, {});")
                + (AutoPostBack ? Page.ClientScript.GetPostBackEventReference(this, string.Empty) : string.Empty);
            if (change.Length > 0) writer.AddAttribute(HtmlTextWriterAttribute.Onchange, change);

            if (items.Count == 0 || ItemTemplate != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
                if (!string.IsNullOrEmpty(EmptyMessage)) writer.AddAttribute("placeholder", EmptyMessage);
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                if (ItemTemplate != null)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "rcbSlide");
                    writer.RenderBeginTag(HtmlTextWriterTag.Div);
                    RenderChildren(writer);
                    writer.RenderEndTag();
                }
            }
            else
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Select);
                foreach (var item in items)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Value, item.Value ?? string.Empty);
                    if (item.Selected) writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                    if (!item.Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                    writer.RenderBeginTag(HtmlTextWriterTag.Option);
                    writer.WriteEncodedText(item.Text ?? string.Empty);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }
    }
}
