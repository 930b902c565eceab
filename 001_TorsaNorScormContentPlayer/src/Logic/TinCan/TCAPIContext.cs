/*
 * Carries per-request state for the TCAPI service: the asserter whose credentials and permissions
 * apply, the requested xAPI version, external configuration and registration, launch and
 * content-request flags, and an optional cmi5 session. It decides which statements are visible by
 * fetching the read permission level once per batch and testing each statement's actors and
 * registration against the asserter's authority. It also derives the content-protection mode from
 * configuration and caches it on first read. WithRootPermissions builds an elevated copy through
 * the copy constructor and leaves the original context untouched.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
    /// <summary>
    /// A context object for the TCAPI service. Mainly stores information
    /// sent with each request - things like auth credentials, http method,
    /// request uri, etc.
    /// </summary>
    public class TCAPIContext
    {
        private const String CONTENT_PROTECTION_DISABLED = "disabled";

        private const String CONTENT_PROTECTION_UNSPECIFIED = "unspecified";

        private Asserter asserter;
        private bool launchLink;
        
        private ExternalRegistrationId externalRegistrationId;

        /*
         * True if the request was for content protection
         */
        private bool contentRequest;

        private object __previousVersionObject;

        private string contentProtectionMode;
        
        private Cmi5.Session cmi5Session;

        /// <summary>
        /// Reads external configuration from the integration layer and starts at the latest
        /// version; the asserter stays unset until something assigns it.
        /// </summary>
        public TCAPIContext() {
            ExternalConfiguration = Integration.Implementation.GetExternalConfigurationObject();
            RequestVersion = TinCanVersionHelper.GetLatestVersion();
        }

        /// <summary>
        /// Copies only the asserter, external registration id, launch flag, version, configuration
        /// and previous-version object. HTTP method, content-request flag, the launch-statement
        /// flag, cmi5 session and cached protection mode start at their defaults, so the copy
        /// recomputes the protection mode.
        /// </summary>
        public TCAPIContext(TCAPIContext context) {
            asserter = context.Asserter;
            externalRegistrationId = context.ExternalRegistrationId;
            launchLink = context.LaunchLink;
            RequestVersion = context.RequestVersion;
            ExternalConfiguration = context.ExternalConfiguration;
            __PreviousVersionObject = context.__PreviousVersionObject;
        }

        /// <summary>
        /// Given a TCAPIContext, create a new copy of it but with the root
        /// asserter. If this context already asserts as root, it will just
        /// be returned.
        /// </summary>
        /// <returns>a new TCAPIContext with root-asserter credentials.</returns>
        public TCAPIContext WithRootPermissions() {
            // Reading RootAsserter on a null asserter throws NullReferenceException. The elevated
            // copy gets a new asserter built from the system authority and root permissions, while
            // the caller's context keeps its own asserter.
            if (Asserter.RootAsserter) {
                return this;
            } else {
                var rootCtx = new TCAPIContext(this);
                rootCtx.asserter = new Asserter(
                    Integration.Implementation.TinCanGetSystemAuthority(rootCtx),
                    TinCanPermissions.GetRootPermissions());
                return rootCtx;
            }
        }

        public Statement[] FilterStatementsByReadPermission(Statement[] statements) {
            // Null or empty input is returned as the same reference, without querying permissions.
            if (statements == null || statements.Length == 0)
                return statements;

            // Permissions are fetched once for the whole batch, and the statements that pass keep
            // their original order.
            var readPermissions = Integration.Implementation.TinCanGetStatementReadPermissions(this);

            List<Statement> readableStatements = new List<Statement>(statements.Length);
            foreach(var statement in statements) {
                if (CanReadStatement(statement, readPermissions)) {
                    readableStatements.Add(statement);
                }
            }
            return CollectionUtils.ToArray<Statement>(readableStatements, typeof(Statement));
        }

        private bool CanReadStatement(Statement statement, StatementReadPermissions permissions) {
            // NONE hides every statement and ALL shows every statement. ASSERTER requires the
            // asserter's authority to be among the statement's actors. REGISTRATION additionally
            // requires the statement's context registration to match the authority's registration
            // id, ignoring case. Any other enum value throws NotImplementedException.
            switch(permissions) {
                case StatementReadPermissions.NONE:
                    return false;
                case StatementReadPermissions.ALL:
                    return true;
                case StatementReadPermissions.REGISTRATION:
                    return statement.Context != null &&
                        String.Equals(Asserter.Authority.__AuthorizationContext.TinCanRegistrationId,
                            statement.Context.Registration, StringComparison.OrdinalIgnoreCase) &&
                        statement.GetActors().Contains(Asserter.Authority);
                case StatementReadPermissions.ASSERTER:
                    return statement.GetActors().Contains(Asserter.Authority);
                default:
                    throw new NotImplementedException("Unexpected statement read permissions: " + permissions);
            }
        }

        public ExternalConfiguration ExternalConfiguration { get; set; }

        public string HttpMethod { get; set; }

        /// <summary>
        /// Each read creates a new implementation from the current RequestVersion and
        /// ExternalConfiguration, so changing either one affects later reads.
        /// </summary>
        public ITCAPI TinCanImplementation {
            get {
                return TCAPI.CreateImplementation(RequestVersion, ExternalConfiguration);
            }
        }

        public Asserter Asserter {
            get { return asserter; }
            set { asserter = value; }
        }

        public bool __CreatingLaunchStatement { get; set; }

        public ExternalRegistrationId ExternalRegistrationId {
            get { return externalRegistrationId; }
            set { externalRegistrationId = value; }
        }

        public bool ContentRequest {
            get { return contentRequest; }
            set { contentRequest = value; }
        }

        public bool LaunchLink {
            get { return launchLink; }
            set { launchLink = value; }
        }

        public TinCanVersion RequestVersion { get; set; }

        public object __PreviousVersionObject {
            get { return __previousVersionObject; }
            set { __previousVersionObject = value; }
        }
	
        /// <summary>
        /// Identify how content proctection (if any) is configured. The return value will be one of the TinCanContentProtected... settings,
        /// "disabled" if content protection is disabled, or CONTENT_PROTSECT_UNSPECIFIED if no appropreate configuration can
        /// be determined.
        /// </summary>
        public string ContentProtectionMode {
            get {
                // The mode is cached per context after the first read, so later configuration
                // changes do not affect this instance.
                if (contentProtectionMode != null) return contentProtectionMode;

                // When the setting is absent, the default "True" applies, which leads into the
                // legacy flag checks below.
                var mode = Integration.Implementation.GetConfigurationSetting(
                    "TinCanContentProtected", "True");
                /*
                 * TinCanContentProtected has been converted to an enum of disabled, TinCanContentProtectedUseAuthTokenRedirect, TinCanContentProtectedUseBasicAuthForward, TinCanContentProtectedUseCustomProxyAuth
                 */
                if (String.Compare(mode, "TinCanContentProtectedUseAuthTokenRedirect", true) == 0 ||
                    String.Compare(mode, "TinCanContentProtectedUseBasicAuthForward", true) == 0 ||
                    String.Compare(mode, "TinCanContentProtectedUseCustomProxyAuth", true) == 0) 
                    contentProtectionMode = mode;
                else if (string.Compare(mode, "true", true) == 0) {
                    // for backward compatibility (in case someone overrode the config file)
                    if (CommonFunctions.ConvertStringToBoolean(Integration.Implementation.GetConfigurationSetting(
                        "TinCanContentProtectedUseAuthTokenRedirect", "False")))
                        contentProtectionMode = "TinCanContentProtectedUseAuthTokenRedirect";
                    else if (CommonFunctions.ConvertStringToBoolean(Integration.Implementation.GetConfigurationSetting(
                        "TinCanContentProtectedUseBasicAuthForward", "False")))
                        contentProtectionMode = "TinCanContentProtectedUseBasicAuthForward";
                    else if (CommonFunctions.ConvertStringToBoolean(Integration.Implementation.GetConfigurationSetting(
                        "TinCanContentProtectedUseCustomProxyAuth", "False")))
                        contentProtectionMode = "TinCanContentProtectedUseCustomProxyAuth";
                    else
                        contentProtectionMode = CONTENT_PROTECTION_UNSPECIFIED;
                }
                else
                    contentProtectionMode = CONTENT_PROTECTION_DISABLED;
                return contentProtectionMode;
            }
        }
        
        /// <summary>
        /// Determine if content protection is enabled (or unspecified) in the app configuration
        /// </summary>
        public bool IsContentProtected {
            get {
                // "unspecified" counts as protected; only the "disabled" result returns false.
                return ContentProtectionMode != CONTENT_PROTECTION_DISABLED;
            }
        }

        public Cmi5.Session Cmi5Session {
            get => cmi5Session;
            set => cmi5Session = value;
        }
    }
}
