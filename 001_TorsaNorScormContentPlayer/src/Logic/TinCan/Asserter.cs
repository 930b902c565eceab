using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// The authority making a request, with its permissions; the root asserter may do anything.
    /// </summary>
    public class Asserter
    {
        public Asserter()
        {
        }

        public Asserter(Actor authority) : this(authority, new TinCanPermissions())
        {
        }

        public Asserter(Actor authority, TinCanPermissions permissions)
        {
            Authority = authority;
            Permissions = permissions;
        }

        /// <summary>
        /// A shallow copy: the authority object is shared.
        /// </summary>
        public Asserter(Asserter other)
        {
            Authority = other.Authority;
            Permissions = other.Permissions;
            RootAsserter = other.RootAsserter;
        }

        public static Asserter GetRootAsserter(Actor authority)
        {
            return new Asserter(authority, TinCanPermissions.GetRootPermissions()) { RootAsserter = true };
        }

        public Actor Authority { get; set; }

        public TinCanPermissions Permissions { get; set; }

        public bool RootAsserter { get; set; }

        public Asserter UpConvert()
        {
            return this;
        }
    }
}
