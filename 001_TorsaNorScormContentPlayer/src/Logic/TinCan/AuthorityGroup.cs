/*
 * Wraps a Group holding exactly two agents, the application at position 0 and the user at position
 * 1. The constructor rejects any other member count. GetInternalIds returns the group's combined
 * ID plus each member's own ID.
 */
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Collections;


namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
	public class AuthorityGroup : Group
    {
        // ReSharper disable InconsistentNaming
        private Actor application;
        private Actor user;
        // ReSharper restore InconsistentNaming

        public AuthorityGroup(Group authority) : base(authority)
        {
            // Any count other than two, including zero, throws before indexing, so reading
            // positions 0 and 1 below cannot go out of range.
            if (authority.Member.Length != 2)
            {
                throw new InvalidArgumentException("Authority group must be comprised of only two members, an agent representing " +
                                                     "an application, and an agent representing a user");
            }

            application = authority.Member[0];
            user = authority.Member[1];
        }

        public Actor GetApplication()
        {
            return member[0];
        }

        public Actor GetUser()
        {
            return member[1];
        }

	    public override Set<string> GetInternalIds()
        {
            if (Member == null || Member.Length < 1)
            {
                throw new InvalidArgumentException("Authority group has no identifying members");
            }

            Set<string> result = new Set<string>();
		    // The combined ID is added first, then one Add per member, so a two-member group makes
		    // three Add calls.
		    result.Add(GetInternalId()); // Add the combined ID

		    // Add each of the members of the authority group as well
		    foreach(Actor m in Member)
		    {
			    result.Add(m.GetInternalId());
		    }

		    return result;
        }

    }
}
