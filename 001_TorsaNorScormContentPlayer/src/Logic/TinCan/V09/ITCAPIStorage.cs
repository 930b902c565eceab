namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
    /// <summary>
    /// 0.9 storage, which also supports voiding statements.
    /// </summary>
    public interface ITCAPIStorage : ITCAPI
    {
        /// <summary>
        /// Returns ContinueInformation object in DB keys by continue token
        /// </summary>
        /// <param name="continueToken">continuation token</param>
        ContinueInformation GetContinueInformation(string continueToken);

        /// <summary>
        /// Saves continue information to the database keyed by continue token
        /// </summary>
        /// <param name="continueInfo">info to save</param>
        void SaveContinueInformation(ContinueInformation continueInfo);

        /// <summary>
        /// Continues a paged query after the last returned id.
        /// </summary>
        StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject, string lastStatementIdReturned);

        /// <summary>
        /// Returns only those given ids that already exist.
        /// </summary>
        string[] GetExistingStatementIds(string[] statementIds);

        /// <summary>
        /// Voids the given statements by id.
        /// </summary>
        void VoidStatements(TCAPIContext ctx, string[] statementIds);

    }
}
