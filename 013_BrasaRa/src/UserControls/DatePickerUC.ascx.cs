/*
 * Wraps a Telerik RadDatePicker in a user control. The inner picker is handed to
 * RadDatePickerBaseClass through the radDatePicker override. Callers get write-only switches for
 * the required-field validator and the empty-input prompt, plus the picker's client ID.
 */
using BrasaRa.BaseClasses.Telerik;
using BrasaRa.WebComponents;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;

namespace BrasaRa.UserControls
{
    public class DatePickerUC : RadDatePickerBaseClass
    {
        protected RadDatePicker DatePicker1;

        protected HtmlTableCell tdValidator;
        protected RequiredFieldValidator Requiredfieldvalidator1;

        /// <summary>
        /// Setting true enables the validator and shows its table cell; false disables and hides
        /// both together.
        /// </summary>
        public bool RequiredField
        {
            set 
            {
                Requiredfieldvalidator1.Enabled = value;
                tdValidator.Visible = value;
            }
        }
        
        public string EmptyMessage
        {
            set
            {
                DatePicker1.DateInput.EmptyMessage = value;
            }
        }
        
        public string RadDatePickerClientID
        {
            get
            {
                return DatePicker1.ClientID;
            }
        }
        
        protected override RadDatePicker radDatePicker
        {
            get 
            {
                return DatePicker1;
            }
        }
    }
}
