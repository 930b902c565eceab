using System;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
    /// <summary>
    /// The filters of a 0.9 statements query (the request's parameters).
    /// </summary>
    public class StatementQueryObject
    {
        public StatementQueryObject()
        {
            Limit = 0;
            Ascending = false;
        }

        public string Verb { get; set; }

        public StatementTarget Object { get; set; }

        public string Registration { get; set; }

        /// <summary>
        /// With an activity object, match it among the context activities instead of as the target.
        /// </summary>
        public bool Context { get; set; }

        public Actor Actor { get; set; }

        public NullableDateTime Since { get; set; }

        public NullableDateTime Until { get; set; }

        public int Limit { get; set; }

        public string ContinueToken { get; set; }

        public bool Authoritative { get; set; }

        /// <summary>
        /// Activities are returned by id only, without their stored definitions.
        /// </summary>
        public bool Sparse { get; set; }

        public Actor Instructor { get; set; }

        public bool Ascending { get; set; }
    }

    /// <summary>
    /// A page of 0.9 statements; More is the relative URL of the next page.
    /// </summary>
    public class StatementsResult
    {
        public StatementsResult()
        {
            Statements = new Statement[0];
        }

        public Statement[] Statements { get; set; }

        public string More { get; set; }

        public string ContinueToken { get; set; }
    }

    /// <summary>
    /// What a continue token stands for: the query and the last statement returned.
    /// </summary>
    public class ContinueInformation
    {
        public string ContinueToken { get; set; }

        public string LastStatementIdReturned { get; set; }

        public StatementQueryObject StatementQueryObject { get; set; }
    }
}
