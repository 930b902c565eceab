using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe
{
    /// <summary>
    /// The destination filter the StatementPipeDestinationFilter setting names by default: every statement of the batch
    /// goes to the pipe's own destination, and a failed send fails the pipe run (so the batch is tried again).
    /// </summary>
    public class DefaultStatementPipeDestinationFilter : IStatementPipeDestinationFilter
    {
        public IList<StatementDestinationFilterResult> BuildStatementPipeFilterResults(StatementPipe stmtPipe, IList<Statement> statementList)
        {
            IList<string> statementIds = new List<string>();
            foreach (Statement statement in statementList)
            {
                statementIds.Add(statement.Id);
            }
            return new List<StatementDestinationFilterResult> { new StatementDestinationFilterResult(stmtPipe.Destination, statementIds, true) };
        }
    }
}
