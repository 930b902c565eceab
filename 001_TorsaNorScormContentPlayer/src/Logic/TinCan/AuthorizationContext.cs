using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// What the LRS knows about how an authority was authorized: the launch it came from (token,
    /// learning standard, registration), its permissions, and whether it is the root authority.
    /// Never serialized (the "__" prefix on the members that hold it).
    /// </summary>
    public class AuthorizationContext
    {
        public LaunchToken LaunchToken { get; set; }

        public LearningStandard LaunchLearningStandard { get; set; }

        public string TinCanRegistrationId { get; set; }

        public TinCanPermissions Permissions { get; set; }

        public bool RootAuthority { get; set; }

        public string UnverifiedConsumerKey { get; set; }
    }
}
