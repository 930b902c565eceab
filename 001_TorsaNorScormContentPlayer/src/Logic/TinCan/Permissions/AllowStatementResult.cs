/*
 * Carries a permission decision as a boolean Value with an optional Reason. The one-argument
 * constructor leaves Reason null, and both properties stay settable after construction.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions
{
    public class AllowStatementResult
    {
        public AllowStatementResult(bool value)
        {
            Value = value;
        }

        /// <summary>
        /// Reason is stored exactly as given, null included.
        /// </summary>
        public AllowStatementResult(bool value, string reason)
        {
            Value = value;
            Reason = reason;
        }

        // ReSharper disable InconsistentNaming
        private bool value;
        // ReSharper restore InconsistentNaming
        public bool Value
        {
            get { return value; }
            set { this.value = value; }
        }

        // ReSharper disable InconsistentNaming
        private string reason;
        // ReSharper restore InconsistentNaming
        public string Reason
        {
            get { return reason; }
            set { this.reason = value; }
        }
    }
}
