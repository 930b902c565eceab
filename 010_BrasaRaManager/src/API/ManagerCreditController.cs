/*
 * Builds a ManagerCreditModel for one id, after turning a null search text into an empty string
 * and doubling its single quotes (O'Neil becomes O''Neil).
 */
using BrasaRa.DataObjects;
using BrasaRa.Manager.Models;
using System.Web.Http;


namespace BrasaRa.Manager.API
{
    public class ManagerCreditController : _ApiControllerBase
    {
        [HttpGetAttribute]
        public ManagerCreditModel Get(int id, int year = 0, int depth  = -1, int location = -1, string searchText = "")
        {
            if (searchText == null)
                searchText = string.Empty;

            return new ManagerCreditModel(id, year, depth, location, searchText.Replace("'", "''"));
        }
    }
}
