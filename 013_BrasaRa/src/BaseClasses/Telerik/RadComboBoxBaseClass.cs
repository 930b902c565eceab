using System;
using System.Data;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using Telerik.Web.UI;

namespace BrasaRa.BaseClasses.Telerik
{
  /// <summary>
  /// Base of the search-as-you-type combo boxes (people, time zones, search terms): the combo box lists the rows of
  /// getData that match the text typed so far, one page of ItemsPerRequest rows, each made by getComboBoxItem.
  /// Options for getData come from the control's tag attributes (getContextItem), e.g. IncludeDisabled="true".
  /// </summary>
  public abstract class RadComboBoxBaseClass : SS_BaseUserControl
  {
    public const int DefaultItemsPerRequest = 50;

    public int ItemsPerRequest { get; set; } = DefaultItemsPerRequest;

    protected abstract RadComboBox comboBox { get; }

    /// <summary>Rows numbered from startingRowNumber to endingRowNumber (from 1) matching searchText.</summary>
    protected abstract DataSet getData(int startingRowNumber, int endingRowNumber, string searchText);

    protected abstract RadComboBoxItem getComboBoxItem(DataRow dataRow);

    /// <summary>The combo box's text: the chosen item's text, or what was typed.</summary>
    public string Text
    {
      get { return comboBox.Text; }
      set { comboBox.Text = value; }
    }

    public string ComboBoxClientID
    {
      get { return comboBox.ClientID; }
    }

    /// <summary>The chosen item's value as a number; defaultValue when nothing (or no number) is chosen.</summary>
    public int SelectedID(int defaultValue)
    {
      return comboBox.SelectedValue.ToInt(defaultValue);
    }

    protected object getContextItem(string key)
    {
      return Attributes[key];
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      comboBox.ItemsRequested += (sender, args) => LoadItems(args.Text);
    }

    protected override void OnPreRender(EventArgs e)
    {
      base.OnPreRender(e);
      if (comboBox.Enabled && comboBox.Items.Count == 0 && comboBox.ItemTemplate == null)
      {
        comboBox.RequestItems(comboBox.Text);
      }
    }

    /// <summary>Replaces the items by the first page of rows matching the text; the chosen value stays chosen.</summary>
    protected void LoadItems(string searchText)
    {
      string selected = comboBox.SelectedValue;
      string text = comboBox.Text;
      comboBox.Items.Clear();
      DataSet data = getData(1, ItemsPerRequest, searchText ?? string.Empty);
      if (data != null && data.Tables.Count > 0)
      {
        foreach (DataRow row in data.Tables[0].Rows)
        {
          comboBox.Items.Add(getComboBoxItem(row));
        }
      }
      if (!string.IsNullOrEmpty(selected) && comboBox.Items.FindItemByValue(selected) != null)
      {
        comboBox.SelectedValue = selected;
      }
      else if (comboBox.Items.Count > 0 && comboBox.Items.FindItemByText(text) == null)
      {
        comboBox.Items.Insert(0, new RadComboBoxItem(text ?? string.Empty, string.Empty) { Selected = true });
      }
    }
  }
}
