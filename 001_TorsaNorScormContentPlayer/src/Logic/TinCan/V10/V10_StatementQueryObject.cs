/*
 * Parses the parameter map of a statements GET request into typed, validated properties, layered
 * on top of the base class's parsing in UpdateState. Each setter of a multi-statement filter calls
 * EnsureMultiQueryParamAllowed, which rejects the filter once a statementId or voidedStatementId
 * is present. For that reason the voided ID must be assigned before the filters. Bad values
 * surface as InvalidArgumentException quoting the offending text. GetSingleStatementId and
 * IsVoidedQuery then let callers tell single-statement lookups apart from filtered queries.
 */
using System;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10
{
    /// <summary>
    /// Represents the available query parameters on the LRS for GET requests to /statements
    /// </summary>
    public class V10_StatementQueryObject : StatementQueryObject
    {
        /// <summary>
        /// Chosen by UpdateRewrite from two boolean parameters; ShouldRewrite treats both non-Off
        /// values alike.
        /// </summary>
        public enum RewriteMode
        {
            Off = 1,
            Rewrite = 2,
            ReportingRewrite = 3
        }

        public V10_StatementQueryObject()
        {
            // EXACT stays the format until a non-empty format parameter overrides it.
            Format = StatementQueryFormat.EXACT;
        }

        public override void UpdateState(JsonConverter jsonConverter, IDictionary paramMap)
        {
            // Assigned before base.UpdateState and before the filter setters, so
            // IsSingleStatementQuery already sees it. Any later agent, activity or related_* value
            // is then rejected.
            var voidedStatementId = (string) paramMap["voidedStatementId"];
            if (!String.IsNullOrEmpty(voidedStatementId))
            {
                VoidedStatementId = voidedStatementId;
            }
            base.UpdateState(jsonConverter, paramMap);

            // Verb is checked only after base.UpdateState has run. The lenient check strips colons
            // after "://" before requiring an absolute URI, so a verb with a port still passes.
            if (!String.IsNullOrEmpty(Verb) && !AbsoluteUri.IsValid(Verb, true))
            {
                throw new InvalidArgumentException("The following 'verb' parameter is not an absolute IRI: '" + Verb + "'");
            }

            var agent = (string)paramMap["agent"];
			var activity = (string)paramMap["activity"];
            var related_activities = (string)paramMap["related_activities"];
            var related_agents = (string)paramMap["related_agents"];
            var format = (string)paramMap["format"];
            var attachments = (string)paramMap["attachments"];

            // Absent or empty parameters are skipped and leave the property at its current value.
            if (!String.IsNullOrEmpty(agent))
            {
                Agent = TinCanUtils.GetValidAgentParam(jsonConverter, agent);
            }

            if (!String.IsNullOrEmpty(activity))
            {
                Activity = activity;
            }

            if (!String.IsNullOrEmpty(related_activities))
            {
                try
                {
                    // Boolean.Parse accepts only "true" or "false", ignoring case. Values such as
                    // "1" or "yes" end in an InvalidArgumentException that wraps the parse error.
                    RelatedActivities = Boolean.Parse(related_activities);
                }
                catch (Exception e)
                {
                    throw new InvalidArgumentException("The following 'related_activities' parameter could not be parsed into a boolean: '" + related_activities + "'", e);
                }
            }

            // Runs on every call, so Rewrite is reset to Off even when neither rewrite parameter
            // is present.
            UpdateRewrite(paramMap);

            if (!String.IsNullOrEmpty(related_agents))
            {
                try
                {
                    RelatedAgents = Boolean.Parse(related_agents);
                }
                catch (Exception e)
                {
                    throw new InvalidArgumentException("The following 'related_agents' parameter could not be parsed into a boolean: '" + related_agents + "'", e);
                }
            }

            if (!String.IsNullOrEmpty(attachments))
            {
                try
                {
                    Attachments = Boolean.Parse(attachments);
                }
                catch (Exception e)
                {
                    throw new InvalidArgumentException("The following 'attachments' parameter could not be parsed into a boolean: '" + attachments + "'", e);
                }
            }

            if (!String.IsNullOrEmpty(format))
            {
                try
                {
                    // Upper-casing lets "ids", "exact" or "canonical" match the enum names. The
                    // original parse exception is not attached to the thrown one.
                    Format = (StatementQueryFormat) Enum.Parse(typeof (StatementQueryFormat), format.ToUpperInvariant());
                }
                catch (Exception)
                {
                    throw new InvalidArgumentException("Given format " + format +
                                                       " is invalid. Valid formats are: ids, exact, canonical");
                }
            }
       }

	    /// <summary>
	    /// Both flags default to false, so a missing or empty parameter counts as false. A value
	    /// that is present but not a boolean throws.
	    /// </summary>
	    private void UpdateRewrite(IDictionary paramMap)
        {
            var cyririoRewrite = false;
            var cyririoReportingRewrite = false;
            
            var rewriteStatus = (string) paramMap["cyririoRewrite"];
            var reportingStatus = (string) paramMap["cyririoReportingRewrite"];
            
            if (!String.IsNullOrEmpty(rewriteStatus))
            {
                try
                {
                    cyririoRewrite = Boolean.Parse(rewriteStatus);
                }
                catch (Exception e)
                {
                    throw new InvalidArgumentException("The following 'cyririoRewrite' parameter could not be parsed into a boolean: '" + rewriteStatus + "'", e);
                }
            }

            if (!String.IsNullOrEmpty(reportingStatus))
            {
                try
                {
                    cyririoReportingRewrite = Boolean.Parse(reportingStatus);
                }
                catch (Exception e)
                {
                    throw new InvalidArgumentException("The following 'cyririoReportingRewrite' parameter could not be parsed into a boolean: '" + reportingStatus + "'", e);
                }
            }

            // Reporting rewrite takes precedence. With cyririoReportingRewrite=true the mode is
            // ReportingRewrite whatever cyririoRewrite says, cyririoRewrite=true alone gives
            // Rewrite, and anything else gives Off.
            if (cyririoReportingRewrite)
            {
                Rewrite = RewriteMode.ReportingRewrite;
            }
            else if (cyririoRewrite)
            {
                Rewrite = RewriteMode.Rewrite;
            }
            else
            {
                Rewrite = RewriteMode.Off;
            }
        }

        public override bool IsSingleStatementQuery()
        {
            // True when either ID is non-empty. This flag drives both GetSingleStatementId and the
            // multi-query guard.
            return !String.IsNullOrEmpty(StatementId) || !String.IsNullOrEmpty(VoidedStatementId);
        }

        public override String GetSingleStatementId()
        {
            if (!IsSingleStatementQuery())
            {
                throw new InvalidOperationException("Cannot get single statement ID from non-single-statement query");
            }

            // Having both IDs set is an error; otherwise whichever one is non-empty is returned.
            if (!String.IsNullOrEmpty(StatementId))
            {
                if (!String.IsNullOrEmpty(VoidedStatementId))
                {
                    throw new InvalidArgumentException("Query has both statementId and voidedStatementId parameters");
                }
                return StatementId;
            }
            else if (!String.IsNullOrEmpty(VoidedStatementId))
            {
                return VoidedStatementId;
            }
            else
            {
                throw new InvalidOperationException("Could not find single statement ID");
            }
        }

        public override StatementQueryFormat GetStatementQueryFormat()
        {
            return Format;
        }

        public override bool IsVoidedQuery()
        {
            // IsSingleStatementQuery is true whenever VoidedStatementId is non-empty, so this
            // reduces to that one check.
            return IsSingleStatementQuery() && !String.IsNullOrEmpty(VoidedStatementId);
        }

        private string _voidedStatementId;
        public string VoidedStatementId
        {
            get { return _voidedStatementId; }
            set
            {
                // Null or empty clears the ID; any other value must pass
                // ValidationHelper.IsValidUUID.
                if (!String.IsNullOrEmpty(value) && !ValidationHelper.IsValidUUID(value))
                {
                    throw new InvalidArgumentException("Request has invalid 'voidedStatementId' parameter: '" + value + "' is not a proper RFC 4122 UUID.");
                }
                _voidedStatementId = value;
            }
        }
        
        private Actor _agent;
        public Actor Agent
        {
            get { return _agent; }
            set
            {
                // A null agent passes the guard even on a single-statement query, because the
                // guard ignores null values.
                EnsureMultiQueryParamAllowed("agent", value);
                _agent = value;
            }
        }

        private string _activity;
        public string Activity
        {
            get { return _activity; }
            set
            {
                EnsureMultiQueryParamAllowed("activity", value);
                // Uses the same lenient absolute-URI check as the verb; null skips it.
                if (value != null && !AbsoluteUri.IsValid(value, true))
                {
                    throw new InvalidArgumentException("Specified activity parameter value " + value + " is not an absolute URI");
                }
                _activity = value;
            }
        }

        private bool _relatedActivities;
        public bool RelatedActivities
        {
            get { return _relatedActivities; }
            set
            {
                // The boxed bool is never null, so any assignment throws once the query is
                // single-statement, even assigning false.
                EnsureMultiQueryParamAllowed("related_activities", value);
                _relatedActivities = value;
            }
        }
        
        public RewriteMode Rewrite { get; set; }
        //Should we replace declared homepage with the id/home page in a query
		public static bool ShouldRewrite(RewriteMode rewriteMode)
		{
		    // Off is the only mode that yields false.
		    return rewriteMode == RewriteMode.ReportingRewrite || rewriteMode == RewriteMode.Rewrite;
		}

        private bool _relatedAgents;
        public bool RelatedAgents
        {
            get { return _relatedAgents; }
            set
            {
                EnsureMultiQueryParamAllowed("related_agents", value);
                _relatedAgents = value;
            }
        }

        protected override void EnsureMultiQueryParamAllowed(string paramName, Object paramValue)
        {
			// Null values pass, which lets a filter be cleared. Any non-null value conflicts with
			// a statementId or voidedStatementId.
			if (paramValue != null && IsSingleStatementQuery())
			{
				throw new InvalidArgumentException("Parameter " + paramName + " cannot be specified when statementId or voidedStatementId has been specified");
			}
        }

        public StatementQueryFormat Format { get; set; }
        public bool Attachments { get; set; }
    }
}
