/*
 * Turns an actor into the form used as a statement authority. A plain Group is wrapped in a new
 * AuthorityGroup. Null, an existing AuthorityGroup and any other actor come back unchanged.
 */
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using System.Text.RegularExpressions;


namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public class AuthorityHelper {
        public static Actor GetActorAsAuthority (Actor src) {
            if (src == null) {
                return null;
            }
            if (src is AuthorityGroup) {
                return src;
            }
            if (src is Group) {
                return new AuthorityGroup ((Group) src);
            }
            return src;
        }
    }
}
