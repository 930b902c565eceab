/*
 * Passes a ManagerGlobalSettingsModel, bound from the request body, straight to that model's own
 * Save method.
 */
using BrasaRa.DataObjects;
using BrasaRa.Manager.Models;
using System.Security;
using System.Web;
using System.Web.Http;

namespace BrasaRa.Manager.API
{
    public class ManagerGlobalSettingsController : _ApiControllerBase
    {
        public void Save(ManagerGlobalSettingsModel model)
        {
            model.Save();
        }
    }
}
