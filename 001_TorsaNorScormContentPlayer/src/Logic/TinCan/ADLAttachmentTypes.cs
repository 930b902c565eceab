namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
  /// <summary>
  /// Contains the ADL attachment type values
  /// </summary>
  public class ADLAttachmentTypes
  {
    /// <summary>
    /// A full identifier, not built from a shared prefix as the activity types are.
    /// </summary>
    public static string SIGNATURE = "http://adlnet.gov/expapi/attachments/signature";

  }
}
