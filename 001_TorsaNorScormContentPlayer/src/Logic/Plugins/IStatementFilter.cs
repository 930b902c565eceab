/*
 * Declares a plugin that receives statement dispositions together with their request context and
 * returns a collection of dispositions in their place.
 */
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.TinCan;

namespace TorsaNor.ScormContentPlayer.Logic.Plugins
{
    public interface IStatementFilter : IEnginePluginImpl
    {
        ICollection<StatementDisposition> FilterStatements(TCAPIContext context, ICollection<StatementDisposition> statements);
    }
}
