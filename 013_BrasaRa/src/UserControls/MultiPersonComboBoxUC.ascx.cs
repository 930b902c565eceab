/*
 * Lets a user pick several people from a Telerik combo box driven by RadComboBoxBaseClass. The
 * base class pages rows through getData and turns them into items with getComboBoxItem. Client
 * script registered in OnPreRender appends each chosen item's text to TextBox1 and clears the
 * combo, so the text box accumulates a '; '-separated list. SelectedUsers reads and writes that
 * list.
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
    public class MultiPersonComboBoxUC : RadComboBoxBaseClass
    {
        protected Label lblLabel;
        protected TextBox TextBox1;
        protected RadComboBox ComboBox1;

        public int SelectedPersonID
        {
            get
            {
                return SelectedID(-1);
            }
        }

        public string SelectedUsers
        {
            get { return TextBox1.Text; }
            set { TextBox1.Text = value; }
        }

        public string Label
        {
            get { return lblLabel.Text; }
            set { lblLabel.Text = value; }
        }

        /// <summary>
        /// Resets both halves of the state: the combo selection and the accumulated names.
        /// </summary>
        public void Clear()
        {
            ComboBox1.ClearSelection();
            TextBox1.Text = "";
        }

        protected override RadComboBox comboBox
        {
            get { return ComboBox1; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The function name is prefixed with the combo's client ID so several instances on one
            // page get distinct handlers. Picking 'A' then 'B' leaves 'A; B' in the text box; the
            // separator is added only when the box is already non-empty.
            string scriptBlock = string.Format(
@"
function {0}_OnClientSelectedIndexChanged(sender, eventArgs) {{
var textBox = document.getElementById('{1}');
if (textBox.value.length > 0) textBox.value = textBox.value + '; ';
textBox.value = textBox.value + sender.get_text();
sender.clearSelection();
}}",
    ComboBoxClientID, TextBox1.ClientID);

            // The key combines both client IDs, so the block is registered once per combo/text box
            // pair even if another instance or pass tries again.
            string key = ComboBoxClientID + "_" + TextBox1.ClientID + "_OnSelectedIndexChange";
            if (!Page.ClientScript.IsClientScriptBlockRegistered(this.GetType(), key))
            {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), key, scriptBlock, true);
            }

            // Must match the '{0}_OnClientSelectedIndexChanged' name generated in the script block
            // above.
            ComboBox1.OnClientSelectedIndexChanged = string.Format("{0}_OnClientSelectedIndexChanged", ComboBoxClientID);
        }

        /// <summary>
        /// Requests the given row window and search text from Users.GetPage. false and true are the
        /// fallbacks given to ToBool for the IncludeDisabled and IncludeEnabled context items, and
        /// -1 is passed as the last argument.
        /// </summary>
        protected override DataSet getData(int startingRowNumber, int endingRowNumber, string searchText)
        {
            return new BrasaRa.DataObjects.Users().GetPage(startingRowNumber, endingRowNumber, searchText,
                getContextItem("IncludeDisabled").ToBool(false),
                getContextItem("IncludeEnabled").ToBool(true),
                -1
            );
        }

        /// <summary>
        /// The value is the user's ID. The text 'LastName, FirstName [eMail]' is also what the
        /// client script appends to the text box.
        /// </summary>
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
