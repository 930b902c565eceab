/*
 * Runs an xAPI statement query through the TinCan layer and maps each returned statement into the
 * API model types. GetInitialStatementQueryObject builds a query for the latest xAPI version with
 * related activities and agents turned on. GetStatements adjusts a query for either a continuation
 * token or a since/until window, runs it through a context built from the configuration, and
 * converts the results. BuildStatementSchema is the root of a tree of private mappers. The leaf
 * mappers return null for null input, while BuildStatementSchema throws, and SetObject recurses
 * back into BuildStatementSchema for sub-statements.
 */
using System;
using System.Collections.Generic;
using NodaTime;
using TorsaNor.Engine.api.util;
using API = TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Interactions.Cmi;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.Engine.api.implementation
{
	public class XapiStatementsHelper
	{
		/// <summary>
		/// With a continuation token, the limit becomes ApiResultLimit and since/until are
		/// rejected. Without one, each supplied bound also replaces the limit with ApiResultLimit.
		/// The caller's limit therefore survives only when neither a token nor a bound is given.
		/// </summary>
		public static API.XapiStatementResult GetStatements(ExternalConfiguration configuration, StatementQueryObject sqo, ZonedDateTime? since, ZonedDateTime? until, string more)
		{
			API.XapiStatementResult result = new API.XapiStatementResult();
			result.Statements = new List<API.XapiStatement>();

			if(!string.IsNullOrEmpty(more))
			{
				//use default limit value.
				sqo.ContinueToken = more;
				// The token and limit are written before the since/until check, so a rejected
				// request still leaves the passed query object changed. The cast throws
				// InvalidCastException if the settings object does not implement ISystemSettings.
				sqo.Limit = ((ISystemSettings)configuration.Settings).ApiResultLimit;
				if (since != null || until != null)
				{
					throw new InvalidArgumentException("'since' and 'until' are invalid when 'more' is specified.");
				}
			}
			else
			{
				if(since != null)
				{
					sqo.Limit = ((ISystemSettings)configuration.Settings).ApiResultLimit;
					sqo.Since = SwaggerDateHelper.GetNativeDateTimeUtc(since);
				}
				if (until != null)
				{
					sqo.Limit = ((ISystemSettings)configuration.Settings).ApiResultLimit;
					sqo.Until = SwaggerDateHelper.GetNativeDateTimeUtc(until);
				}
			}

			TCAPIContext context = Implementation.TinCanBuildContext(configuration, true);

			// The context built above supplies the TinCanImplementation that runs the query.
			StatementsResult response = context.TinCanImplementation.GetStatements(context, sqo);

			foreach (Statement statement in response.Statements)
			{
				// Every returned statement must be a V10_Statement, or this cast throws.
				result.Statements.Add(BuildStatementSchema((V10_Statement)statement));
			}
			// The store's continuation token is returned as More; passing it back as 'more'
			// fetches the next page.
			result.More = response.__ContinueToken;
			return result;
		}

		public static V10_StatementQueryObject GetInitialStatementQueryObject(ExternalConfiguration configuration)
		{
			// The cast assumes Create returns a V10_StatementQueryObject for the latest version.
			V10_StatementQueryObject sqo = (V10_StatementQueryObject)StatementQueryObject.Create(TinCanVersionHelper.GetLatestVersion());
			sqo.RelatedActivities = true;
			sqo.RelatedAgents = true;
			// This limit only takes effect if GetStatements later receives no 'since', 'until' or
			// 'more', since each of those overwrites it with ApiResultLimit.
			sqo.Limit = ((ISystemSettings)configuration.Settings).ApiResultLimitSinceNotSpecified;
			return sqo;
		}

		/// <summary>
		/// Unlike the other mappers, this throws on null instead of returning null. It is also
		/// reached through SetObject for sub-statements.
		/// </summary>
		private static API.XapiStatement BuildStatementSchema(V10_Statement src)
		{
			if(src == null)
			{
				throw new ArgumentException("src (V10_Statement)");
			}
			API.XapiStatement result = new API.XapiStatement();

			result.Attachments = ConvertAttachments(src.Attachments);
			result.Context = ConvertContext(src.Context);
			result.Id = src.Id;
			result.Actor = ConvertActor(src.Actor);
			result.Verb = ConvertVerb(src.Verb);
			result.Authority = ConvertActor(src.Authority);
			// SetObject fills exactly one of the four Object* properties, chosen by the target's
			// ObjectType.
			SetObject(result, src.Object);
			result.Result = ConvertResult(src.Result);
			result.Timestamp = ConvertTimestamp(src.Timestamp);
			result.Stored = ConvertTimestamp(src.Stored);
			return result;
		}

		private static API.XapiResult ConvertResult(Result src)
		{
			if (src == null)
			{
				return null;
			}

			// The Extensions cast requires the source object to actually be a Dictionary<string,
			// object>, or it throws; the same applies to the other dictionary casts below.
			return new API.XapiResult
			{
				Completion = NullableBoolean.ConvertToNative(src.Completion),
				Duration = src.Duration,
				Extensions = (src.Extensions != null) ? (Dictionary<string, object>)src.Extensions : null,
				Response = src.Response,
				Score = ConvertScore(src.Score),
				Success = NullableBoolean.ConvertToNative(src.Success)
			};
		}

		private static API.XapiScore ConvertScore(Score src)
		{
			if(src == null)
			{
				return null;
			}
			return new API.XapiScore
			{
				Max = NullableDouble.ConvertToNative(src.Max),
				Min = NullableDouble.ConvertToNative(src.Min),
				Raw = NullableDouble.ConvertToNative(src.Raw),
				Scaled = NullableDouble.ConvertToNative(src.Scaled)
			};
		}

		private static ZonedDateTime? ConvertTimestamp(NullableDateTime src)
		{
			if(src == null)
			{
				return null;
			}
			// A non-null wrapper is unwrapped through Value before it is converted to the API date
			// type.
			return SwaggerDateHelper.GetApiDateTimeFromLocal(src.Value);
		}

		private static API.XapiVerb ConvertVerb(Verb src)
		{
			if(src == null)
			{
				return null;
			}
			return new API.XapiVerb
			{
				Id = src.Id,
				Display = (src.Display != null) ? (Dictionary<string, string>)src.Display : null
			};
		}

		private static API.XapiAgentGroup ConvertActor(TorsaNor.ScormContentPlayer.Logic.TinCan.Actor src)
		{
			if (src == null)
			{
				return null;
			}

			API.XapiAgentGroup result = new API.XapiAgentGroup();
			UpdateAgentSchema(result, src);

			// Group members are filled only through UpdateAgentSchema, so their own Member lists
			// stay null and the output is one level deep.
			TorsaNor.ScormContentPlayer.Logic.TinCan.Group group = src as TorsaNor.ScormContentPlayer.Logic.TinCan.Group;
			if (group != null)
			{
				result.Member = new List<API.XapiAgentGroup>();
				foreach (TorsaNor.ScormContentPlayer.Logic.TinCan.Actor actor in group.Member)
				{
					API.XapiAgentGroup schema = new API.XapiAgentGroup();
					UpdateAgentSchema(schema, actor);
					result.Member.Add(schema);
				}
			}
			return result;
		}

		private static void UpdateAgentSchema(API.XapiAgentGroup result, TorsaNor.ScormContentPlayer.Logic.TinCan.Actor src)
		{
			if(src == null)
			{
				return;
			}
			result.Mbox = src.Mbox;
			result.MboxSha1sum = src.Mbox_sha1sum;
			result.Name = src.Name;
			// The target property is named by string, so the text must keep matching the model's
			// ObjectType property.
			EnumUtilities.SetEnum(result, "ObjectType", src.ObjectType);
			result.Openid = src.Openid;
			// Account stays null unless the source actor has one.
			if(src.Account != null)
			{
				result.Account = new API.XapiAccount();
				result.Account.HomePage = src.Account.HomePage;
				result.Account.Name = src.Account.Name;
			}
		}

		private static void SetObject(API.XapiStatement result, StatementTarget src)
		{
			if(src == null)
			{
				return;
			}
			// Dispatch compares ObjectType strings. Agents and groups share ConvertActor, which
			// adds members only for groups, and any other type throws InvalidOperationException.
			if(src.ObjectType == TinCanActivity.OBJECT_TYPE)
			{
				result.ObjectActivity = ConvertActivity((TinCanActivity)src);
			}
			else if(src.ObjectType == TorsaNor.ScormContentPlayer.Logic.TinCan.Actor.OBJECT_TYPE || src.ObjectType == TorsaNor.ScormContentPlayer.Logic.TinCan.Group.OBJECT_TYPE)
			{
				result.ObjectAgentGroup = ConvertActor((TorsaNor.ScormContentPlayer.Logic.TinCan.Actor)src);
			}
			else if(src.ObjectType == StatementRef.OBJECT_TYPE)
			{
				result.ObjectStatementReference = ConvertStatementRef((StatementRef)src);
			}
			else if(src.ObjectType == V10_SubStatement.OBJECT_TYPE)
			{
				// The sub-statement is cast to V10_Statement and sent through
				// BuildStatementSchema, giving a recursive mapping.
				result.ObjectSubStatement = BuildStatementSchema((V10_Statement)src);
			}
			else
			{
				throw new System.InvalidOperationException("Unexpected statement target object type: " + src.ObjectType);
			}
		}

		private static API.XapiStatementReference ConvertStatementRef(StatementRef src)
		{
			if(src == null)
			{
				return null;
			}
			// ObjectType comes from the StatementRef constant, not from the source instance.
			return new API.XapiStatementReference
			{
				Id = src.Id,
				ObjectType = StatementRef.OBJECT_TYPE
			};
		}

		private static API.XapiActivity ConvertActivity(TinCanActivity src)
		{
			if(src == null)
			{
				return null;
			}
			return new API.XapiActivity
			{
				Id = src.Id,
				ObjectType = src.ObjectType,
				Definition = ConvertActivityDefinition(src.Definition)
			};
		}

		private static API.XapiActivityDefinition ConvertActivityDefinition(ActivityDefinition src)
		{
			if(src == null)
			{
				return null;
			}
			API.XapiActivityDefinition result = new API.XapiActivityDefinition();

			result.Extensions = src.Extensions;
			result.Description = (src.Description != null) ? (Dictionary<string, string>)src.Description : null;
			result.InteractionType = src.InteractionType;
			result.MoreInfo = src.MoreInfo;
			result.Name = (src.Name != null) ? (Dictionary<string, string>)src.Name : null;
			result.Type = src.Type;

			// Only InteractionDefinition sources carry the interaction fields; for plain activity
			// definitions, Choices, Scale, Source, Steps, Target and CorrectResponsesPattern stay
			// null.
			InteractionDefinition cmiSrc = src as InteractionDefinition;
			if(cmiSrc != null)
			{
				result.Choices = ConvertInteractionComponents(cmiSrc.Choices);
				result.CorrectResponsesPattern = cmiSrc.CorrectResponsesPattern;
				result.Scale = ConvertInteractionComponents(cmiSrc.Scale);
				result.Source = ConvertInteractionComponents(cmiSrc.Source);
				result.Steps = ConvertInteractionComponents(cmiSrc.Steps);
				result.Target = ConvertInteractionComponents(cmiSrc.Target);
			}

			return result;
		}

		private static List<API.XapiInteractionComponent> ConvertInteractionComponents(List<InteractionComponent> srcList)
		{
			if(srcList == null)
			{
				return null;
			}
			// A null source list gives a null result, while an empty one gives an empty list, so
			// the two cases stay distinct in the output.
			List<API.XapiInteractionComponent> result = new List<API.XapiInteractionComponent>();
			foreach (InteractionComponent src in srcList)
			{
				API.XapiInteractionComponent component = new API.XapiInteractionComponent();
				component.Id = src.Id;
				component.Description = (src.Description != null) ? (Dictionary<string, string>)src.Description : null;
				result.Add(component);
			}
			return result;
		}

		private static List<API.XapiAttachment> ConvertAttachments(IEnumerable<Attachment> src)
		{
			if(src == null)
			{
				return null;
			}
			List<API.XapiAttachment> result = new List<API.XapiAttachment>();

			foreach (Attachment attachment in src)
			{
				API.XapiAttachment schema = new API.XapiAttachment();
				schema.ContentType = attachment.ContentType;
				schema.Description = (attachment.Description != null) ? (Dictionary<string, string>)attachment.Description : null;
				schema.Display = (attachment.Display != null) ? (Dictionary<string, string>)attachment.Display : null;
				schema.FileUrl = attachment.FileUrl;
				schema.Length = attachment.Length;
				schema.Sha2 = attachment.Sha2;
				schema.UsageType = attachment.UsageType;
				result.Add(schema);
			}

			return result;
		}

		private static API.XapiContext ConvertContext(Context src)
		{
			if (src == null)
			{
				return null;
			}

			return new API.XapiContext
			{
				ContextActivities = ConvertContextActivities((V10_ContextActivities)src.ContextActivities),
				Extensions = (src.Extensions != null) ? (Dictionary<string, object>)src.Extensions : null,
				Instructor = ConvertActor(src.Instructor),
				Language = src.Language,
				Platform = src.Platform,
				Registration = src.Registration,
				Revision = src.Revision,
				Statement = ConvertStatementRef((StatementRef)src.Statement),
				Team = ConvertActor(src.Team)
			};
		}

		private static API.XapiContextActivity ConvertContextActivities(V10_ContextActivities src)
		{
			if(src == null)
			{
				return null;
			}
			return new API.XapiContextActivity
			{
				Category = ConvertActivityList(src.GetCategoryActivities()),
				Grouping = ConvertActivityList(src.GetGroupingActivities()),
				Other = ConvertActivityList(src.GetOtherActivities()),
				Parent = ConvertActivityList(src.GetParentActivities())
			};
		}

		private static List<API.XapiActivity> ConvertActivityList(TinCanActivity[] src)
		{
			if(src == null)
			{
				return null;
			}
			List<API.XapiActivity> result = new List<API.XapiActivity>();
			foreach (TinCanActivity activity in src)
			{
				// ConvertActivity returns null for a null element, so null entries in the array
				// become null entries in the list.
				result.Add(ConvertActivity(activity));
			}
			return result;
		}
	}
}
