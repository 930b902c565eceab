/*
 * Runs an extended action named in a request's variables. Only metadata actions are supported.
 * Each one needs a "url" variable and is passed to a MetaDataFetcher built from the request
 * context and ActivityStorage. A get returns the fetch record; delete and refresh return null
 * after acting; any other action throws.
 */
using System.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
    public class ExtendedActionsHelper: TinCanComponent
    {
        public ActivityStorage ActivityStorage { get; set; }

        public ExtendedActionsHelper(TinCanFacilities tcFacilities, ActivityStorage activityStorage) : base(tcFacilities)
        {
            ActivityStorage = activityStorage;
        }

        public object PerformExtendedAction(TCAPIContext ctx, IDictionary requestVars)
        {
            var action = (string)requestVars["action"];
            if (string.IsNullOrEmpty(action))
            {
                throw new MissingArgumentException("action");
            }
            // Lower-casing makes the match case-insensitive, so "Get_Metadata_Record" is handled
            // like "get_metadata_record".
            action = action.ToLowerInvariant();

            // The test is Contains, not Equals, so any action with "_metadata" in it comes here;
            // an unknown one gets the more specific error that lists the valid metadata actions.
            if (action.Contains("_metadata"))
            {
                //metadata req - get the url and send it on
                var url = (string)requestVars["url"];
                if (string.IsNullOrEmpty(url))
                {
                    throw new InvalidArgumentException("Parameter 'url' required");
                }
                var fetcher = new MetaDataFetcher(ctx, ActivityStorage, null);
                if (action.Equals("get_metadata_record"))
                {
                    return fetcher.GetFetchRecord(url);
                }
                else if(action.Equals("delete_metadata_record"))
                {
                    fetcher.DeleteFetchRecord(url);
                }
                else if(action.Equals("refresh_metadata"))
                {
                    fetcher.UpdateActivityDefinition(url);
                }
                else
                {
                    throw new InvalidArgumentException("metadata action " + action +
                         " not recognized. valid actions: 'get_metadata_record', 'delete_metadata_record', 'refresh_metadata'");
                }
            }
            else
            {
                throw new InvalidArgumentException("action '" + action + "' not recognized");
            }

            // Only delete_metadata_record and refresh_metadata reach this line.
            return null;
        }
    }
}
