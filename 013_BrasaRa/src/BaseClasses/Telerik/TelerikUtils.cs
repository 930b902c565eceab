using BrasaRa.DataObjects;

namespace BrasaRa.BaseClasses.Telerik
{
  /// <summary>Images and settings the pages share for their Telerik grids.</summary>
  public class TelerikUtils
  {
    /// <summary>The delete button image of the grids.</summary>
    public string GetDeleteButtonImageURL()
    {
      return Paths.GetImage("grids/delete.gif");
    }
  }
}
