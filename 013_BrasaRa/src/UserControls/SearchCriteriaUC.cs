using System;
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
    /// User control for choosing a people search field and search terms, with an auto-suggest combo box.
    /// </summary>
    public class SearchCriteriaUC : RadComboBoxBaseClass
    {
        protected Framework ss = new Framework();
        protected bool _includeDisabledUsers = false;
        protected bool _includeEnabledUsers;
        protected bool _includeAudiences = true;

        /// <summary>Scope level variable for storing the criterias dataset (the search field drop down dataset</summary>
        protected DataSet criteriaDataSource;
        protected DropDownList ddlFilter;
        protected RadioButton rbIs;
        protected RadioButton rbIsNot;
        protected TextBox TextBox1;
        protected RadComboBox ComboBox1;

        /// <summary>Sets the search field drop-down to a certain value. Update TextBox if needed.</summary>
        public void CriteriaDropDown_SelectedValue(string value)
        {
            ddlFilter.SelectedValue = value;
            // The handler is called directly with null sender and args so the terms and combo box
            // get the same reset as when the user changes the field; the handler never reads its
            // arguments.
            ddlFilter_SelectedIndexChanged(null, null);
        } // sub CriteriaDropDown_SelectedValue

        #region Public Properties
        /// <summary>Exposes the search field drop-down list, so the page can count the items inside</summary>
        public DropDownList CriteriaDropDown
        {
            get
            {
                return ddlFilter;
            }
        }  // prop CriteriaDropDown

        /// <summary>Returns whether radio button "is" is checked</summary>
        public bool IsChecked
        {
            get
            {
                return rbIs.Checked;
            }
            set
            {
                rbIs.Checked = value;
            }
        }   // prop IsChecked

        /// <summary>Returns whether radio button "is not" is checked</summary>
        public bool IsNotChecked
        {
            get
            {
                return rbIsNot.Checked;
            }
            set
            {
                rbIsNot.Checked = value;
            }
        }   // prop IsNotChecked

        /// <summary>Gets/sets the value of the search terms, from the TextBox1 control</summary>
        public string SearchTerms
        {
            get
            {
                return TextBox1.Text;
            }
            set
            {
                TextBox1.Text = value;
            }
        }   // prop SearchTerms

        /// <summary>Gets/sets the selected value of the search field, from the drop-down list</summary>
        public string SearchField
        {
            get
            {
                return ddlFilter.SelectedValue;
            }
            set
            {
                // Setting SelectedValue in code does not raise SelectedIndexChanged, so the combo
                // box state is synced here by hand; unlike CriteriaDropDown_SelectedValue,
                // TextBox1 is left as it was.
                ddlFilter.SelectedValue = value;

                // when no search field is selected, reset and disable the auto-suggest combo box
                if (ddlFilter.SelectedIndex == 0)
                {
                    ComboBox1.Text = DataUtils.GetGlobalResource("SelectSearchTerms");
                    ComboBox1.Enabled = false;
                } // if
                else
                {
                    ComboBox1.Enabled = true;
                } // else
            }
        }   // prop SearchField

        /// <summary>Gets the TextBox control for the search terms (SearchTerms)</summary>
        /// <remarks>For objects that need to access the control directly</remarks>
        public TextBox TextBox
        {
            get
            {
                return TextBox1;
            }
        }   // prop TextBox

        /// <summary>Gets the RadComboBox control for the auto suggest text box (SearchTerms)</summary>
        /// <remarks>For objects that need to access the control directly</remarks>
        public RadComboBox ComboBox
        {
            get
            {
                return ComboBox1;
            }
        }   // prop ComboBox

        /// <summary>
        /// Gets/sets whether to include disabled users, in the dropdown autosuggest.
        /// </summary>
        public bool IncludeDisabledUsers
        {
            get
            {
                return _includeDisabledUsers;
            }
            set
            {
                _includeDisabledUsers = value;
            }
        }   // IncludeDisabledUsers

        /// <summary>
        /// Gets/sets whether to include enabled users; the backing field starts as false.
        /// </summary>
        public bool IncludeEnabledUsers
        {
            get
            {
                return _includeEnabledUsers;
            }
            set
            {
                _includeEnabledUsers = value;
            }
        }   // IncludeEnabledUsers

        /// <summary>
        /// Gets/sets whether to include Audiences in the search criteria.
        /// </summary>
        public bool IncludeAudiences
        {
            get
            {
                return _includeAudiences;
            }
            set
            {
                _includeAudiences = value;
            }
        }   // IncludeAudiences

        #endregion  // Public Properties

        #region Protected Methods (or other object visibilities)
        /// <summary>
        /// When the items come back from view state on a postback, the list is not reloaded, so the
        /// user's chosen field is kept instead of being reset to the placeholder.
        /// </summary>
        protected void Page_Load(Object sender, EventArgs e)
        {
            // populate the dropdown control
            // but don't call the function if not first time
            if (ddlFilter.Items.Count == 0)
            {
                LoadCriteriaDropDownList();

                // reset the auto-suggest combo box
                if (ddlFilter.SelectedIndex == 0)
                {
                    // LoadCriteriaDropDownList always leaves index 0 selected, so this reset runs
                    // after every load.
                    ComboBox1.Text = DataUtils.GetGlobalResource("SelectSearchTerms");
                    ComboBox1.Enabled = false;
                } // if
            } // if
        } // procedure Page_Load

        /// <summary>
        /// Registers the client script that appends the auto-suggest selection to the search terms text box,
        /// and sets the combo box's OnClientSelectedIndexChanged handler in code behind.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The generated function appends the picked suggestion to the terms text box and adds
            // "; " only when both sides are non-empty, so "A" plus a pick of "B" gives "A; B". It
            // then clears the combo selection so the same item can be picked again.
            string ecmaScriptAutoSuggest = string.Format(@"
function {0}_OnClientSelectedIndexChanged(sender, eventArgs) {{
var textBox = document.getElementById('{1}');
if (textBox.value.length > 0 && sender.get_text().length > 0) textBox.value = textBox.value + '; ';
textBox.value = textBox.value + sender.get_text();
sender.clearSelection();
}}", ComboBoxClientID, TextBox1.ClientID);
            // The key and the function name both carry client IDs, so several instances of this
            // control on one page each get their own function.
            string keyAutoSuggest = string.Format("{0}_{1}_OnSelectedIndexChange", ComboBoxClientID, TextBox1.ClientID);
            if (!Page.ClientScript.IsClientScriptBlockRegistered(GetType(), keyAutoSuggest))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), keyAutoSuggest, ecmaScriptAutoSuggest, true);
            } // if

            // This name must match the function name built in the script above.
            ComboBox1.OnClientSelectedIndexChanged = string.Format("{0}_OnClientSelectedIndexChanged", ComboBoxClientID);
        } // procedure OnPreRender

        /// <summary>Populates the criteria drop-down with items from the dataset</summary>
        public void LoadCriteriaDropDownList()
        {
            // get the criteria dataset
            if (criteriaDataSource == null)
            {
                // The criteria dataset is fetched once per instance and reused on later loads.
                criteriaDataSource = new PeopleSearchCriteria().RetrieveAll();
            } // if

            ddlFilter.DataSource = criteriaDataSource.Tables[0];
            ddlFilter.DataBind();
            // "Queues.Name" is never offered as a search field.
            ddlFilter.Items.Remove(ddlFilter.Items.FindByValue("Queues.Name"));
            
            // exclude Audiences when not wanted
            if (!_includeAudiences)
            {
                // This check uses IncludeAudiences as it is when the list is loaded; changing it
                // later has no effect until the list is loaded again.
                ddlFilter.Items.Remove(ddlFilter.Items.FindByValue("Audiences.ID"));
            }

            // adding "-- SELECT FIELD --" item
            ddlFilter.Items.Insert(0, DataObjects.DataUtils.GetGlobalResource("SelectSearchField"));
            // The placeholder at index 0 is what every "SelectedIndex == 0" check in this control
            // treats as "no field chosen".
            ddlFilter.SelectedIndex = 0;
        } // procedure LoadCriteriaDropDownList

        /// <summary>
        /// When search filter has been changed, clear all terms and reset input autosuggest.
        /// </summary>
        protected void ddlFilter_SelectedIndexChanged(Object sender, EventArgs e)
        {
            // Index 0 is the placeholder: terms are cleared and both inputs disabled until a real
            // field is picked.
            if (ddlFilter.SelectedIndex == 0)
            {
                ComboBox1.ClearSelection();
                ComboBox1.Text = DataObjects.DataUtils.GetGlobalResource("SelectSearchTerms");
                ComboBox1.Enabled = false;

                TextBox1.Text = "";
                TextBox1.Enabled = false;
            }
            else  // selected index <> 0
            {
                // The combo box is rebound for the new field before the previous choice and terms
                // are cleared.
                ComboBox1.DataBind();
                ComboBox1.ClearSelection();
                ComboBox1.Text = "";
                ComboBox1.Enabled = true;
                TextBox1.Enabled = true;
                TextBox1.Text = "";
            } // else
        }   // ddlFilter_SelectedIndexChanged

        /// <summary>
        /// Resets the search field and all terms.
        /// </summary>
        public void Clear()
        {
            // Puts the control back in the no-field state, with the terms emptied and both inputs
            // disabled.
            ddlFilter.SelectedIndex = 0;
            ComboBox1.Text = DataObjects.DataUtils.GetGlobalResource("SelectSearchTerms");
            ComboBox1.Enabled = false;
            TextBox1.Enabled = false;
            TextBox1.Text = "";
        }   // Clear

        #endregion

        #region RadComboBoxBaseClass overrides
        protected override RadComboBox comboBox
        {
            get
            {
                return ComboBox1;
            }
        } // prop comboBox


        protected override DataSet getData(int startingRowNumber, int endingRowNumber, string searchText)
        {
            // The selected search field is passed as searchTerms, so the suggestions follow the
            // field chosen in the drop-down.
            DataSet ds = new Users().RetrieveSearchTerms(searchTerms: this.SearchField, searchText: searchText, 
                                                            startingRowNumber: startingRowNumber, endingRowNumber: endingRowNumber,
                                                            includeDisabled: DataObjects.ExtensionMethods.ToBool(getContextItem("IncludeDisabled"), false),
                                                            includeEnabled: DataObjects.ExtensionMethods.ToBool(getContextItem("IncludeEnabled"), true));
            // For the location field, empty terms get a localized label, so a blank location still
            // shows as a readable choice.
            if (this.SearchField == "CompanyLocations.Name")
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (dr["SearchTerm"].ToString() == "")
                    {
                        dr["SearchTerm"] = DataUtils.GetGlobalResource("LocationNotSpecified");
                    }
                } // foreach
            } // if
            return ds;
        } // function getData

        protected override RadComboBoxItem getComboBoxItem(DataRow dataRow)
        {
            RadComboBoxItem comboItem = new RadComboBoxItem();
            // Value and Text hold the same term, so the text the client script appends is the term
            // itself.
            comboItem.Value = dataRow["SearchTerm"].ToString();
            comboItem.Text = dataRow["SearchTerm"].ToString();

            return comboItem;
        } // function getComboBoxItem
        #endregion  // RadComboBoxBaseClass overrides
    } // class SearchCriteriaUC
} // BrasaRa.UserControls
