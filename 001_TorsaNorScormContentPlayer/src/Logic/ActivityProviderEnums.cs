using System;

namespace TorsaNor.ScormContentPlayer.Logic {
    /// <summary>
    /// Enum indicating the level of permissions for an ActvityProvider user account
    /// </summary>
    [Serializable()]
    public enum ActivityProviderPermissionsLevel {
        /// <summary>
        /// Zero is the default for an unset field, so an account with no level assigned has no
        /// permissions.
        /// </summary>
        NONE = 0,
        USER,
        READONLY,
        WRITEONLY,
        ROOT
    }

    /// <summary>
    /// Enum representing the different activity provider authentication types
    /// </summary>
    [Serializable()]
    public enum ActivityProviderAuthType {
        /// <summary>
        /// Numbering starts at one, so zero is not a named member and a default-initialised field
        /// matches neither type.
        /// </summary>
        OAUTH = 1,
        BASICAUTH
    }
}
