/*
 * Declares how a statement pipe turns a list of statements into per-destination results. Each
 * result names an endpoint and the statement ids it receives.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Plugins;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe
{
    public interface IStatementPipeDestinationFilter
    {

        IList<StatementDestinationFilterResult> BuildStatementPipeFilterResults(StatementPipe stmtPipe, IList<Statement> statementList);

    }
}
