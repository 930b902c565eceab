/*
 * Maps a Tin Can version to the concrete types of its statement model: statement, statement query
 * object, sub-statement and context activities. Exactly two shared instances exist, one for 0.95
 * and one for 1.0.x. The static constructor fills them in, and the private constructor and private
 * setters keep them from being created or changed elsewhere. GetTypeHelperForVersion resolves a
 * version to its family through TinCanVersionHelper and returns the matching instance.
 */
using System;

using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V095;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public class TinCanTypeHelper
    {
        // See singleton instance definitions for actual type usage
        public Type StatementType { get; private set; }
        public Type StatementQueryObjectType { get; private set; }
        public Type SubStatementType { get; private set; }
        public Type ContextActivitiesType { get; private set; }
        
        static readonly TinCanTypeHelper V095Helper = new TinCanTypeHelper();
        static readonly TinCanTypeHelper V10Helper = new TinCanTypeHelper();

        /// <summary>
        /// The static constructor runs before the class is first used, so both instances are filled
        /// in before GetTypeHelperForVersion can return one.
        /// </summary>
        static TinCanTypeHelper()
        {
            V095Helper.StatementType           = typeof(V095_Statement);
            V10Helper.StatementType            = typeof(V10_Statement);
            V095Helper.StatementQueryObjectType= typeof(V095_StatementQueryObject);
            V10Helper.StatementQueryObjectType = typeof(V10_StatementQueryObject);
            V095Helper.SubStatementType        = typeof(V095_SubStatement);
            V10Helper.SubStatementType         = typeof(V10_SubStatement);
            V095Helper.ContextActivitiesType   = typeof(V095_ContextActivities);
            V10Helper.ContextActivitiesType    = typeof(V10_ContextActivities);
        }

        private TinCanTypeHelper() { }

        /// <summary>
        /// Example: V1_0_2 maps to family V1_0_x and returns the 1.0 helper. Any family other than
        /// V0_95 and V1_0_x, such as V0_9, throws InvalidArgumentException.
        /// </summary>
        public static TinCanTypeHelper GetTypeHelperForVersion(TinCanVersion version)
        {
            TinCanVersionFamily fam = TinCanVersionHelper.GetVersionFamily(version);
            switch (fam)
            {
                case TinCanVersionFamily.V0_95:    return V095Helper;
                case TinCanVersionFamily.V1_0_x:   return V10Helper;
                default:
                    throw new InvalidArgumentException("Could not get TypeHelper for TinCanVersion " + version);
            }
        }
    }
}
