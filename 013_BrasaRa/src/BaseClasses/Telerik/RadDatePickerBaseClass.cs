using System;
using BrasaRa.WebComponents;
using Telerik.Web.UI;

namespace BrasaRa.BaseClasses.Telerik
{
  /// <summary>Base of the date picker user control: the chosen date of its RadDatePicker.</summary>
  public abstract class RadDatePickerBaseClass : SS_BaseUserControl
  {
    protected abstract RadDatePicker radDatePicker { get; }

    public DateTime? SelectedDate
    {
      get { return radDatePicker.SelectedDate; }
      set { radDatePicker.SelectedDate = value; }
    }
  }
}
