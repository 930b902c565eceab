namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching
{
    /// <summary>
    /// The payload of phases whose workers only read the batch's source rows.
    /// </summary>
    public class NullBatchPayload
    {
    }
}
