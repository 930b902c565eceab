using System;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Util.ParserUtil;

namespace com.torsanor.scormengine.dispatch.db {
    /// <summary>
    /// Works out the paging window for a list query: the start time, end time, last key seen and
    /// page size.
    /// </summary>
    public class ListQueryLimits {

        public string LastPk;
        public NullableDateTime SinceDt = null;
        public NullableDateTime UntilDt;
        public int MaxResults;

        public ListQueryLimits(string more, string since, string until, int maxWithSince, int maxWithoutSince)
        {
            LastPk = null;
            if (!String.IsNullOrEmpty(since))
            {
                SinceDt = new NullableDateTime(GetDateTimeFromString(since, true));
            }

            if (!String.IsNullOrEmpty(until))
            {
                UntilDt = new NullableDateTime(GetDateTimeFromString(until, true));
            }


            // A "more" token overrides any since value given, because paging resumes from the
            // token's timestamp and primary key.
            if (!String.IsNullOrEmpty(more))
            {
                var moreToken = new MoreToken(more);
                SinceDt = new NullableDateTime(moreToken.TimeStampUTC);
                LastPk = moreToken.PrimaryKey;
            }

            // A since date, whether given directly or from a token, selects the maxWithSince page
            // size; otherwise maxWithoutSince applies.
            MaxResults = SinceDt == null ? maxWithoutSince : maxWithSince; // Not sure I like putting these here, but it's the only way to get in with when deciding if we have a since
                                                                          // date provided by the user or not
        }
    }
}
