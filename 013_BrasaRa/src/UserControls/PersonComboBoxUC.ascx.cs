/*
 * A single-person Telerik combo box. RadComboBoxBaseClass drives paging through getData and item
 * creation through getComboBoxItem. This class supplies the user query and the 'LastName,
 * FirstName [eMail]' display text.
 */
using BrasaRa.BaseClasses.Telerik;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace BrasaRa.UserControls
{
    public class PersonComboBoxUC: RadComboBoxBaseClass
    {
        protected RadComboBox ComboBox1;

        public int SelectedPersonID 
        {
            get 
            {
                return SelectedID(-1);
            }
        }

        public string SelectedText
        {
            get { return Text; }
        }

        protected override RadComboBox comboBox
        {
            get { return ComboBox1; }
        }

        /// <summary>
        /// Enabled users are always included. IncludeDisabled falls back to false, and
        /// ExcludeEmployeesForUserID falls back to -1 through ToInt.
        /// </summary>
        protected override DataSet getData(int startingRowNumber, int endingRowNumber, string searchText)
        {
            return new BrasaRa.DataObjects.Users().GetPage(startingRowNumber, endingRowNumber, searchText,
                getContextItem("IncludeDisabled").ToBool(false),
                true,
                getContextItem("ExcludeEmployeesForUserID").ToInt(-1)
            );
        }

        protected override RadComboBoxItem getComboBoxItem(DataRow dataRow)
        {
            return new RadComboBoxItem()
            {
                Value = dataRow["ID"].ToString(),
                Text = String.Format("{0}, {1} [{2}]", dataRow["LastName"], dataRow["FirstName"], dataRow["eMail"])
            };
        }
    }
}
