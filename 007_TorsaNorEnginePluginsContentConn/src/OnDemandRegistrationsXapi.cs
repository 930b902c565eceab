/*
 * Associates incoming xAPI statements with registrations under filters read from the plugin's user
 * JSON configuration. The constructor parses and validates that configuration. FilterStatements
 * then runs every statement in a batch through each configured filter in order. For each pair, a
 * StatementMapper derives the registration, package and learner IDs, which are written onto the
 * statement's disposition in place. The configuration classes below this plugin class describe the
 * JSON shape, and each has a Validate method that throws ArgumentException on the first bad value.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;

namespace TorsaNor.Engine.Plugins.ContentConnector.OnDemandRegistrationsXapi
{

	/// <summary>
	/// Acts as both the content connector and the statement filter for the plugin. Only the
	/// statement-filter side does real work; the content-connector members return empty results or
	/// throw NotSupportedException.
	/// </summary>
	public class OnDemandRegistrationsXapi : IContentConnector, IStatementFilter, IEnginePluginImpl
	{
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(OnDemandRegistrationsXapi));

		/// <summary>
		/// Built once in the static constructor and shared by every instance, with strict parsing
		/// switched on for the user configuration.
		/// </summary>
		private static JsonConverter jsonConverterStrict;

		/// <summary>
		/// Holds the parsed configuration after the first read of UserConfig, so the JSON is
		/// deserialized at most once per instance.
		/// </summary>
		private UserConfig userConfig;
		private PluginConfiguration PluginConfig
        {
			get;
			set;
        }

		static OnDemandRegistrationsXapi()
		{
			JsonConverterConfiguration jsonConfiguration = new JsonConverterConfiguration();
			jsonConfiguration.Options.Strict = true;
			jsonConverterStrict = new JsonConverter(jsonConfiguration);
		}
		
		/// <summary>
		/// Throws when no configuration is given. Reading UserConfig here forces the JSON to be
		/// parsed, so bad configuration fails at construction rather than on the first statement
		/// batch.
		/// </summary>
		public OnDemandRegistrationsXapi(PluginConfiguration pluginConfig)
        {
            if (pluginConfig == null)
            {
                throw new ArgumentException("On demand registrations - xAPI configuration required.");
            }

			this.PluginConfig = pluginConfig;

            // Will throw exceptions if userConfig is invalid
            this.UserConfig.Validate();
        }

		public bool IsGlobalConfigAllowed
		{
			get { return true; }
        }

		/// <summary>
		/// Importing through this connector is not supported, so this always throws.
		/// </summary>
		public ImportRequestSchema BuildImportRequest(string connectorIdForContent)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Returns an empty result, because no content can be found through this connector.
		/// </summary>
		public FindContentResponse FindContent(FindContentRequest request)
		{
			return new FindContentResponse(new List<ContentConnectorContentItem>());
		}

		public ICollection<ItemValuePairSchema> GetAdditionalLaunchParameters(string connectorIdForContent)
		{
			return new List<ItemValuePairSchema>();
		}

		public void OnImported(ImportJobResultSchema importResult, string connectorIdForContent)
		{
		}

		/// <summary>
		/// Lazily deserializes the user configuration and caches it in the field. It stays null
		/// when the configuration text is null or empty.
		/// </summary>
		private UserConfig UserConfig
		{
			get
            {
				if(this.userConfig != null)
                {
					return this.userConfig;
                }

				string json = PluginConfig.UserPluginConfigurationData;

                if (!string.IsNullOrEmpty(json))
                {
                    try
                    {
						     // Strict parsing makes the converter raise errors for JSON it cannot
						     // map cleanly onto UserConfig.
						     this.userConfig = (UserConfig)jsonConverterStrict.DeserializeJSON(json, typeof(UserConfig));
                    }
                    catch (ArgumentException)
                    {
                        // ArgumentException is passed on unchanged, so its message is not wrapped
                        // a second time.
                        throw;
                    }
                    catch (Exception e)
                    {
                        // Any other parse failure is turned into an ArgumentException. The caller
                        // therefore sees one exception type for every bad-configuration case.
                        throw new ArgumentException("Failed to parse configuration: " + e.Message, e);
                    }
                }
			
				return this.userConfig;
            }
        }

		/// <summary>
		/// Changes the dispositions in place and returns the same collection it was given. Filters
		/// run in their configured order for each statement, so a later filter can overwrite what
		/// an earlier one assigned.
		/// </summary>
		public virtual ICollection<StatementDisposition> FilterStatements(TCAPIContext context, ICollection<StatementDisposition> statements)
		{
			// If the xAPI request already names a registration, the whole batch is returned
			// untouched.
			if(context.ExternalRegistrationId != null)
            {
				Logger.DebugFormat("FilterStatements ignoring this batch of statements because xAPI context has a specified registration {0}", context.ExternalRegistrationId);
				return statements;
            }

			StatementFilter[] filters = UserConfig.XapiFilters;

			foreach(StatementDisposition disposition in statements)
			{
				for(int i = 0; i < filters.Length; ++i)
                {
					// A filter runs when the statement has no registration yet, or when its
					// registration may not be updated (for example, one set by a NoRollup filter).
					// It also runs when the filter opts in to statements already mapped with
					// rollup. Otherwise, once a rollup filter has mapped a statement, later
					// filters skip it.
					if(disposition.Registration == null || disposition.MayUpdateRegistration == false || filters[i].ShouldApplyToRollupMappedStatements)
                    {
						MapOneStatement(context, filters[i], disposition);
                    }
					else
                    {
						Logger.DebugFormat("Skipping filter index {0} for statement {1} which already has an associated registration {2}", i, disposition.Statement.Id, disposition.Registration.PersistToString());
                    }
                }

			}

			return statements;
		}

		/// <summary>
		/// Reads Registration first. PackageInfo and Learner are read only when a registration was
		/// produced, and they rely on the activity and actor match found while computing it. When
		/// no registration results, the disposition is left exactly as it was.
		/// </summary>
		protected virtual void MapOneStatement(TCAPIContext context, StatementFilter filter, StatementDisposition disposition)
        {
			StatementMapper mapper = new StatementMapper(context, filter, disposition);

			ExternalRegistrationId registrationId = mapper.Registration;

			if(registrationId != null)
            {
				// This is true unless the filter's activity has NoRollup set. A false value also
				// lets later filters overwrite this mapping.
				disposition.MayUpdateRegistration = mapper.RollupStatement;
				// The registration's learner is made from this statement's actor, not the actor the
				// integration gives the registration, so the mapping stands for the actor check.
				disposition.Statement.__OverrideActorMatchCheck = mapper.RollupStatement;
				disposition.Registration = registrationId;
				disposition.PackageInfo = mapper.PackageInfo;
				disposition.Learner = mapper.Learner;

				Logger.DebugFormat("Assigned registration {0} to statement {1}", disposition.Registration.PersistToString(), disposition.Statement.Id);
            }
            else
            {
				Logger.DebugFormat("Filtered statement {0}, no update", disposition.Statement.Id);
            }
        }

		/// <summary>
		/// This plugin exposes no internal instance information.
		/// </summary>
		public object GetInternalInstanceInformation()
		{
			return null;
		}
	}

	/// <summary>
	/// The top-level shape of the user configuration JSON: an array of statement filters.
	/// </summary>
	public class UserConfig
    {
		public StatementFilter[] XapiFilters
        {
			get;
			set;
        }

		/// <summary>
		/// Requires at least one filter, then validates each one in order. The first invalid filter
		/// stops validation with its own exception.
		/// </summary>
		public void Validate()
        {
			if(this.XapiFilters == null || this.XapiFilters.Length ==  0)
            {
				throw new ArgumentException("1 or more filters must be defined");
            }

            foreach (StatementFilter filt in this.XapiFilters)
            {
                filt.Validate();
            }
        }
    }

	/// <summary>
	/// One mapping rule. Activity criteria are required; actor criteria and ID definitions are
	/// optional.
	/// </summary>
	public class StatementFilter
    {
		public bool ShouldApplyToRollupMappedStatements
		{
			get;
			set;
		}

		public ActivityFilter Activity
        {
			get;
			set;
        }

		public ActorFilter Actor
        {
			get;
			set;
        }

		public IdDefinitions Ids
        {
			get;
			set;
        }

        /// <summary>
        /// A null Actor or Ids is allowed; the mapper then falls back to matching any actor and to
        /// the default ID templates.
        /// </summary>
        public void Validate()
        {
			if (Activity == null)
			{
				throw new ArgumentException("Activity is required in StatementFilter");
			}

			Activity.Validate();

			if(Actor != null)
            {
				Actor.Validate();
            }

			if(Ids != null)
            {
				Ids.Validate();
            }
        }
    }

	/// <summary>
	/// Activity criteria. When both regexes are present, an activity must satisfy both of them to
	/// match.
	/// </summary>
	public class ActivityFilter
    {
		/// <summary>
		/// Case insensitive activity definition type validation.
		/// For example: "^http://adlnet.gov/expapi/activity.*"
		/// </summary>
		public RegExFilter ActivityType
        {
			get;
			set;
        }

		/// <summary>
		/// Case insensitive activity ID validation
		/// </summary>
		public RegExFilter ActivityId
        {
			get;
			set;
        }

		/// <summary>
		/// Determines if all activities in the statement will be interrogated for a match
		/// </summary>
		public bool OnlyMatchObject
        {
			get;
			set;
        }

		/// <summary>
		/// When set, statements mapped by this filter do not roll up into their registration
		/// (the mapper's RollupStatement, assigned to MayUpdateRegistration).
		/// </summary>
		public bool NoRollup
        {
			get;
			set;
        }

        /// <summary>
        /// At least one of the two regexes must be present, and each one that is present must
        /// compile.
        /// </summary>
        public void Validate()
        {
			if (ActivityType == null && ActivityId == null)
			{
				throw new ArgumentException("ActivityType and/or ActivityId required in ActivityFilter");
			}

			RegExFilter.ValidateIfNotNull(ActivityType, "ActivityType");
			RegExFilter.ValidateIfNotNull(ActivityId, "ActivityId");
        }
    }

	/// <summary>
	/// Optional regexes, one per actor identifier kind. When all four are null, any actor
	/// identifier is accepted.
	/// </summary>
	public class ActorFilter
    {
		public RegExFilter Mbox { get; set; }

		public RegExFilter MboxSHA1 { get; set; }

		public RegExFilter OpenId { get; set; }

		/// <summary>
		/// Regex applied to account hompage + account name
		/// which equal the most commonly used agentId
		/// </summary>
		public RegExFilter Account { get; set; }

		/// <summary>
		/// Every field is optional, so only the regexes that are present are checked.
		/// </summary>
		public void Validate()
        {
			RegExFilter.ValidateIfNotNull(Mbox, "Mbox");
			RegExFilter.ValidateIfNotNull(MboxSHA1, "MboxSHA1");
			RegExFilter.ValidateIfNotNull(OpenId, "OpenId");
			RegExFilter.ValidateIfNotNull(Account, "Account");
        }
    }

	/// <summary>
	/// A regex given as pattern text plus a case-sensitivity flag, compiled lazily on first use.
	/// </summary>
	public class RegExFilter
    {
		/// <summary>
		/// Cached compiled regex. Once it exists, later changes to Pattern or CaseSensitive have no
		/// effect on it.
		/// </summary>
		private Regex expression;
		public string Pattern
        {
			get;
			set;
        }

		public bool CaseSensitive
        {
			get;
			set;
        }

		/// <summary>
		/// Kept out of JSON so that only the pattern text and the flag are serialized.
		/// </summary>
		[Newtonsoft.Json.JsonIgnoreAttribute]
		public Regex Expression
        {
			get
            {
				if(this.expression == null)
                {
					// Matching is case-insensitive unless CaseSensitive is set.
					RegexOptions caseSensitivityOption = CaseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase;
					this.expression = new Regex(this.Pattern, caseSensitivityOption);
				}

				return this.expression;
            }
        }

		public static void ValidateIfNotNull(RegExFilter filter, string filterName)
        {
			if(filter != null)
            {
				filter.Validate(filterName);
            }
        }

		/// <summary>
		/// Checks that a pattern exists and compiles by touching Expression. Compile errors are
		/// rethrown as an ArgumentException that names the filter.
		/// </summary>
		public void Validate(string filterName)
        {
			if(string.IsNullOrEmpty(Pattern))
            {
				throw new ArgumentException(filterName + ": Pattern is required");
            }

            try
            {
				// The read itself is the check: it builds and caches the regex, so a bad pattern
				// throws here.
				Regex temp = this.Expression;
            }
            catch (Exception e)
            {
				throw new ArgumentException(string.Format("{0}: invalid pattern: '{1}' details: {2}", filterName, Pattern, e.Message));
            }
        }
    }

	/// <summary>
	/// Optional per-kind ID definitions. Any kind left null gets the mapper's hashed default
	/// template.
	/// </summary>
	public class IdDefinitions
    {
		public IdDefinition Registration
        {
			get;
			set;
        }

		public IdDefinition Course
        {
			get;
			set;
        }

		public IdDefinition Learner
        {
			get;
			set;
        }

        public void Validate()
        {
			IdDefinition.ValidateIfNotNull(Registration, "Registration");
			IdDefinition.ValidateIfNotNull(Course, "Course");
			IdDefinition.ValidateIfNotNull(Learner, "Learner");
		}
    }

	public class IdDefinition
    {
		public static void ValidateIfNotNull(IdDefinition definition, string definitionName)
        {
			if(definition != null)
            {
				definition.Validate(definitionName);
            }
        }

		/// <summary>
		/// Only CallbackUrl is checked, and only when it is non-empty; the template text is not
		/// validated.
		/// </summary>
		public void Validate(string definitionName)
        {
			if(!string.IsNullOrEmpty(CallbackUrl) && !AbsoluteUri.IsValid(CallbackUrl))
            {
				throw new ArgumentException(string.Format("{0}: '{1}' is not an absolute URL", definitionName, CallbackUrl));
            }
        }

		/// <summary>
		/// .NET format valid value.  Supports for reference:
		/// ${TenantName}
		/// ${TenantId}
		/// ${Actor_#} - either a single # or the literal Actor - Index is 0 based per Regex performed
		/// ${ActivityType_#}
		/// ${ActivityId_#}
		/// For example: "${ActivityId}${Actor}" would combine the activity
		/// ID and actorId for a course and learner respectively.
		/// Default of registration: ${ActivityId}|${Actor}
		/// Default of course and learner: respective ${ActivityId}, ${Actor}
		/// </summary>		
		public string IdTemplate
        {
			get;
			set;
        }

		/// <summary>
		/// If set and non-blank, the URL to obtain the correct ID for the 
		/// generated IDs based on the idType.		
		/// </summary>
		public string CallbackUrl
        {
			get;
			set;
        }
		
		/// <summary>
		/// If true, any ID generated will be hashed.
		/// </summary>
		public bool ShouldHashId
        {
			get;
			set;
        }

		public IdDefinition()
        {
        }
    }

	/// <summary>
	/// Tells the callback which kind of ID is being requested, and selects the default template
	/// when no definition is given.
	/// </summary>
	public enum IdType
	{
		registration,
		course,
		learner
	}

	/// <summary>
	/// The reply expected from the callback URL. With ExpiresInSeconds at 0 the cached entry has
	/// already expired, so the next lookup calls back again.
	/// </summary>
	public class IdResponse
    {
		public string Id
        {
			get;
			set;
        }

		/// <summary>
		/// Seconds till this cached response expires - defaults to 0 which means no caching
		/// </summary>
		public int ExpiresInSeconds 
		{
			get;
			set;
		}
    }

	/// <summary>
	/// The JSON body posted to the callback: the ID kind and the filled, unhashed template text.
	/// </summary>
	public class IdRequest
    {
		public IdType idType
        {
			get;
			set;
        }

		public string generated
        {
			get;
			set;
        }
    }
}
