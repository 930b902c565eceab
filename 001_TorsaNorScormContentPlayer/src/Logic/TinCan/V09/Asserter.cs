/*
 * Wraps an authority actor with its permissions and a root flag, and translates between this V09
 * form and the newer TinCan Asserter. The constructor taking the newer type and UpConvert mirror
 * each other: the authority is converted across versions when present, while Permissions and
 * RootAsserter are carried over as they are, since both versions use the same permissions type.
 * GetRootAsserter builds an asserter flagged as root and holding root permissions.
 */
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;


namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
    /// <summary>
    /// An actor that has asserted things and seen things.
    /// </summary>
    public class Asserter
    {
        private Actor authority;

        private TinCanPermissions permissions;

        /// <summary>
        /// For use by the very first Actor in the LRS for initializing. 
        /// </summary>
        private bool rootAsserter;



        public Asserter()
        {
        }

        
        /// <summary>
        /// Given an actor, wrap an asserter around it.
        /// </summary>
        /// <param name="authority"></param>
        public Asserter(Actor authority)
        :this(authority,new TinCanPermissions())
        {
        }

        /// <summary>
        /// Both arguments are stored as given; the one-argument constructor delegates here with a
        /// fresh TinCanPermissions.
        /// </summary>
        public Asserter(Actor authority, TinCanPermissions permissions)
        {
            this.authority = authority;
            this.permissions = permissions;
        }

        public Asserter(TorsaNor.ScormContentPlayer.Logic.TinCan.Asserter newer)
        {
            if (newer.Authority != null)
            {
                // Group is tested first, so a group authority is rebuilt as a V09 Group and
                // anything else as a plain V09 Actor.
                if (newer.Authority is TorsaNor.ScormContentPlayer.Logic.TinCan.Group)
                {
                    authority = new Group((TorsaNor.ScormContentPlayer.Logic.TinCan.Group)(newer.Authority));
                }
                else
                {
                    authority = new Actor(newer.Authority);
                }
            }

            // A null newer.Authority leaves authority unset, but permissions and the root flag are
            // still taken over.
            Permissions = newer.Permissions;
            RootAsserter = newer.RootAsserter;
        }

        public TorsaNor.ScormContentPlayer.Logic.TinCan.Asserter UpConvert()
        {
            TorsaNor.ScormContentPlayer.Logic.TinCan.Asserter newAsserter = new TorsaNor.ScormContentPlayer.Logic.TinCan.Asserter();
            if (Authority != null)
            {
                newAsserter.Authority = Authority.UpConvert();
            }

            newAsserter.Permissions = Permissions;
            newAsserter.RootAsserter = RootAsserter;
            return newAsserter;
        }
        

        public static Asserter GetRootAsserter(Actor authority)
        {
            Asserter rootAsserter = new Asserter(authority);
            // Replaces the default permissions set by the one-argument constructor with root
            // permissions.
            rootAsserter.permissions = TinCanPermissions.GetRootPermissions();
            rootAsserter.rootAsserter = true;
            return rootAsserter;
        }

        public Asserter(Asserter other)
        {
            // Copies field values only; Authority and Permissions are assigned directly, not
            // rebuilt.
            this.authority = other.Authority;
            this.permissions = other.Permissions;
            this.rootAsserter = other.RootAsserter;
        }

        public Actor Authority
        {
            get { return authority; }
            set { authority = value; }
        }

        public TinCanPermissions Permissions
        {
            get { return permissions; }
            set { permissions = value; }
        }

        public bool RootAsserter
        {
            get { return rootAsserter; }
            set { rootAsserter = value; }
        }
    }
}
