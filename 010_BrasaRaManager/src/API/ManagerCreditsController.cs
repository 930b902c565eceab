/*
 * Builds a ManagerCreditsModel list capped by numDesiredItems (5 by default), after making a null
 * search text empty and doubling its single quotes, as the single-credit endpoint does.
 */
using BrasaRa.DataObjects;
using BrasaRa.Manager.Models;
using System.Web.Http;


namespace BrasaRa.Manager.API
{
    public class ManagerCreditsController : _ApiControllerBase
    {
        [HttpGetAttribute]
        public ManagerCreditsModel Get(int depth = -1, int location = -1, string searchText = "", int numDesiredItems = 5)
        {
            if (searchText == null)
                searchText = string.Empty;

            return new ManagerCreditsModel(depth, location, searchText.Replace("'", "''"), numDesiredItems);
        }
    }
}
