/*
 * Holds the state of one statement pipe: its source and destination endpoints, last success,
 * attempt counters, visibility time and lock expiry. The constructor gives each instance fresh
 * endpoint and success objects and sets the update time to Constants.NullDateTime. A shared regex
 * lets the source properties classify the source URL, and ToString formats most fields for
 * display.
 */
using System;
using System.Text.RegularExpressions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe {
    public class StatementPipe {
        public StatementPipe() {
            Source = new StatementPipeEndpoint();
            Destination = new StatementPipeEndpoint();
            LastSuccess = new StatementPipeSuccess();
            LastUpdatedUtc = Constants.NullDateTime;
            PreviousAttempts = 0;
            LockExpireTime = 0;
        }

        /// <summary>
        /// Builds the regex once, before any instance property can read it.
        /// </summary>
        static StatementPipe() {
            reportingPipeExpr = new Regex("(\\?|&)rusticiReportingRewrite=");
        }

        public int EngineTenantId { get; set; }

        public string PipeId { get; set; }

        public StatementPipeEndpoint Source { get; private set; }

        /// <summary>
        /// A null, empty or query-only source URL such as "?x=1" counts as the engine itself.
        /// </summary>
        public bool SourceIsEngine {
            get {
                return (string.IsNullOrEmpty(Source.Url) || Source.Url.StartsWith("?"));
            }
        }

        /// <summary>
        /// True only for an engine source whose URL has the parameter right after "?" or "&amp;",
        /// e.g. "?a=1&amp;rusticiReportingRewrite=x".
        /// </summary>
        public bool SourceIsEngineReporting {
            get {
                return (SourceIsEngine && Source.Url != null && reportingPipeExpr.IsMatch(Source.Url));
            }
        }

        public StatementPipeEndpoint Destination { get; private set; }

        public DateTime LastUpdatedUtc {
            get;
            set;
        }

        public int PreviousAttempts {
            get;
            set;
        }

        public int AttemptsThatReturnedZeroStatements { get; set; }

        public StatementPipeSuccess LastSuccess { get; private set; }

        public DateTime VisibleAfter { get; set; }

        public long LockExpireTime { get; set; }

      /// <summary>
      /// EngineTenantId, PipeId and AttemptsThatReturnedZeroStatements are left out of this text.
      /// </summary>
      public override string ToString () {
            return string.Format ("Source: ({0}), Destination: ({1}), LastSuccess: ({2}), LastUpdatedUtc: {3}, PreviousAttempts: {4}, LockExpireTime: {5}, VisibleAfter {6}",
                Source, Destination, LastSuccess, LastUpdatedUtc, PreviousAttempts, LockExpireTime, VisibleAfter);
        }

        private static Regex reportingPipeExpr;
    }
}
