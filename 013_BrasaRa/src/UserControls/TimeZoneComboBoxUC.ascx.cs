using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using BrasaRa.BaseClasses.Telerik;

namespace BrasaRa.UserControls
{
    /// <summary>
    /// User control for choosing a time zone from an auto-suggest combo box.
    /// </summary>
    public class TimeZoneComboBoxUC : RadComboBoxBaseClass
    {
        /* ComboBox1 is declared in the .ascx file. */
        protected RadComboBox ComboBox1;

        #region Public Properties
        /// <summary>
        /// Gets the ID of the selected time zone.
        /// </summary>
        public int SelectedTimeZoneID
        {
            get
            {
                return SelectedID(-1);
            }
        }   // SelectedTimeZoneID

        /// <summary>
        /// Gets or sets whether the current server time zone entry is shown.
        /// </summary>
        public bool ShowCurrentServerTimeZone { get; set; }

        /// <summary>
        /// Enables or disables the inner combo box directly.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return ComboBox1.Enabled;
            }
            set
            {
                ComboBox1.Enabled = value;
            }
        }
        #endregion  // Public Properties

        #region Public Methods
        #endregion  // Public Methods

        #region Protected Methods (or other object visibilities)
        /// <summary>
        /// A timeZoneID of 0 means no time zone is set; any other ID is looked up and shown by its
        /// display name.
        /// </summary>
        public void SelectTimeZone(int timeZoneID)
        {
            // Show the current server-defined "Time Zone" when no time zone is set.
            if (timeZoneID == 0)
            {
                // The value stays "0" either way; when ShowCurrentServerTimeZone is false, the
                // text is blank so the box looks unset.
                ComboBox1.Text = ShowCurrentServerTimeZone ? DataUtils.GetGlobalResource("CurrentServerTimeZone") : "";
                ComboBox1.SelectedValue = "0";
            }   // if
            else
            {
                var timeZone = SSTimeZone.Get(timeZoneID);
                ComboBox1.Text = timeZone.DisplayName;
                ComboBox1.SelectedValue = timeZoneID.ToString();
            }   // else
        }   // SelectTimeZone
        #endregion  // Protected Methods

        #region RadComboBoxBaseClass overrides
        protected override RadComboBox comboBox
        {
            get
            {
                return ComboBox1;
            }
        }   // prop comboBox

        protected override DataSet getData(int startingRowNumber, int endingRowNumber, string searchText)
        {
            // ShowCurrentServerTimeZone is passed on, so the server time zone entry appears in the
            // suggestions only when it is shown.
            return new SSTimeZones().GetPage(startingRowNumber, endingRowNumber, searchText, ShowCurrentServerTimeZone);
        } // function getData

        protected override RadComboBoxItem getComboBoxItem(DataRow dataRow)
        {
            var timeZoneItem = new RadComboBoxItem();
            // The ID is stored as a string, in the same form SelectTimeZone writes to
            // SelectedValue.
            timeZoneItem.Value = dataRow["ID"].ToString();
            timeZoneItem.Text = dataRow["DisplayName"].ToString();

            return timeZoneItem;
        } // function getComboBoxItem
        #endregion
    } // class TimeZoneComboBoxUC
} // BrasaRa.UserControls
