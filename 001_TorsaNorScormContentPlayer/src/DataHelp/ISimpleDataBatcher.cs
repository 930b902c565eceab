namespace TorsaNor.ScormContentPlayer.DataHelp
{
    /// <summary>
    /// A batch of writes gathered by an ISimpleDataHelper (GetDataBatcher) and committed together by
    /// CompleteBatchTransactions. Each helper keeps its own batch state behind this marker.
    /// </summary>
    public interface ISimpleDataBatcher
    {
    }
}
