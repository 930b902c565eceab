namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// An integration's answer to "should this step go ahead?", with the reason when it should not.
    /// </summary>
    public class ShouldProceed
    {
        public ShouldProceed(bool value, string reason)
        {
            Value = value;
            Reason = reason;
        }

        public bool Value { get; set; }

        public string Reason { get; set; }
    }
}
