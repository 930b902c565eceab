/*
 * Adds API authorization claims (tenant, course, registration, extra item pairs and scopes) on top
 * of ApiToken. The signing secret is fixed at construction, either from a given configuration or,
 * when none is given, from system settings. Parsing a token runs the base expiry and signature
 * checks and, when a system setting asks for it, requires sub to equal the fixed marker value. It
 * then turns the raw JSON values of add and scopes into typed lists so that the list properties
 * can cast them. Scope checks are handed to AuthScopeHelper.
 */
using System;
using System.Collections.Generic;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class ApiSecurityToken : ApiToken, IAuthentication
    {
        private const string tenantKey = "tenant";
        private const string courseKey = "course";
        private const string regKey = "reg";
        private const string additionalItemsKey = "add";
        private const string scopesKey = "scopes";
        private const string subjectKey = "sub";
        private const string subjectValue = "api_auth";

        private JsonConverter jsonConverter = new JsonConverter();

        private string tokenSecret;

        public ApiSecurityToken(ExternalConfiguration config)
            : base((ExternalConfiguration)null)
        {
            tokenSecret = GetSecretFromConfig(config);
            SetValue(subjectKey, subjectValue);
        }

        public ApiSecurityToken(string serializedToken, ExternalConfiguration config) : this(config)
        {
            // This replaces the payload built by this(config), so the sub set there is dropped and
            // the check below reads the token's own sub.
            LoadAndValidate(serializedToken);
            if (ConfigurationManager.GetSystemSettings().X_ValidateApiTokenSub)
            {
                var sub = (string)GetValue(subjectKey);
                if (sub == null || !sub.Equals(subjectValue))
                {
                    throw new ValidationException(string.Format("ApiSecurityToken: invalid sub: {0}", sub));
                }
            }

            if (GetValue(additionalItemsKey) != null)
            {
                // After parsing, add holds whatever the JSON reader produced; it is converted to a
                // list of ItemValuePairSchema so that the cast in Additional succeeds.
                SetValue(additionalItemsKey, jsonConverter.DeserializeJSONMapList<ItemValuePairSchema>(GetValue(additionalItemsKey), typeof(ItemValuePairSchema)));
            }

            //No need to validate these particular scopes or filter out scopes that might have been sent that aren't defined yet (in the case of upgrade), as this data will
            //only be used by the consumers of the API that set it
            if (GetValue(scopesKey) != null)
            {
                SetValue(scopesKey, jsonConverter.DeserializeJSONMapList<string>(GetValue(scopesKey), typeof(string)));
            }
        }

        public string TenantName
        {
            get { return (string) GetValue(tenantKey); }
            set { SetValue(tenantKey, value); }
        }

        public string RegistrationId
        {
            get { return (string) GetValue(regKey); }
            set { SetValue(regKey, value); }
        }

        public string CourseId
        {
            get { return (string) GetValue(courseKey); }
            set { SetValue(courseKey, value); }
        }

        public IList<ItemValuePairSchema> Additional
        {
            get { return (IList<ItemValuePairSchema>)GetValue(additionalItemsKey); }
            set { SetValue(additionalItemsKey, value); }
        }

        public IList<string> Scopes
        {
            get { return (IList<string>)GetValue(scopesKey); }
            set { SetValue(scopesKey, value); }
        }

        public IList<string> GetScopes()
        {
            return Scopes;
        }

        public NodaTime.ZonedDateTime ExpiryZonedDateTime
        {
            get
            {
                // Expiry is in seconds, so it is scaled to milliseconds; if the helper returns
                // null, .Value throws InvalidOperationException.
                NodaTime.ZonedDateTime? localTime = SwaggerDateHelper.GetApiDateTimeFromLocal(DateUtil.FromUnixEpochMS(Expiry * 1000));
                return localTime.Value;
            }

            set
            {
                // Integer division drops sub-second parts, e.g. 1500999 ms is stored as 1500 s.
                Expiry = DateUtil.GetMillisecondsSinceEpoch(SwaggerDateHelper.GetNativeDateTimeUtc(value).Value) / 1000;
            }
        }

       

        override protected string GetSecretString()
        {
            return tokenSecret;
        }

        private string GetSecretFromConfig(ExternalConfiguration config)
        {
            if (config != null)
            {
                return config.Settings.ApiTokenSecret;

            }
            // With a null config the secret comes from system settings, read through
            // ITenantSettings.
            return ((ITenantSettings)ConfigurationManager.GetSystemSettings()).ApiTokenSecret;
        }

        public bool IsOneOfGranted(ICollection<string> scopes)
        {
            // Scopes is null when the token carries none, and that null is passed to the helper as
            // it is.
            return AuthScopeHelper.IsOneGranted(GetScopes(), scopes);
        }
    }
}
