/*
 * Empty base class for web services that derives from WebService.
 */
using System.Web.Services;

namespace BrasaRa.WebComponents
{
    public class SS_BaseWebService : System.Web.Services.WebService
    {
    }
}
