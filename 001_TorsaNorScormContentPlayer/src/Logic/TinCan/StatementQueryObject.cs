/*
 * Holds the filter, paging and ordering settings of a statement query and fills them from a
 * request's string parameter map. Create picks the version-specific subclass from the TinCan
 * version and, when a map is given, calls UpdateState. UpdateState parses each value that is
 * present and assigns it through the property setters. Those setters check UUIDs and call the
 * EnsureMultiQueryParamAllowed hook, which does nothing here, so a subclass can reject filters.
 * The abstract members tell callers whether the query targets one statement, which output format
 * it wants and whether it asks for voided statements.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;

using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V095;

using TorsaNor.ScormContentPlayer.Util.Exceptions;


namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
    public abstract class StatementQueryObject {

		private String _statementId;
		private String _verb;
		private String _registration;
		private NullableDateTime _since;
		private NullableDateTime _until;
		/// <summary>
		/// -1 is only the starting value: UpdateState rejects negative input, so the map can never
		/// set it.
		/// </summary>
		private int _limit = -1;
		private bool _ascending = false;
		
		public static StatementQueryObject Create(TinCanVersion tincanVersion) {
			// The converter comes from TinCanJsonConverter for the same version, so a subclass
			// reads JSON-valued parameters with rules that match that version.
			return Create(tincanVersion, TinCanJsonConverter.GetInstanceForVersion(tincanVersion));
		}
		
		public static StatementQueryObject Create(TinCanVersion tincanVersion, JsonConverter jsonConverter) {
			return Create(tincanVersion, jsonConverter, null);
		}

        public static StatementQueryObject Create(TinCanVersion tincanVersion, JsonConverter jsonConverter, IDictionary paramMap) {
            StatementQueryObject sqo;

            // Only exactly V0_95 gets the 0.95 object, and any version in the V1_0_x family gets
            // the 1.0 object. Every other version throws before the map is read.
            if (TinCanVersion.V0_95 == tincanVersion) {
                sqo = new V095_StatementQueryObject();
            } else if (TinCanVersionFamily.V1_0_x == TinCanVersionHelper.GetVersionFamily(tincanVersion)) {
                sqo = new V10_StatementQueryObject();
            } else {
                throw new InvalidArgumentException("Unexpected version " + TinCanVersionHelper.StringValue(tincanVersion));
            }

            // With no map the object keeps its defaults, for example Limit -1 and Ascending false.
            if (paramMap != null) {
                sqo.UpdateState(jsonConverter, paramMap);
            }

            return sqo;
        } 

		/// <summary>
		/// A missing or empty value leaves the matching property unchanged. statementId is applied
		/// first, so an override of EnsureMultiQueryParamAllowed can already see it when the later
		/// setters run.
		/// </summary>
		public virtual void UpdateState(JsonConverter converter, IDictionary paramMap) {
			string statementId      = (string) paramMap["statementId"];
			string verb             = (string) paramMap["verb"];
			string registration     = (string) paramMap["registration"];
			string since            = (string) paramMap["since"];
			string until            = (string) paramMap["until"];
            string limit            = (string) paramMap["limit"];
			string continueToken    = (string) paramMap["continueToken"];
			string ascending        = (string) paramMap["ascending"];

			if (!String.IsNullOrEmpty(statementId)) {
				StatementId = statementId;
			}

			// Verb and registration are checked only for null, so an empty string is still
			// assigned and passes through the setter.
			if (verb != null) {
				Verb = verb;                
            }

			if (registration != null) {
				Registration = registration;                
			}

			if (!String.IsNullOrEmpty(since)) {
				Since = TinCanUtils.GetStringAsNullableDate("since", since);
			}

			if (!String.IsNullOrEmpty(until)) {
				Until = TinCanUtils.GetStringAsNullableDate("until", until);
			}

            // A parse failure is wrapped in InvalidArgumentException. Zero is accepted and "-5" is
            // rejected, so Limit only ever receives 0 or more from here.
            if (!String.IsNullOrEmpty(limit)) {
				int limitVal;
				try {	
                    limitVal = int.Parse(limit);
				} catch (Exception e) {
					throw new InvalidArgumentException("Limit value " + limit +" is not a valid integer.",e);
				}
				if (limitVal < 0) {
					throw new InvalidArgumentException("The 'limit' parameter must contain a value greater than 0. The argument '" 
						+ limitVal +"' did not meet that requirement.");
				}
				Limit = limitVal;
            }

			if (!String.IsNullOrEmpty(continueToken)) {
				ContinueToken = continueToken;
			}

			// bool.Parse accepts true or false in any letter case, ignoring surrounding spaces.
			// Any other text is rethrown as InvalidArgumentException.
			if (!String.IsNullOrEmpty(ascending)) {
				try {
					Ascending = bool.Parse(ascending);
				} catch (Exception e) {
					throw new InvalidArgumentException("The following 'ascending' parameter could not be parsed into a boolean: '" + ascending + "'",e);
				}
			}
		}

		// Validates that if we're in a multi-query state (i.e. more than just statementId was specified), a given 
		// query parameter is allowed.
		protected virtual void EnsureMultiQueryParamAllowed(String paramName, Object paramValue) {	
		}

		// Each of our multi-query params throws an in value error if we are not "single-query" mode (i.e. the statementId filter parameter was used)
		public String StatementId {
			get { return _statementId; }
			set { 			
				// A null or empty value skips the UUID check and is stored. The 0.95 object reads
				// that as no single-statement filter.
				if (!String.IsNullOrEmpty(value) && !ValidationHelper.IsValidUUID(value)) {
                    throw new InvalidArgumentException("Request has invalid 'statementId' parameter: '" 
												+ value + "' is not a proper RFC 4122 UUID.");
				}	
				_statementId = value;
			}
		}
        public String ScormRegistrationId { get; set; }

		public String Verb {
			get { return _verb; }
			set { 
				// The hook runs before the field changes, so an override that throws leaves the
				// old value in place.
				EnsureMultiQueryParamAllowed("verb", value);
				_verb = value;
			}
		}
        public String Registration {
            get { return _registration; }
			set { 
				EnsureMultiQueryParamAllowed("registration", value);
				if (!String.IsNullOrEmpty(value) && !ValidationHelper.IsValidUUID(value)) {
                    throw new InvalidArgumentException("Request has invalid 'registration' parameter: '" 
												+ value + "' is not a proper RFC 4122 UUID.");
				}	
				_registration = value;
			}
		}
        public NullableDateTime Since {
			get { return _since; }
			set { 
				EnsureMultiQueryParamAllowed("since", value);
				_since = value; }
		}
        public NullableDateTime Until {
			get { return _until; }
			set { 
				EnsureMultiQueryParamAllowed("until", value);
				_until = value;
			}
		}
        public int Limit {
			get { return _limit; }
			set { 
				EnsureMultiQueryParamAllowed("limit", value);
				_limit = value; }
		}
		public bool Ascending {
			get { return _ascending; }
			set { 
				EnsureMultiQueryParamAllowed("ascending", value);
				_ascending = value; 
			}
		}
		public String ContinueToken { get; set; }

        public String[] LanguagePreferences { get; set; }

		/// <summary>
		/// Each version answers these from its own parameters. The 0.95 object, for example, treats
		/// any non-empty StatementId as a single-statement query and never reports a voided query.
		/// </summary>
		public abstract bool IsSingleStatementQuery();
		public abstract String GetSingleStatementId();
		public abstract StatementQueryFormat GetStatementQueryFormat();
		public abstract bool IsVoidedQuery();
    }
}
