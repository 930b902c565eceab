using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.OAuth;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Documents;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Json;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using OAuthMessage = TorsaNor.ScormContentPlayer.Logic.OAuth.Message;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
	public class TCAPIProcessor : TCAPIProcessorBase
	{
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (TCAPIProcessor));
		private string[] METHODS = new[] {
			METHOD_CONTENT, METHOD_STATEMENTS, METHOD_ACTIVITIES, METHOD_ACTIVITIES_STATE, METHOD_ACTIVITIES_PROFILE, METHOD_ACTORS,
			METHOD_ACTORS_PROFILE, METHOD_EXTENDED, "OAuth/initiate", "OAuth/token", "OAuth/authorize"
		};

		private static string METHOD_ACTORS = "actors";
		private static string METHOD_ACTORS_PROFILE = "actors/profile";
		private string[] UNPROTECTED_METHODS = new[] {METHOD_CONTENT};
		private string version;

		private static JsonConverter _converter;

		protected override JsonConverter Converter
		{
			get { return _converter ?? (_converter = TinCanJsonConverter.StrictInstance); }
		}

		private TCAPIContext context;


		protected override void doProcessRequest(string requestUrl, HttpRequest request, HttpResponse response)
		{
			Logger.DebugFormat("TCAPIProcessor: Processing method {0} on URL {1}", request.HttpMethod, requestUrl);

			this.request = request;
			this.response = response;

			method = HttpUtil.GetParamValue(request, "method");

			// Hack for IE Mode without CORS support:
			if (string.IsNullOrEmpty(method))
			{
				method = request.HttpMethod;
			}
			else
			{
				// a "method=GET" param was supplied, so this is an IE mode request
				Logger.Info("Handling " + method + " request in \"IE\" Mode");
				// In IE mode the real verb comes from the "method" parameter and the request
				// fields come from the form-encoded body. Every later verb check uses this value,
				// not request.HttpMethod.
				ieMode = true;

				UnpackIEModeRequestBody();
			}

			// Verb comparisons below are exact and upper-case ("GET", "PUT"), so the value is
			// upper-cased once here.
			method = method.ToUpperInvariant();
			normalizedRequestUrl = NormalizeRequestUrl(requestUrl);

			// A preflight request is answered with CORS headers only. It never reaches version
			// parsing, authentication or dispatch.
			if (request.HttpMethod.ToUpperInvariant().Equals("OPTIONS"))
			{
				var ctx = BuildContext();
				AddCrossOriginHeaders(ctx.ExternalConfiguration);
				return;
			}

			version = GetRequestVersion();
			prettyPrintJson = String.Equals(GetParamValue("prettyPrint"), "true");

			context = BuildContext();
			config = context.ExternalConfiguration;

			AddCrossOriginHeaders(config);

			// Check param that allows for request simply to be logged, not forwarded to LRS
			// This allows the services to also be used as web hooks where the receiver
			// does not want to forward the data for storage
			if (String.Equals(GetParamValue("process"), "false")) return;

			OAuthRequestHandler oauthHandler = new OAuthRequestHandler(normalizedRequestUrl,
				request,
				response,
				context.UpConvert());

		        // OAuth handshake URLs (initiate, token, authorize) are handled whole by the OAuth
		        // handler and return before LRS authentication.
		        if (oauthHandler.IsOAuthRequest(normalizedRequestUrl))
		        {
		            oauthHandler.HandleRequest();
		            return;
		        }

			string respMessage;
			if (RequestIsUnprotectedMethod())
			{
				respMessage = DispatchUnprotectedRequest();
			}
			else
			{
				// auth
				var endpoint = Integration.Implementation.TinCanGetEndpointURL(context.UpConvert(), HttpUtilities.GetAbsoluteUrlPrefix(request));
				// A trailing slash is forced so that joining the endpoint with the normalized URL
				// gives the full URL used to check the OAuth signature.
				endpoint =
					(endpoint.EndsWith("/"))
						? endpoint
						: endpoint + "/";
				var authentication = oauthHandler.ReadAuthentication(new OAuthMessage(request, endpoint + normalizedRequestUrl));
				// With no OAuth credentials, authentication falls back to the raw Authorization
				// header. An empty header gets a Basic challenge and a 401.
				if (authentication == null)
				{
					authorization = GetRequestHeader("Authorization");
					if (string.IsNullOrEmpty(authorization))
					{
						this.response.AddHeader("WWW-Authenticate", "Basic realm=\"Cyririo Engine LRS\"");
						throw new UnauthorizedException("Missing authentication header.");
					}
					authentication = new Authentication();
					authentication.AuthorizationHeader = authorization;
				}
				else if (!authentication.OAuthCredentials.Authorized)
				{
					Logger.DebugFormat("Unauthorized: {0}", authentication.OAuthCredentials.AccessToken);
					throw new UnauthorizedException("OAuth token not authorized.");
				}
				context.Asserter = new Asserter(Integration.Implementation.TinCanGetAsserter(context.UpConvert(), authentication));
				// With no authority, the request is only allowed when the integration permits
				// unauthenticated context. In that case an "anonymous" account on the system
				// homepage stands in as authority.
				if (context.Asserter.Authority == null)
				{
					if (!Integration.Implementation.TinCanAllowUnauthenticatedContext(context.UpConvert()))
					{
            throw new UnauthorizedException("Asserter not defined");
					}

			        var actor = new Actor();
			        var acct = new AgentAccount(Integration.Implementation.GetSystemHomepageUrl(context.ExternalConfiguration), "anonymous");
			        actor.Account = new[] {acct};

					context.Asserter.Authority = actor;
				}

				respMessage = DispatchRequest();
			}

			// Some requests won't need to return any reply - or opt to handle their own response
			// in these cases, these methods will return a special string to indicate this
			if (string.Equals(respMessage, TCAPI_DIRECTIVE_SKIP_NORMAL_RESPONSE))
			{
				return;
			}

			// respond
			// now respond with 204 unless a value was returned
			if (string.IsNullOrEmpty(respMessage))
			{
				HttpUtilities.RespondWithStatus(this.response, 204, "");
			}
			else
			{
				HttpUtilities.RespondWithStatus(this.response, 200, respMessage, "application/json; charset=UTF-8");
			}
		}

        public void ProcessRequest(
			string requestUrl,
			HttpRequest request,
			HttpResponse response,
			IDictionary ieVars)
		{
			// Variables already parsed by the caller are passed in. UnpackIEModeRequestBody skips
			// reparsing when this dictionary is not empty.
			ieModeVars = ieVars;
			ProcessRequest(requestUrl, request, response);
		}

        private void AddCrossOriginHeaders(ExternalConfiguration extCfg)
		{
		    AddConfiguredCORSHeadersToResponse(extCfg);

			// NOTE: The "Content-Type,Content-Length,Authorization,X-Experience-API-Version." fields cannot be removed without
			// breaking interoperability for existing conforming TinCan LRSs

			var additionalAllowedHeaders = "";
			// Configured extra headers are appended after the fixed list, each one preceded by a
			// comma.
			if (extCfg.Settings.CORSAdditionalAllowedHeaders.Length > 0)
			{
			    additionalAllowedHeaders = "," + String.Join(",", extCfg.Settings.CORSAdditionalAllowedHeaders);
			}
			
			response.AddHeader("Access-Control-Allow-Methods", "HEAD,GET,POST,PUT,DELETE");
			response.AddHeader("Access-Control-Allow-Headers", "Content-Type,Content-Length,Authorization,If-Match,If-None-Match,X-Experience-API-Version" + additionalAllowedHeaders);
			response.AddHeader("Access-Control-Expose-Headers", "ETag,Last-Modified,Cache-Control,Content-Type,Content-Length,WWW-Authenticate,X-Experience-API-Version");
		}


		private string GetRequestVersion()
		{
			// The version is resolved in this order: the version header, then the "version"
			// parameter, then 0.9.
			string version = GetRequestHeader(TCAPI_VERSION_HEADER_NAME);
			if (string.IsNullOrEmpty(version))
			{
				version = GetParamValue("version");
				if (string.IsNullOrEmpty(version))
				{
					version = TinCanVersionHelper.StringValue(TinCanVersion.V0_9);
				}
			}
			return version;
		}

		private TCAPIContext BuildContext()
		{
			// A configuration passed in the request is parsed into the integration's default
			// object before the context is built. Registration is then attached, and
			// post-processing receives the endpoint prefix found during URL normalization, so
			// normalization must run first.
			var extConfObj = Integration.Implementation.GetExternalConfigurationObject();
			var extConf = GetParamValue("externalConfiguration");
			if (!String.IsNullOrEmpty(extConf))
			{
				extConfObj.ParseFromString(extConf);
			}
			var initialCtx = Integration.Implementation.TinCanBuildContext(extConfObj, false);

			var extReg = GetParamValue("externalRegistration");
			if (!String.IsNullOrEmpty(extReg))
			{
				initialCtx.ExternalRegistrationId = Integration.Implementation.GetExternalRegistrationIdObject();
				initialCtx.ExternalRegistrationId.ParseFromString(extReg);
			}
			var ctx = new TCAPIContext(Integration.Implementation.TinCanPostProcessContext(initialCtx, GetExpectedParameters(null, this), endPointExtraInformation));

			return ctx;
		}

		// These are methods that don't need to be authorized
		protected string DispatchUnprotectedRequest()
		{
			if (normalizedRequestUrl.StartsWith(METHOD_CONTENT))
				return ProcessContentRequest(LatestVersionContext);

			throw new InvalidArgumentException("Request requires authorization or Malformed URL: " + normalizedRequestUrl);
		}

		private string DispatchRequest()
		{
			String responseStr;
			// The branch order matters because dispatch uses StartsWith. "activities/state" and
			// "activities/profile" must be tested before "activities", and "actors/profile" before
			// "actors", or the shorter prefix would capture them.
			if (normalizedRequestUrl.StartsWith(METHOD_STATEMENTS))
			{
				using (StartxAPIRequestTimer("statements"))
				{
					responseStr = ProcessStatementsRequest();
				}
			}
			else if (normalizedRequestUrl.StartsWith(METHOD_ACTIVITIES_STATE))
			{
				using (StartxAPIRequestTimer("activities_state"))
				{
					responseStr = ProcessActivityStateRequest();
				}
			}
			else if (normalizedRequestUrl.StartsWith(METHOD_ACTIVITIES_PROFILE))
			{
				using (StartxAPIRequestTimer("activities_profile"))
				{
					responseStr = ProcessActivityProfileRequest();
				}
			}
			else if (normalizedRequestUrl.StartsWith(METHOD_ACTIVITIES))
			{
				using (StartxAPIRequestTimer("activities"))
				{
					responseStr = ProcessActivitiesRequest();
				}
			}
			else if (normalizedRequestUrl.StartsWith(METHOD_ACTORS_PROFILE))
			{
				using (StartxAPIRequestTimer("actors_profile"))
				{
					responseStr = ProcessActorProfileRequest();
				}
			}
			else if (normalizedRequestUrl.StartsWith(METHOD_ACTORS))
			{
				using (StartxAPIRequestTimer("actors"))
				{
					responseStr = ProcessActorsRequest();
				}
			}
			else
			{
				throw new InvalidArgumentException("Malformed URL: " + normalizedRequestUrl);
			}
			return responseStr;
		}


		private string ProcessStatementsRequest()
		{
			var id = GetParamValue("statementId");
			// A POST to statements is either a query, when any query parameter is present, or a
			// store of the body. An id in the URL is rejected with 400 because posted statements
			// carry their own ids.
			if (method.Equals("POST"))
			{
				// must not have id on url or in params, a POST includes the ids
				if (id != null)
				{
					throw new HttpException(400, "statementId not allowed in URL when POST method is used");
				}

				// either perform a query or store new statement(s)
				// determine if this is a query, if there are any url params defined for a query
				var stmtQueryObj = GetStatementQueryObjectFromRequest(request);
				if (stmtQueryObj != null)
				{
					return GetStatements(stmtQueryObj);
				}
				else
				{
					return StoreStatements(GetRequestBody());
				}
			}
			if (method.Equals("GET"))
			{
				if (id != null)
				{
					return GetStatement(id);
				}
				var stmtQueryObj = GetStatementQueryObjectFromRequest(request) ?? new StatementQueryObject();
				return GetStatements(stmtQueryObj);
			}
			if (method.Equals("PUT"))
			{
				if (id == null)
				{
					throw new MissingArgumentException("statementId");
				}
				return StoreStatement(id, GetRequestBody());
			}
			throw new HttpException(405, "Method " + method.ToUpperInvariant() + " not supported by statements API");
		}

		private string GetStatements(StatementQueryObject stmtQueryObj)
		{
			var ret = context.TinCanImplementation.GetStatements(context, stmtQueryObj);
			// The continuation token is turned into a relative "more" link under the statements
			// method, and the raw token is cleared so it is not serialized twice. For endpoint
			// "/lrs", this gives "/lrs/statements?continueToken=T".
			if (ret.ContinueToken != null)
			{
				var relativeUrl = CommonFunctions.MakeRelativeUrl(Integration.Implementation.TinCanGetEndpointURL(context.UpConvert(), ""));

				ret.More = relativeUrl + (relativeUrl.EndsWith("/") ? "" : "/") + METHOD_STATEMENTS + "?continueToken=" + ret.ContinueToken;
				ret.ContinueToken = null;
			}

			// serialize back the object
			return Converter.SerializeToJSON(ret, prettyPrintJson);
		}

		private string GetStatement(string statementId)
		{
			var statements = context.TinCanImplementation.GetStatements(context, new[] {statementId});
			if (statements.Length == 0)
			{
				// An unknown statement id gives 404. Only the first match is returned.
				throw new NotFoundException("No statements found for statementId: " + statementId);
			}

			// serialize back the object
			return Converter.SerializeToJSON(statements[0], prettyPrintJson);
		}

		private string StoreStatements(string statementsText)
		{
			if (string.IsNullOrEmpty(statementsText))
			{
				throw new MissingArgumentException("statements");
			}
			this.statementsText = statementsText; // save on state of *this* so we have access to it

			// expect to read an array of statements out of the request body
			Statement[] statements;

			// Determine if it is a single statement or statements that are included
			if (statementsText.StartsWith("{"))
			{
				var stmt = (Statement) GetStringAsObject("statement", statementsText, typeof (Statement));
				statements = new[] {stmt};
			}
			else
			{
				statements = (Statement[]) GetStringAsObject("statements", statementsText, typeof (Statement[]));
			}

			return Converter.SerializeToJSON(context.TinCanImplementation.StoreStatements(context, statements), prettyPrintJson);
		}

		private string StoreStatement(string statementId, string statementText)
		{
			if (string.IsNullOrEmpty(statementText))
			{
				throw new MissingArgumentException("statement");
			}
			statementsText = statementText;
			var statement = (Statement) GetStringAsObject("statement", statementText, typeof (Statement));
			// On PUT, the id from the URL replaces any id in the body. Nothing is returned, so the
			// reply is 204.
			statement.Id = statementId;
			context.TinCanImplementation.StoreStatements(context, new[] {statement});

			return null;
		}

		private string ProcessActivityStateRequest()
		{
			var tmpActor = (Actor) GetStringAsObject("actor", GetParamValue("actor"), typeof (Actor));
			return ProcessDocumentRequest(GetParamValue("stateId"),
			                              new StateContext(GetParamValue("activityId"),
			                                               tmpActor,
			                                               GetParamValue("registration")));
		}

		private string ProcessActivityProfileRequest()
		{
			return ProcessDocumentRequest(GetParamValue("profileId"),
			                              new ActivityProfileContext(GetParamValue("activityId")));
		}

		private string ProcessActivitiesRequest()
		{
			if (!method.Equals("GET"))
			{
				throw new HttpException(405, "Method " + method + " not valid for given URL");
			}
			return Converter.SerializeToJSON(
				context.TinCanImplementation.GetActivity(GetParamValue("activityId")), prettyPrintJson);
		}

		private string ProcessActorProfileRequest()
		{
			var tmpActor = (Actor) GetStringAsObject("actor", GetParamValue("actor"), typeof (Actor));
			return ProcessDocumentRequest(GetParamValue("profileId"), new ActorProfileContext(tmpActor));
		}

		private string ProcessActorsRequest()
		{
			if (!method.Equals("GET"))
			{
				throw new HttpException(405, "Method " + method + " not valid for given URL");
			}
			var act = (Actor) GetStringAsObject("actor", GetParamValue("actor"), typeof (Actor));
			return Converter.SerializeToJSON(context.TinCanImplementation.GetActor(act), prettyPrintJson);
		}

		private string ProcessDocumentRequest(string documentId, DocumentContext documentContext)
		{
			// PUT needs a document id. GET, POST and DELETE without an id work on the whole set:
			// they list ids, with an optional "since" filter, or delete every document.
			if (documentId == null && method.Equals("PUT"))
			{
				throw new InvalidArgumentException("document ID required.");
			}

			Logger.DebugFormat("{0} document : {1}", method, documentId);

			string since = GetParamValue("since");
			NullableDateTime tmpSince = null;
			if (!String.IsNullOrEmpty(since))
			{
				tmpSince = new NullableDateTime(ParserUtil.GetDateTimeFromString(since, false));
			}

			if (method.Equals("GET") || method.Equals("POST"))
			{
				if (!String.IsNullOrEmpty(documentId))
				{
					var doc = context.TinCanImplementation.GetDocument(context, documentContext, documentId);
                    // A single document is sent as raw bytes with its own content type. The ETag
                    // is its quoted content hash, which clients send back in If-Match on PUT.
                    response.AddHeader("Last-Modified", doc.Updated.ToString(RFC2822_DATE_FORMAT));
                    response.AddHeader("Cache-Control", "no-cache");
                    response.AddHeader("ETag", "\"" + doc.ContentHash + "\"");
                    HttpUtil.RespondWithBytes(response, doc.ContentType, doc.Contents);
                    return TCAPI_DIRECTIVE_SKIP_NORMAL_RESPONSE;
				}
				var docIds = context.TinCanImplementation.GetDocumentIds(documentContext, tmpSince);
				return Converter.SerializeToJSON(docIds, prettyPrintJson);
			}
			if (method.Equals("PUT"))
			{
				// If-Match is passed unquoted, as the ETag sent above. If-None-Match counts only
				// when it is exactly "*", meaning the document must not exist yet.
				var ifMatchString = GetIfMatchesETag(request);
				var ifNoneMatchString = NoneMatchesHeaderIsAll(request);

                var doc = new Document();
                doc.Context = documentContext;
                doc.Id = documentId;
                doc.ContentType = GetRequestHeader("Content-Type");
                doc.Contents = GetRequestBodyAsBytes();

			    context.TinCanImplementation.SaveDocument(context, doc, ifMatchString, ifNoneMatchString);
			
				return null;
			}
			if (method.Equals("DELETE"))
			{
				if (!String.IsNullOrEmpty(documentId))
				{
					context.TinCanImplementation.DeleteDocument(context, documentContext, documentId);
				}
				else
				{
					context.TinCanImplementation.DeleteDocuments(context, documentContext);
				}

				return null;
			}

			throw new HttpException(405, "Method " + method + " not supported");
		}

    

		private void UnpackIEModeRequestBody()
		{
			// first check if the variables were already extracted/unpacked
			// into a dictionary of variables
			if (ieModeVars.Count  == 0)
			{
				try
				{
					ieModeVars =
						HttpUtil.ParseQueryString(HttpUtil.GetRequestBody(request, GetConfiguredMaxRequestSizeInBytes()));
				}
				catch (Exception e)
				{
					Logger.Error("Error retrieving request body in UnpackIEModeRequestBody() - ", e);
					throw new InvalidArgumentException("Request body was unavailable or malformed");
				}
				// if that failed, then vars are really in the query string, so try reading them from there:
				if (ieModeVars.Count  == 0)
				{
					ieModeVars = HttpUtilities.GetRequestVars(request);
				}

				string contentType = (string) ieModeVars["Content-Type"];

				// try parsing content is there's any there...
				if (ieModeVars.Contains("content") && String.Equals(contentType, "application/x-www-form-urlencoded"))
				{
					try
					{
						var content = (string) ieModeVars["content"];
						if (!String.IsNullOrEmpty(content) && content.Contains("="))
						{
							IDictionary contentVars = HttpUtil.ParseQueryString((string) ieModeVars["content"]);
							foreach (string varName in contentVars.Keys)
							{
								ieModeVars[varName] = contentVars[varName];
							}
						}
					}
					catch (Exception e)
					{
						Logger.Error("Error occurred unpacking request variables in IE mode in TCAPIProcessor", e);
					}
				}
			}

			var s = new StringBuilder("Unpacked IE vars:" + Environment.NewLine);
			foreach (string name in ieModeVars.Keys)
			{
				// The authorization value is masked so credentials never reach the log.
				s.Append(name + " = " + (name.ToLowerInvariant().Equals("authorization") ? "**********" : ieModeVars[name]) + " & "); ;
			}
			Logger.Info(s.ToString());
		}

		protected bool RequestIsUnprotectedMethod()
		{
			bool found = false;
			foreach (string method in UNPROTECTED_METHODS)
			{
				if (normalizedRequestUrl.StartsWith(method))
				{
					found = true;
					break;
				}
			}
			return found;
		}


		private string NormalizeRequestUrl(string requestUrl)
		{
			// Runs of slashes are collapsed to one first, so "a//statements" and "a/statements"
			// match the same prefix and method checks.
			string nu = Regex.Replace(requestUrl, "/+", "/");

			// strip any prefix of the url that isn't required
			// in legacy mode (the single endpoint of /statements) the prefix
			// will always be the full url, but for multiple endpoint support
			// we'll strip out any prefix before parsing off the rest of the url
			int idx = nu.IndexOf(TCAPIProcessorBase.GetXAPIUrlPrefix());
			// Only the part after the first occurrence of the xAPI prefix is kept. If the prefix
			// is absent, IndexOf returns -1, so the cut starts at prefix length minus one instead
			// of failing.
			nu = nu.Substring(idx + TCAPIProcessorBase.GetXAPIUrlPrefix().Length);

			// strip off any query string to make parsing easier, prevent
			// this:  /statements?statementId  from forcing it through the content request path
			string noQueryStrNormalizedUrl = nu;
			if (noQueryStrNormalizedUrl.Contains("?"))
			{
				noQueryStrNormalizedUrl = noQueryStrNormalizedUrl.Substring(0, noQueryStrNormalizedUrl.IndexOf('?'));
			}

			// special handling is required for content requests because
			// prefix url + *any* lrs request will qualify as a potential
			// endpoint url.  We solve this by slicing off the url just after
			//  the '/content' knowing that anything else is then the true
			// path
			if ((noQueryStrNormalizedUrl.Contains(METHOD_CONTENT + "/") && !noQueryStrNormalizedUrl.EndsWith(METHOD_CONTENT + "/") && noQueryStrNormalizedUrl.StartsWith(METHOD_CONTENT)) ||
			    noQueryStrNormalizedUrl.Contains("/" + METHOD_CONTENT + "/"))
			{
				// Cut just after "content/", so "content/a/b" becomes "content/". Any path beneath
				// content then routes as a content request no matter what it contains.
				noQueryStrNormalizedUrl =
					noQueryStrNormalizedUrl.Substring(0, noQueryStrNormalizedUrl.IndexOf(METHOD_CONTENT + "/") + METHOD_CONTENT.Length + 1);
			}

			// we've already extracted any required url prefix (should that need to exist)
			// to allow for multiple endpoints per LRS, so now we can just right-trim as
			// much as we like with no chance of conflicting with a valid lrs endpoint
			while (noQueryStrNormalizedUrl.EndsWith("/")) noQueryStrNormalizedUrl = noQueryStrNormalizedUrl.Substring(0, noQueryStrNormalizedUrl.Length -1);

			if (Integration.Implementation.TinCanUseMultipleEndpoints())
			{
				// Iterate through each method name and if it is the last part
				// of the provided url, then the method name has been found. The
				// remaining url prefix is the endpoint information, whereas the
				// method and forward is the rest of the URL, which we need to
				// return
				foreach (string meth in METHODS)
				{
					// METHODS is checked in array order and the first suffix match wins. A URL
					// that ends in a method name only counts if nothing but that name follows it,
					// since the query string and trailing slashes were stripped above.
					if (noQueryStrNormalizedUrl.EndsWith(meth))
					{
						int endOfPrefixIndex = noQueryStrNormalizedUrl.LastIndexOf(meth);
						// The endpoint prefix is taken from the un-stripped URL, minus the slash
						// before the method. For "x/y/statements", the method index is 4 and the
						// prefix is "x/y". A method at index 0 gives an empty prefix, because
						// Math.Max stops a negative length.
						endPointExtraInformation = nu.Substring(0, Math.Max(endOfPrefixIndex - 1, 0));

						// The method and everything after it, including any query string, becomes
						// the normalized URL. Later dispatch relies on StartsWith against this
						// value.
						return nu.Substring(endOfPrefixIndex);
					}
				}
				// With multiple endpoints enabled, a URL must end in a known method name. Anything
				// else is rejected here before authentication runs.
				throw new InvalidArgumentException("Malformed URL: " + nu);
			}
			return nu;
		}


		private bool NoneMatchesHeaderIsAll(HttpRequest request)
		{
			string match = GetRequestHeader("If-None-Match");
			if (string.IsNullOrEmpty(match))
				return false;
			return match.Equals("*");
		}

        private string GetIfMatchesETag(HttpRequest request)
        {
            string ifETag = GetRequestHeader("If-Match");
            if (string.IsNullOrEmpty(ifETag)) return null;

            // One leading and one trailing quote are removed, so "\"abc\"" becomes "abc" to match
            // the stored content hash.
            if (ifETag.StartsWith("\"")) ifETag = ifETag.Substring(1);
            if (ifETag.EndsWith("\"")) ifETag = ifETag.Substring(0, ifETag.Length - 1);

            return ifETag;
        }

		private string GetConcurrencyControlRequiredMessage()
		{
			return
				"Profile was attempted to be set without using concurrency control. To safely update profile information, please fetch the current state, and resubmit your update request with a hex string representation of the SHA1 hash of the current state in the \"If-Match\" header as per the TinCan API specification.";
		}

		private object GetStringAsObject(string objectName, string objectString, Type type)
		{
			if (string.IsNullOrEmpty(objectString))
			{
				return null;
			}

			try
			{
				return Converter.DeserializeJSON(objectString, type);
			}
			catch (Exception e)
			{
				if (context != null)
				{
					var extConfig = context.ExternalConfiguration;
				}
				Logger.Debug("Exception occurred parsing JSON posted for " + objectName, e);

				// Try to find InvalidArgumentException in chain, and if we do, just 
				// re-throw that with the first cause in the chain
				Exception displayedException = e;
				// The deepest InvalidArgumentException in the cause chain is used for the message,
				// because it describes the problem in the object rather than the JSON.
				var rootIArgEx = GetRootInvalidArgumentCause(e);
				if (rootIArgEx != null)
				{
					displayedException = rootIArgEx;
				}

				// If we can't parse the string to an actual map, then we're
				// never going to be able to parse it into other objects
				// and we can return back the original exception (which
				// was the JSON parse exception)
				try
				{
					// If the text is not even valid JSON, the error says it could not be parsed.
					// If the JSON is valid but does not fit the 0.9 type, the error suggests a
					// missing version header.
					Converter.DeserializeJSONToMap(objectString);
				}
				catch (Exception je)
				{
					Logger.Debug(
						"Exception trying to parse JSON to Map that failed initial parse. Initial parse exception will be thrown.",
						je);
					throw new InvalidArgumentException(
						"Object with name '" + objectName + "' could not be created from the provided JSON." + " Error message: " +
						displayedException.Message, displayedException);
				}

				// We could make the map-as-object, which means that there WAS
				// something wrong with the thing we tried to parse into (for
				// example a command object), which means that parsing to the
				// specific type is what got us our exeption, which means we
				// can return that exception as a cause instead of just the original
				// json parse exception, since most of the time the user won't
				// know / understand what "JSON" is :)
				// Some requests fail because the requester does not have the X-Experience-API-Version
				// header set. The exception tells the user to check if the header exists.
				throw new
					InvalidArgumentException(
					"Did you forget to add a X-Experience-API-Version header to your request?  Requests without a version header are treated as v0.9." 
					+"  Version 0.9 of the object with name '" + objectName + "' could not be created from the provided JSON." +
					" Error message: " + displayedException.Message);
			}
		}

		private NullableDateTime GetStringAsNullableDate(string fieldName, string isoDateTimeString)
		{
			if (string.IsNullOrEmpty(isoDateTimeString))
			{
				return null;
			}
			try
			{
				return new NullableDateTime(ParserUtil.GetDateTimeFromString(isoDateTimeString, false));
			}
			catch (Exception e)
			{
				if (context != null)
				{
					var extConfig = context.ExternalConfiguration;
				}
				Logger.Debug("Exception occurred parsing date posted for " + fieldName, e);
				throw new InvalidArgumentException("The date value posted for the '" + fieldName + "' parameter is malformed.");
			}
		}

		private InvalidArgumentException GetRootInvalidArgumentCause(Exception e)
		{
			var cause = e;
			InvalidArgumentException ret = null;
			// The whole chain is walked and the last match is kept, so the innermost
			// InvalidArgumentException wins.
			while (cause != null)
			{
				if (cause is InvalidArgumentException)
				{
					ret = (InvalidArgumentException)cause;
				}

				cause = cause.InnerException;
			}

			return ret;
		}

		private StatementQueryObject GetStatementQueryObjectFromRequest(HttpRequest request)
		{
			string verb = GetParamValue("verb");
			string obj = GetParamValue("object");
			string registration = GetParamValue("registration");
			string context = GetParamValue("context");
			string actor = GetParamValue("actor");
			string since = GetParamValue("since");
			string until = GetParamValue("until");
			string limit = GetParamValue("limit");
			string continueToken = GetParamValue("continueToken");
			string authoritative = GetParamValue("authoritative");
			string sparse = GetParamValue("sparse");
			string instructor = GetParamValue("instructor");
			string ascending = GetParamValue("ascending");
			// A null result means no query parameter was given. The POST handler relies on this to
			// store statements instead of querying.
			bool allParamsNull = String.IsNullOrEmpty(verb)
			                     && String.IsNullOrEmpty(obj)
			                     && String.IsNullOrEmpty(registration)
			                     && String.IsNullOrEmpty(context)
			                     && String.IsNullOrEmpty(actor)
			                     && String.IsNullOrEmpty(since)
			                     && String.IsNullOrEmpty(until)
			                     && String.IsNullOrEmpty(limit)
			                     && String.IsNullOrEmpty(continueToken)
			                     && String.IsNullOrEmpty(authoritative)
			                     && String.IsNullOrEmpty(sparse)
			                     && String.IsNullOrEmpty(instructor)
			                     && String.IsNullOrEmpty(ascending);

			if (allParamsNull)
			{
				return null;
			}

			var ret = new StatementQueryObject();
			ret.Verb = verb == null ? null : verb.ToLowerInvariant();
			if (!String.IsNullOrEmpty(obj))
			{
				ret.Object = (StatementTarget) GetStringAsObject("object", obj, typeof (StatementTarget));
			}
			ret.Registration = registration;
			if (!String.IsNullOrEmpty(context))
			{
				// bool.Parse accepts only "true" or "false", ignoring case. Any other value throws
				// a FormatException rather than InvalidArgumentException.
				ret.Context = bool.Parse(context);
			}
			if (!String.IsNullOrEmpty(actor))
			{
				ret.Actor = (Actor) GetStringAsObject("actor", actor, typeof (Actor));
			}
			if (!String.IsNullOrEmpty(since))
			{
				ret.Since = GetStringAsNullableDate("since", since);
			}
			if (!String.IsNullOrEmpty(until))
			{
				ret.Until = GetStringAsNullableDate("until", until);
			}
			if (!String.IsNullOrEmpty(limit))
			{
				try
				{
					// A non-numeric or overflowing limit is wrapped in ArgumentException.
					ret.Limit = int.Parse(limit);
				}
				catch (Exception e)
				{
					throw new ArgumentException("Invalid limit: " + limit, "limitStr", e);
				}
			}
			if (!String.IsNullOrEmpty(continueToken))
			{
				ret.ContinueToken = continueToken;
			}
			if (!String.IsNullOrEmpty(authoritative))
			{
				ret.Authoritative = bool.Parse(authoritative);
			}
			if (!String.IsNullOrEmpty(sparse))
			{
				ret.Sparse = bool.Parse(sparse);
			}
			if (!String.IsNullOrEmpty(instructor))
			{
				ret.Instructor = (Actor) GetStringAsObject("instructor", instructor, typeof (Actor));
			}
			if (!String.IsNullOrEmpty(ascending))
			{
				ret.Ascending = bool.Parse(ascending);
			}

			return ret;
		}

		/*
		 * Can be used to override the URL property with an already normalized URL.
		 */

		public string NormalizedUrl
		{
			get { return normalizedRequestUrl; }
			set { normalizedRequestUrl = value; }
		}

		protected override TinCan.TCAPIContext LatestVersionContext
		{
			// Content requests use the up-converted context, so they need the context built
			// earlier in this request.
			get { return context.UpConvert(); }
		}
	}
}
