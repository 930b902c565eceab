using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification
{
    /// <summary>
    /// An ordered list of DDL statements built by an IDdlGenerator, run one after another by Execute.
    /// </summary>
    public class DdlStatements
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DdlStatements));

        private readonly List<string> statements = new List<string>();

        public DdlStatements()
        {
        }

        public DdlStatements(string statement)
        {
            Add(statement);
        }

        public int Count
        {
            get { return statements.Count; }
        }

        public void Add(string statement)
        {
            statements.Add(statement);
        }

        /// <summary>
        /// Appends the other list's statements after these.
        /// </summary>
        public void Combine(DdlStatements other)
        {
            if (other != null)
            {
                statements.AddRange(other.statements);
            }
        }

        /// <summary>
        /// Puts the other list's statements before these.
        /// </summary>
        public void Prepend(DdlStatements other)
        {
            if (other != null)
            {
                statements.InsertRange(0, other.statements);
            }
        }

        public void Execute(IDataHelper dataHelper)
        {
            foreach (string statement in statements)
            {
                Logger.DebugFormat("Executing DDL: {0}", statement);
                dataHelper.ExecuteSQLNonQuery(statement, new ArrayList());
            }
        }
    }
}
