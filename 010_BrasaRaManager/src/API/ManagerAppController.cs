/*
 * Serves a GET call that returns a new, default-built LegacyManagerAppModel, with camel-casing of
 * its serialized names switched off.
 */
using System.Web.Http;
using System.Web.Http.Description;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Legacy;

namespace BrasaRa.Manager.API
{
    [CamelCasingOptOut]
    public class ManagerAppController : _ApiControllerBase
    {
        public LegacyManagerAppModel Get()
        {
            return new LegacyManagerAppModel();
        }
    }
}
