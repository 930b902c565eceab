// Stand-in for the package Telerik.Web.UI (no registry here serves it): numeric and date inputs, as text boxes.
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    /// <summary>A text box that holds a number; Value is null when the text is blank or not a number.</summary>
    public class RadNumericTextBox : TextBox
    {
        /// <summary>
        /// Imitates Telerik's inputs with plain ASP.NET controls: the numeric box is a bare TextBox
        /// with no client-side spinner or formatting, and the picker renders one browser date input
        /// instead of Telerik's text box and calendar popup.
        /// </summary>
        public double? MinValue { get; set; }
        public double? MaxValue { get; set; }

        public double? Value
        {
            get
            {
                double value;
                if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                {
                    if (MinValue.HasValue && value < MinValue.Value) return MinValue;
                    if (MaxValue.HasValue && value > MaxValue.Value) return MaxValue;
                    return value;
                }
                return null;
            }
            set { Text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty; }
        }
    }

    /// <summary>The text part of a date picker.</summary>
    public class DateInput
    {
        public string EmptyMessage { get; set; }
        public string DateFormat { get; set; }
    }

    /// <summary>A date entry: an &lt;input type="date"&gt; (yyyy-MM-dd) posted back with the page.</summary>
    public class RadDatePicker : WebControl, IPostBackDataHandler
    {
        private readonly DateInput dateInput = new DateInput();

        public event EventHandler<SelectedDateChangedEventArgs> SelectedDateChanged;

        public DateInput DateInput
        {
            get { return dateInput; }
        }

        public DateTime? SelectedDate
        {
            get { return (DateTime?)ViewState["SelectedDate"]; }
            set { ViewState["SelectedDate"] = value; }
        }

        /// <summary>
        /// Typed DateTime? here, whereas Telerik's is object, for data binding.
        /// </summary>
        public DateTime? DbSelectedDate
        {
            get { return SelectedDate; }
            set { SelectedDate = value; }
        }

        public DateTime MinDate { get; set; }
        public DateTime MaxDate { get; set; }
        public bool AutoPostBack { get; set; }

        public void Clear()
        {
            SelectedDate = null;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.RegisterRequiresPostBack(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "date");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, SelectedDate.HasValue ? SelectedDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : string.Empty);
            if (!string.IsNullOrEmpty(dateInput.EmptyMessage)) writer.AddAttribute("placeholder", dateInput.EmptyMessage);
            if (!string.IsNullOrEmpty(CssClass)) writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (AutoPostBack) writer.AddAttribute(HtmlTextWriterAttribute.Onchange, Page.ClientScript.GetPostBackEventReference(this, string.Empty));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            var old = SelectedDate;
            string text = postCollection[postDataKey];
            DateTime date;
            SelectedDate = !string.IsNullOrWhiteSpace(text) && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : (DateTime?)null;
            return old != SelectedDate;
        }

        public void RaisePostDataChangedEvent()
        {
            if (SelectedDateChanged != null)
            {
                SelectedDateChanged(this, new SelectedDateChangedEventArgs());
            }
        }
    }

    public class SelectedDateChangedEventArgs : EventArgs
    {
    }
}
