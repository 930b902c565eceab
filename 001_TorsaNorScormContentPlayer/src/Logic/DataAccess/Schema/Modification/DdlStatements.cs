using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification
{
    /// <summary>
    /// An ordered list of DDL statements built by an IDdlGenerator, each with the parameters it binds (if
    /// any), run one after another by Execute.
    /// </summary>
    public class DdlStatements
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DdlStatements));

        private readonly List<KeyValuePair<string, ArrayList>> statements = new List<KeyValuePair<string, ArrayList>>();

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
            Add(statement, new ArrayList());
        }

        public void Add(string statement, ArrayList parameters)
        {
            statements.Add(new KeyValuePair<string, ArrayList>(statement, parameters));
        }

        public void Add(string statement, params SPParam[] parameters)
        {
            Add(statement, new ArrayList(parameters));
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
            foreach (KeyValuePair<string, ArrayList> statement in statements)
            {
                Logger.DebugFormat("Executing DDL: {0}", statement.Key);
                dataHelper.ExecuteSQLNonQuery(statement.Key, statement.Value);
            }
        }
    }
}
