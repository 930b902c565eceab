using Newtonsoft.Json.Linq;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util.Encryption;
using System;
using System.Collections.Generic;
using System.Web;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
	/// <summary>
	/// Copies an incoming statement, gives it a new ID derived from the old one, records the
	/// original ID in a context extension, re-targets statement references, marks signature
	/// attachments as original and merges a configured JSON overlay over the result.
	/// </summary>
	public class StatementRewriter
	{
		private const string extensionStatementRewrite = "https://torsanor.com/xapi/extensions/statementrewriteinformation";
		public const string reportingExtensionStatementRewrite = "https://torsanor.com/xapi/extensions/reportingrewriteinformation";
		private const string attachmentUsageOriginalSignature = "https://torsanor.com/xapi/extensions/originalstatementsignature";
		private const string attachmentUsageSignature = "http://adlnet.gov/expapi/attachments/signature";

		private const string ReportingCourseGroupingActivityId = "https://torsanor.com/xapi/activities/EngineActivity?courseId=${CourseId}";

		private static readonly ILogger Logger;

		private static string reportingOverlay;

		private JsonConverter tincanConverter;
		private JsonConverter modifierConverter;
		private Dictionary<string, JObject> overlayCache;

		/// <summary>
		/// The reporting overlay is written with single quotes for readability and converted to
		/// double quotes once here, so the text must not contain an apostrophe inside a value.
		/// </summary>
		static StatementRewriter()
		{
			Logger = LoggingFacade.GetLogger(typeof(StatementRewriter));

			reportingOverlay =
@"{
    'knownRegistrationOverlay': {
        'context': {
            'contextActivities': {
                'grouping': [{
                    'id': 'https://torsanor.com/xapi/activities/EngineActivity?courseId=${CourseId}',
                    'objectType': 'Activity'
                }]
            }
        }
    }
}";

			reportingOverlay = reportingOverlay.Replace("'", "\"");
		}

		public StatementRewriter()
		{
			// The overlay cache lives per instance and is a plain Dictionary, so one rewriter
			// should not be shared across threads.
			overlayCache = new Dictionary<string, JObject>();
			tincanConverter = TinCanJsonConverter.GetInstanceForVersion(TinCanVersionHelper.GetLatestVersion(), true);
			modifierConverter = JsonConverterHelper.StrictInstance;
		}

		public V10_Statement ReWriteStatement(V10_Statement statement, ExternalConfiguration config, V10_StatementQueryObject.RewriteMode rewritemode)
		{
			string xApiRegistration = (statement.Context == null) ? null : statement.Context.Registration;
			// Woah, oversimplifications here. We would hope that we are not called with reporting conformance mode
			// unless we are reporting the course, but at the time of writing we haven't looked into this code
			// enough to tell for sure if that's the case. It's possible that overlay.Merge(reportingOverlay, ...) below
			// is what ensures correct behavior. So, to be faithful to the original implementation, we preserve a similarity
			// of the overlaying code by passing an additional boolean for the addReportingOverlay parameter.
			bool addReportingOverlay = rewritemode == V10_StatementQueryObject.RewriteMode.ReportingRewrite;
			// The overlay is looked up before the statement is prepared so that its text can be
			// passed on; a null overlay is passed as an empty string.
			JObject overlay = GetOverlay(xApiRegistration, addReportingOverlay, config);

			V10_Statement workingStmt = PrepareStatement(statement, overlay == null ? "" : overlay.ToString(), addReportingOverlay, config);

// The reporting extension is added only in reporting mode and only when the registration resolves
// to a known external registration; an empty registration skips the lookup.
ExternalRegistrationId reg = String.IsNullOrEmpty(xApiRegistration) ? null : Retrieve.Implementation.GetExtRegistrationIdFromTinCanRegId(xApiRegistration, config);
string courseActivityId;
if (addReportingOverlay && reg != null)
{
	courseActivityId = Retrieve.Implementation.GetTinCanActivityId(reg.GetExternalPackageId(config).GetScormPackageId(config), config);
	AddReportingRewriteExtension(workingStmt, courseActivityId);
}
			var content = TinCanJsonConverter.Instance.SerializeToJSON(workingStmt, false);

			// The overlay is merged at JSON level after serialization, so overlay values replace
			// statement values, including the rewritten ID if the overlay sets one.
			JObject jobj = JObject.Parse((string)content);

			if (overlay != null)
			{
				jobj.Merge(overlay);
			}

			return (V10_Statement)TinCanJsonConverter.Instance.DeserializeJSON(jobj.ToString(), typeof(V10_Statement));
		}

		/// <summary>
		/// The package ID is made versionless before encoding, so every version of a package maps
		/// to the same grouping activity ID.
		/// </summary>
		public static string GetActivityIdForPackage(ExternalPackageId pkg)
		{
			var pkgIdVal = HttpUtility.UrlEncode(pkg.CreateVersionlessCopy().PersistToString(false));

			return ReportingCourseGroupingActivityId.Replace("${CourseId}", pkgIdVal);
		}

		private V10_Statement PrepareStatement(V10_Statement statement, string modifyStatementConfigText, bool addReportingOverlay, ExternalConfiguration cfg)
		{
			// create copy of original statement
			// (cuz original is kept by the service or parent thing that called us and is reused)
			V10_Statement workingStmt = DeepCopy(statement);

			// ensure we have an Extensions collection on context
			EnsureContextExtensionsExist(workingStmt);

			// modify the statement id info per our xapi API spec (record original in extensions and point to new statement id), re-target all internal references to id too
			StatementRewriteInformation rewriteInfo = ReplaceStatementId(workingStmt, addReportingOverlay, cfg);
			// References are re-targeted with the same derivation as the statement ID, so a
			// reference to a statement that was rewritten the same way still points at its
			// rewritten copy.
			ReTarget(workingStmt.Object as StatementRef, rewriteInfo);
			ReTarget(workingStmt.Context.Statement as StatementRef, rewriteInfo);
			if (workingStmt.Object is V10_SubStatement)
			{
				V10_SubStatement sub = (V10_SubStatement)workingStmt.Object;
				ReTarget(sub.Object as StatementRef, rewriteInfo);
				if (sub.Context != null)
				{
					ReTarget(sub.Context.Statement as StatementRef, rewriteInfo);
				}
			}

			// remove references to signing, since we break them by modifying the statement
			UnSign(workingStmt);

			return workingStmt;
		}

		/// <summary>
		/// The copy is made by a JSON round trip, so only what the converter serializes survives
		/// into the copy.
		/// </summary>
		private V10_Statement DeepCopy(V10_Statement statement)
		{
			string serialized = tincanConverter.SerializeToJSON(statement, false);
			V10_Statement copy = (V10_Statement)tincanConverter.DeserializeJSON(serialized, typeof(V10_Statement));
			return copy;
		}

		private void EnsureContextExtensionsExist(V10_Statement statement)
		{
			if (statement.Context == null)
			{
				statement.Context = new Context();
			}
			if (statement.Context.Extensions == null)
			{
				statement.Context.Extensions = new Dictionary<String, object>();
			}
		}

		/// <summary>
		/// The original ID is recorded before the ID is replaced; swapping the two lines would
		/// record the new ID instead.
		/// </summary>
		private StatementRewriteInformation ReplaceStatementId(V10_Statement statement, bool addReportingOverlay, ExternalConfiguration cfg)
		{
			StatementRewriteInformation rewriteInfo = new StatementRewriteInformation();
			rewriteInfo.OriginalStatementRef = new StatementRef(statement.Id);
			rewriteInfo.ReportingRewriteSchemeIdentifier = addReportingOverlay ? "v1" : null;
			rewriteInfo.RewriteSchemeIdentifier = cfg.Settings.XapiRewriteStatementSchemeId;
			// An empty configured scheme ID is treated as null, so it adds nothing to the derived
			// ID and is omitted from the recorded info.
			if (String.IsNullOrEmpty(rewriteInfo.RewriteSchemeIdentifier))
			{
				rewriteInfo.RewriteSchemeIdentifier = null;
			}

			// Dictionary.Add throws if this extension key is already present, so a statement that
			// already carries it fails here.
			statement.Context.Extensions.Add(extensionStatementRewrite, rewriteInfo);
			statement.Id = GenerateNewId(statement.Id, rewriteInfo);

			return rewriteInfo;
		}

		private void AddReportingRewriteExtension(V10_Statement statement, string xapiActivityId)
		{
			TinCanActivity statementObject = statement.Object as TinCanActivity;

			//Something has gone very wrong if this is not an activity
			if (statementObject != null)
			{
				// The statement is course level only when its object ID exactly matches the course
				// activity ID; Equals is case-sensitive.
				bool isCourseLevel = statementObject.Id.Equals(xapiActivityId);

				ReportingRewriteInformation migrationInformation = new ReportingRewriteInformation();
				migrationInformation.CourseLevel = isCourseLevel;
				
				statement.Context.Extensions.Add(reportingExtensionStatementRewrite, migrationInformation);
			}
		}

		private void ReTarget(StatementRef statementRef, StatementRewriteInformation rewriteInfo)
		{
			if (statementRef != null)
			{
				statementRef.Id = GenerateNewId(statementRef.Id, rewriteInfo);
			}
		}

		private void UnSign(V10_Statement statement)
		{
			if (statement.Attachments != null)
			{
				foreach (Attachment attachment in statement.Attachments)
				{
					//RSP-15236 We shouldn't be rewriting original signatures. That's the whole point.
					if (attachment.UsageType == attachmentUsageSignature)
					{
						// Only the signature usage type is renamed; the attachment itself is left
						// as it is, because the rewrite changes the statement and the original
						// signature would no longer match it.
						attachment.UsageType = attachmentUsageOriginalSignature;
					}
				}
			}
		}

		private string GenerateNewId(string oldId, StatementRewriteInformation rewriteInfo)
		{
			// The derived ID depends on the old ID, the reporting scheme and the configured
			// scheme, so the same input always yields the same new ID, while the reporting and
			// normal modes yield different IDs.
			string extraData = (rewriteInfo.ReportingRewriteSchemeIdentifier ?? "")+extensionStatementRewrite + (rewriteInfo.RewriteSchemeIdentifier ?? "");
			string newId = UuidUtility.Create(oldId, extraData);
			Logger.DebugFormat("rewrote statement ID: {0} => {1} ({2})", oldId, newId, extraData);
			return newId;
		}

		private JObject GetOverlay(string xApiRegistration, bool addReportingOverlay, ExternalConfiguration config)
		{
			// The cache key includes the rewrite mode, so overlays with and without the reporting
			// grouping are cached separately for each registration or tenant.
			string key = GetCacheKey(xApiRegistration, config) + (addReportingOverlay ? "|reporting|" : "|normal|");
			if (!overlayCache.ContainsKey(key))
			{
				overlayCache[key] = DoGetOverlay(xApiRegistration, addReportingOverlay, config);
			}
			return overlayCache[key];
		}

		private string GetCacheKey(string xApiRegId, ExternalConfiguration config)
		{
			// The key prefixes keep a registration ID from clashing with a tenant name.
			return (!String.IsNullOrEmpty(xApiRegId)) ? "|xApiReg|" + xApiRegId : "|tenant|" + config.EngineTenantName;
		}

		private JObject DoGetOverlay(string xApiRegistration, bool addReportingOverlay, ExternalConfiguration config)
		{
			// retrieve possibly existing registration settings for overlay info
			ExternalRegistrationId reg = String.IsNullOrEmpty(xApiRegistration) ? null : Retrieve.Implementation.GetExtRegistrationIdFromTinCanRegId(xApiRegistration, config);

			// pick which config property to use based on reg or fallback to global/tenant settings
			IRegistrationSettings settings = (reg == null) ? config.Settings : reg.GetSettings(config);

			return GetOverlayForSettings(settings, config, addReportingOverlay, reg);
		}

		private JObject GetOverlayForSettings(IRegistrationSettings settings, ExternalConfiguration config, bool addReportingOverlay, ExternalRegistrationId reg)
		{
			// get overlay template from config
			JObject configOverlay = settings.XapiRewriteStatementModifier;

			StatementModifier modifiers = new StatementModifier();

			// In the event that this is for reporting conformance we need to add the activity grouping information. In the past we had
			// only a single rewrite mode and the functionality would be overwritten by this data in cases where reporting conformance
			// was being requested. Now we will set reporting conformance metadata, and it will either be overwritten as before or merged.
			if (addReportingOverlay)
			{
				var reportingOverlayStr = reportingOverlay;
				if (reg != null)
					reportingOverlayStr = reportingOverlayStr.Replace(ReportingCourseGroupingActivityId, GetActivityIdForPackage(reg.GetExternalPackageId(config)));
				JObject reportingForCourse = JObject.Parse(reportingOverlayStr);
				if (null == configOverlay)
					configOverlay = reportingForCourse;
				else
					configOverlay.Merge(reportingForCourse);
			}

			if (configOverlay != null)
			{
				// The strict converter is used here, so an overlay with unexpected properties
				// fails to deserialize.
				modifiers = (StatementModifier)modifierConverter.DeserializeJSON(configOverlay.ToString(), typeof(StatementModifier));
			}

			// base overlay for all statements...
			JObject retObj = modifiers.Overlay;

			// ...merge in specific overlay information for known registrations
			if (reg != null)
			{
				// The known-registration overlay is used only when the statement's registration
				// resolved; with no base overlay it is returned as it is, without a copy.
				if (retObj == null)
				{
					retObj = modifiers.KnownRegistrationOverlay;
				}
				else if (modifiers.KnownRegistrationOverlay != null)
				{
					retObj.Merge(modifiers.KnownRegistrationOverlay);
				}
			}

			return retObj;
		}
	}

	/// <summary>
	/// Stored in the statement's context extensions under the reporting rewrite key.
	/// </summary>
	public class ReportingRewriteInformation
	{
		public bool CourseLevel { get; set; }
	}

	/// <summary>
	/// Stored in the statement's context extensions under the rewrite key, recording the original
	/// ID and the schemes that shaped the new one.
	/// </summary>
	public class StatementRewriteInformation
	{
		public StatementRef OriginalStatementRef { get; set; }
		public string RewriteSchemeIdentifier { get; set; }
		public string ReportingRewriteSchemeIdentifier { get; set; }
	}

	public class StatementModifier
	{
		public JObject Overlay { get; set; }
		public JObject KnownRegistrationOverlay { get; set; }
	}
}
