/*
 * Pairs an activity provider built from an incoming credential with the permissions to store for
 * it. The permissions stay null when the request gave no permission level.
 */
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;

namespace TorsaNor.Engine.api.implementation
{
    public class ActivityProviderData
    {
        public ActivityProvider Provider { get; private set; }
        public TinCanPermissions Permissions { get; private set; }
        public ActivityProviderData(ActivityProvider provider, TinCanPermissions permissions)
        {
            Provider = provider;
            Permissions = permissions;
        }
    }
}
