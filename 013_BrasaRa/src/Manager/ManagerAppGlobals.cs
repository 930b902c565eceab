using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Manager.Models
{
    /// <summary>
    /// What the manager site single-page app gets from its host page: the site's paths, the header links and the text
    /// resources (see AppGlobals).
    /// </summary>
    public class ManagerAppGlobals : AppGlobals
    {
        public ManagerAppGlobals() : base()
        {
        }
    }
}
