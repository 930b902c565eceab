/*
 * Reads the manager settings, or takes posted settings and stores them through the model's own
 * Save.
 */
using System.Web.Http;
using BrasaRa.Manager.Models;

namespace BrasaRa.Manager.API
{
    public class ManagerSettingsController : _ApiControllerBase
    {
        [HttpGet]
        public ManagerSettingsModel Get()
        {
            return ManagerSettingsModel.Get();
        }

        [HttpPost]
        public void Save(ManagerSettingsModel model)
        {
            model.Save();
        }
    }
}
