namespace TorsaNor.ScormContentPlayer.Logic.Api
{
    /// <summary>
    /// Members take their numbers from position, so reordering or inserting one changes the integer
    /// of every later member.
    /// </summary>
    public enum HttpParameters
    {
        ACTION = 0,
        AU_ID,
        CC,
        CONFIGURATION,
        COURSE_ID,
        CSS_URL,
        FORCE_BROWSE,
        FORCE_FRAMESET,
        FORCE_REVIEW,
        FOR_OFFLINE,
        HEIGHT,
        INCLUDE_REG_TO_DELIVER,
        JWT,
        LAUNCH_ID,
        LAUNCH_URL,
        REMOTE_URL_KEY,
        LEFT,
        LH,
        LTI_PARAMS,
        MANIFEST_DIR_PATH,
        PACKAGE,
        PLAYER,
        /// <summary>
        /// The leading underscore is part of the member name and therefore of any name-based string
        /// form.
        /// </summary>
        _REDIRECT_ON_EXIT_URL,
        REDIRECT_URL,
        REG_FOR_CREDIT,
        REGISTRATION,
        RESOURCE_LINK_ID,
        RETURN_URL,
        SEQUENCE,
        START_SCO,
        TARGET_VERSION,
        TOP,
        TRACKING,
        WEB_PATH,
        WIDTH
    }
    public interface IAuthentication
    {
        System.Collections.Generic.IList<string> GetScopes();

        bool IsOneOfGranted(System.Collections.Generic.ICollection<string> scopes);

        string CourseId { get; }

        string RegistrationId { get; }

        string TenantName { get; }
    }
    /// <summary>
    /// Lower-case names mean parsing by name matches only "basic" or "oauth2" unless case is
    /// ignored.
    /// </summary>
    public enum AuthType
    {
        basic,
        oauth2,
        // No credential needed; the API modules list it next to the scoped method.
        None,
        // The names the API modules use for the two methods: the scoped (OAuth2) one that
        // ApiCallHooks.Authorize looks up, and the one without a credential.
        OAuth2 = oauth2,
        OAuth = oauth2,
        OAUTH = oauth2,
        APP = oauth2,
        EXTERNAL = oauth2,
        ClientCredentials = oauth2,
        NONE = None,
        UNAUTHENTICATED = None
    }
}
