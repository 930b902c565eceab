/*
 * Derives the registration, package and learner for one statement under one filter.
 * RelevantActivity picks the matching activity and RelevantActorMatch runs the actor regex. From
 * those regex matches ReplacementTokens builds a token table. BuildId fills an ID template with
 * the tokens, may exchange the result through a callback URL, and may hash it. Lazy values are
 * cached per instance. The callback ID cache is static and shared by all mappers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.Engine.Plugins.ContentConnector.OnDemandRegistrationsXapi
{
	/// <summary>
	/// This class assumes all properties/fields/members are immutable after construction.
	/// Once a given member is accessed (i.e. lazy loaded or not) the value is assumed
	/// to remain fixed over the lifetime of this object.
	/// </summary>
    public class StatementMapper
    {
		/// <summary>
		/// A cached callback answer. Expiry is in seconds since the epoch.
		/// </summary>
		public class IdCacheEntry
        {
			public string Id { get; set; }
			public long Expiry { get; set; }
        }

		private TCAPIContext context;
		private StatementFilter filter;
		private V10_Statement statement;

		private TinCanActivity relevantActivity;
		private Dictionary<string, string> replacementTokens;
		private Match relevantActorMatch;

		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(StatementMapper));
		/// <summary>
		/// Stands in for any regex that was not configured, so a whole value can still become a
		/// token.
		/// </summary>
		private static Regex matchAnythingExpression;
		/// <summary>
		/// Shared by every mapper. Keys combine the callback URL, ID type and generated text.
		/// </summary>
		private static ICache<string, IdCacheEntry> idCache;
		public bool RollupStatement
        {
			get;
			private set;
        }

		static StatementMapper()
        {
			matchAnythingExpression = new Regex(".*");
			idCache = new SizeTriggeredResetCache<string, IdCacheEntry>(1000, 3600000);
		}

		/// <param name="filter">Will ensure the statement matches all filter conditions</param>
		/// <param name="statement">xAPI statement from which mapping values are extracted</param>
        public StatementMapper(TCAPIContext context, StatementFilter filter, StatementDisposition statement)
        {
			this.context = context;
			this.filter = filter;
			this.statement = statement.Statement;
			// Fixed at construction from the filter's NoRollup flag.
			this.RollupStatement = !filter.Activity.NoRollup;
		}
		
		/// <summary>
		/// Returns null when no activity matches, or when the actor is missing or its match failed.
		/// Otherwise it fills the registration template and parses the result into the engine's
		/// registration ID object.
		/// </summary>
		public virtual ExternalRegistrationId Registration
        {
			get
			{
				TinCanActivity activity = this.RelevantActivity;

				if(activity == null)
                {
					return null;
                }

				if(this.RelevantActorMatch == null || !this.RelevantActorMatch.Success)
                {
					return null;
                }

				// With the default template "${ActivityId}|${Actor}", activity "act-1" and account
				// actor "bob@home" fill to "act-1|bob@home". That text is then hashed, because the
				// defaults set ShouldHashId.
				string generatedId = BuildId(filter.Ids == null ? null : filter.Ids.Registration, IdType.registration);
				ExternalRegistrationId regId = Implementation.GetExternalRegistrationIdObject();
				regId.ParseFromString(generatedId);

				return regId;
			}
        }

		/// <summary>
		/// Caches the actor match. A null result (no actor, or no usable identifier) is worked out
		/// again on each read.
		/// </summary>
		public virtual Match RelevantActorMatch
        {
			get
            {
				if(this.relevantActorMatch == null)
                {
					this.relevantActorMatch = this.GetActorMatch(statement.Actor);
				}

				return this.relevantActorMatch;
            }
        }

		/// <summary>
		/// Assumes RelevantActivity is not null. This holds here because MapOneStatement reads this
		/// property only after Registration succeeded.
		/// </summary>
		public virtual StatementDispositionPackageInfo PackageInfo
        {
			get
            {
				string generatedId = BuildId(filter.Ids == null ? null : filter.Ids.Course, IdType.course);
				ExternalPackageId packageId = Implementation.GetExternalPackageIdObject();
				packageId.ParseFromString(generatedId);

				StatementDispositionPackageInfo info = new StatementDispositionPackageInfo();				
				info.ExternalId = packageId;
				info.ActivityId = this.RelevantActivity.Id;
				// Uses the field directly; the RelevantActivity read one line above has already
				// filled it.
				info.Title = GetTitleFromActivity(relevantActivity);

				return info;
            }
        }

		public virtual ScormContentPlayer.Logic.Learner Learner
        {
			get
            {
				string generatedId = BuildId(filter.Ids == null ? null : filter.Ids.Learner, IdType.learner);
				// A learner with no name in the statement gets an empty name.
				string name = statement.Actor.Name ?? "";
				return new ScormContentPlayer.Logic.Learner(generatedId, name, "");
            }
        }

		/// <summary>
		/// The statement's object is tried first. If it fails, and OnlyMatchObject is not set,
		/// every activity in the statement is tried and the last match found is kept.
		/// </summary>
		protected virtual TinCanActivity RelevantActivity
        {
			get
            {
				if(this.relevantActivity == null)
                {
					TinCanActivity statementObject = statement.Object as TinCanActivity;

					if(this.IsActivityMatch(statementObject))
                    {
						relevantActivity = statementObject;
                    }
					else if(!filter.Activity.OnlyMatchObject)
                    {
						var activities = statement.GetActivities();

						foreach(TinCanActivity activity in activities.Values)
                        {
							if(this.IsActivityMatch(activity))
                            {
								relevantActivity = activity;
                            }
                        }
                    }
                }

				return this.relevantActivity;
            }
        }

		/// <summary>
		/// Built once per mapper. It maps each "${Name}" to its matched text, and BuildId replaces
		/// those tokens in the template.
		/// </summary>
		private Dictionary<string, string> ReplacementTokens
        {
			get
            {
				if (this.replacementTokens == null)
				{
					replacementTokens = new Dictionary<string, string>();

					replacementTokens.Add("${TenantName}", context.ExternalConfiguration.EngineTenantName);
					replacementTokens.Add("${TenantId}", context.ExternalConfiguration.EngineTenant.Id.ToString());

					// Actor tokens are added only when the actor match succeeded.
					AddMatchTokens(replacementTokens, this.RelevantActorMatch, "Actor");

					var typeFilter = filter.Activity.ActivityType == null ? matchAnythingExpression : filter.Activity.ActivityType.Expression;
					
					// ActivityType tokens exist only when the filter has a type regex and the
					// activity actually declares a type. A template that uses them without both
					// stays unreplaced.
					if(filter.Activity.ActivityType != null && this.RelevantActivity.Definition != null && this.RelevantActivity.Definition.Type != null)
                    {
						AddMatchTokens(replacementTokens, typeFilter.Match(this.RelevantActivity.Definition.Type), "ActivityType");
                    }

					var idFilter = filter.Activity.ActivityId == null ? matchAnythingExpression : filter.Activity.ActivityId.Expression;

					// With no ActivityId regex, ".*" matches the whole ID, so ${ActivityId} is
					// always present.
					AddMatchTokens(replacementTokens, idFilter.Match(this.RelevantActivity.Id), "ActivityId");

					LogReplacementTokens(replacementTokens);
				}

				return this.replacementTokens;
			}
        }

		private static void LogReplacementTokens(Dictionary<string, string> tokens)
        {
			if(!Logger.IsDebugEnabled)
            {
				return;
            }

			StringBuilder builder = new StringBuilder();

			foreach(string key in tokens.Keys)
            {
				if(builder.Length > 0)
                {
					builder.Append(", ");
                }

				builder.Append(key + ":" + tokens[key]);
			}

			Logger.Debug("Replacement tokens:" + builder.ToString());
		}

		/// <param name="match">Any .NET match object</param>
		/// <param name="tokenName">Name to identify the match within the format string, will be wrapped in {}</param>
		private static void AddMatchTokens(Dictionary<string, string> tokens, Match match, string tokenName)
        {
			// Adds the whole match plus one token per capture group, numbered from 1. For example,
			// "^(.*)@(.*)$" on "bob@home" gives ${Actor}="bob@home", ${Actor_1}="bob" and
			// ${Actor_2}="home". Each tokenName is added once per table, so Dictionary.Add meets
			// no duplicate keys.
			if(match != null && match.Success)
            {
				tokens.Add(WrapToken(tokenName), match.Value);

				int count = match.Groups.Count;

				for(int i = 1; i < count; ++i)
                {
					tokens.Add(WrapToken(tokenName + "_" + i), match.Groups[i].Value);
                }
            }
        }

		/// <summary>
		/// Without a definition, it uses a hashed default template for the ID kind. The result goes
		/// through token replacement, then the optional callback, then optional hashing.
		/// </summary>
		private string BuildId(IdDefinition definition, IdType idType)
        {
			if(definition == null)
            {
				definition = new IdDefinition();
				definition.ShouldHashId = true;

				// Setup the defaults
				if(idType == IdType.learner)
				{
					definition.IdTemplate = WrapToken("Actor");
				}
				else if(idType == IdType.course)
				{
					definition.IdTemplate = WrapToken("ActivityId");
				}
				else if(idType == IdType.registration)
				{
					definition.IdTemplate = WrapToken("ActivityId") + "|" + WrapToken("Actor");
				}
				else
				{
					throw new InvalidOperationException("Unexpected IdType: " + idType);
				}

			}

			string id = definition.IdTemplate;

			foreach (string key in ReplacementTokens.Keys)
			{
				// Plain text replacement. Because each key ends with "}", replacing ${Actor}
				// leaves ${Actor_1} intact. Tokens with no value stay literally in the ID.
				id = id.Replace(key, ReplacementTokens[key]);
			}

			Logger.DebugFormat("Assigned {0} ID: {1} based on template: {2}", idType, id, definition.IdTemplate);

			// The callback receives the unhashed text. A fetched ID is still hashed afterwards
			// when ShouldHashId is set.
			id = this.FetchId(id, definition, idType);

			if(!definition.ShouldHashId)
            {
				return id;
            }

			return this.HashId(id);
		}

		/// <summary>
		/// Without a CallbackUrl, the generated text is the ID. Otherwise the callback's answer is
		/// reused until its expiry, then fetched again and cached.
		/// </summary>
		private string FetchId(string generatedId, IdDefinition definition, IdType idType)
		{
			if(string.IsNullOrEmpty(definition.CallbackUrl))
            {
				return generatedId;
            }

			// The callback address and ID type are part of the key so the same generated text for
			// different callbacks, or for course and learner, is looked up separately.
			string cacheKey = definition.CallbackUrl + "|" + idType.ToString() + "|" + generatedId;

			// Try to fetch the cache
			IdCacheEntry entry = idCache[cacheKey];

			// The comparison is strict. For example, fetched at 1000s with ExpiresInSeconds 60,
			// the entry is reused until 1060s. With 0, the expiry equals the fetch time, so the
			// next lookup misses.
			if(entry != null && entry.Expiry > DateUtil.MillisecondsSinceEpoch/1000)
            {
				Logger.DebugFormat("Using cached ID {0} for generated {1} ID {2}", entry.Id, idType, generatedId);
				return entry.Id;
            }

			// Cache entry expired, (or hard coded to never cache), fetch the fresh ID
			HttpRequestParameters request = new HttpRequestParameters(new Uri(definition.CallbackUrl), true);
			IdRequest body = new IdRequest();
			body.idType = idType;
			body.generated = generatedId;

			request.ContentType = "application/json";
			request.Body = Encoding.UTF8.GetBytes(JsonConverterHelper.DefaultInstance.SerializeToJSON(body));
			request.Method = "POST";

			// Adds the configured webhook headers for this call kind to the outgoing request.
			ScormContentPlayer.Logic.HttpUtilities.AddWebHookHeaders(context.ExternalConfiguration, request, WebHookType.OnDemandRegistrationId);


			HttpRequestBasicResponse response = ScormContentPlayer.Logic.HttpUtilities.MakeLoggedRequest(request, Logger);

			// The response body is read as JSON into IdResponse; its Id becomes the returned ID.
			IdResponse idResponse = (IdResponse)JsonConverterHelper.DefaultInstance.DeserializeJSON(response.BodyString, typeof(IdResponse));

			//  Cache the entry
			entry = new IdCacheEntry();
			entry.Id = idResponse.Id;
			entry.Expiry = idResponse.ExpiresInSeconds + DateUtil.MillisecondsSinceEpoch / 1000;

			idCache[cacheKey] = entry;

			Logger.DebugFormat("Using fetched ID {0} for generated {1} ID {2}", entry.Id, idType, generatedId);

			return entry.Id;
		}

		private static string WrapToken(string innerToken)
        {
			return "${" + innerToken + "}";
        }

		/// <summary>
		/// Prefers the best-language name, falls back to the description, and otherwise returns an
		/// empty string.
		/// </summary>
		private static string GetTitleFromActivity(TinCanActivity activity)
        {
			if(activity.Definition != null)
            {
				if(activity.Definition.Name != null)
                {
					LangString title = activity.Definition.Name.GetBestLanguageMatch((string)null, true);
					return title.Text;
                }
				else if(activity.Definition.Description != null)
                {
					return activity.Definition.Description.GetBestLanguageMatch((string)null, true).Text;
                }
            }

			return "";
        }

		/// <summary>
		/// An absent criterion counts as matched. A type regex fails an activity that has no
		/// definition or no type.
		/// </summary>
		private bool IsActivityMatch(TinCanActivity act)
        {
			if(act == null)
            {
				return false;
            }

			bool idMatch = true;
			bool typeMatch = true;

			if(this.filter.Activity.ActivityId != null)
            {
				idMatch = this.filter.Activity.ActivityId.Expression.IsMatch(act.Id);
			}

			if(this.filter.Activity.ActivityType != null)
            {
				if(act.Definition != null)
                {
					typeMatch = act.Definition.Type != null && this.filter.Activity.ActivityType.Expression.IsMatch(act.Definition.Type);

                }
				else
                {
					typeMatch = false;
                }
			}

			Logger.DebugFormat("Considering activity {0}, ID match: {1}, type match: {2} for filter: {3}",
				JsonConverterHelper.DefaultInstance.SerializeToJSON(act), idMatch, typeMatch,
				JsonConverterHelper.DefaultInstance.SerializeToJSON(this.filter.Activity));

			if(!idMatch)
            {
				return false;
            }

			return typeMatch;
        }

		/// <summary>
		/// Only the first identifier present is tested, in this order: account, mbox, mbox SHA-1,
		/// OpenID. If the filter sets regexes but none for that identifier kind, DoMatch returns
		/// null and no registration is made.
		/// </summary>
		private Match GetActorMatch(Actor act)
        {
			if(act == null)
            {
				return null;
            }

			ActorFilter actorFilter = this.filter.Actor == null ? new ActorFilter() : this.filter.Actor;
			bool matchAnything = false;

			// If no actor filters, match anything
			if(actorFilter.Account == null && actorFilter.Mbox == null && actorFilter.MboxSHA1 == null && actorFilter.OpenId == null)
            {
				matchAnything = true;
            }

			if(act.Account != null)
            {
				return this.DoMatch(actorFilter.Account, matchAnything, GetAgentAccountString(act.Account));
            }
			else if(!string.IsNullOrEmpty(act.Mbox))
            {
				return this.DoMatch(actorFilter.Mbox, matchAnything, act.Mbox);
            }
			else if(!string.IsNullOrEmpty(act.Mbox_sha1sum))
            {
				return this.DoMatch(actorFilter.MboxSHA1, matchAnything, act.Mbox_sha1sum);
            }
			else if(!string.IsNullOrEmpty(act.Openid))
            {
				return this.DoMatch(actorFilter.OpenId, matchAnything, act.Openid);
            }

			// No actor id data
			return null;
        }

		/// <summary>
		/// With no actor regexes configured, any string matches in full. Otherwise a missing regex
		/// for this identifier kind yields null.
		/// </summary>
		private Match DoMatch(RegExFilter filterRegex, bool matchAnything, string testString)
        {
			if(matchAnything)
            {
				return matchAnythingExpression.Match(testString);
			}

			if(filterRegex == null)
            {
				return null;
            }

			Match match = filterRegex.Expression.Match(testString);

			Logger.DebugFormat("Considering actor string {0}, match: {1}, for expression: {2}",
				testString, match.Success, filterRegex.Pattern);

			return match;
		}
		
		/// <summary>
		/// The account name and home page are joined as name@homepage, and that string is what the
		/// Account regex tests.
		/// </summary>
		private string GetAgentAccountString(AgentAccount account)
        {
			return account.Name + "@" + account.HomePage;
        }

		/// <summary>
		/// Takes a SHA-1 hash of the ID text and returns it as URL-safe base64.
		/// </summary>
		protected virtual string HashId(string longId)
        {
			byte[] hash = EncryptUtils.GetSha1Hash(longId);
			return HttpUtilities.Base64UrlEncode(hash);
		}
    }
}
