using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.CLE.Models
{
    /// <summary>
    /// What the CLE and CPD sites single-page app gets from its host page: the site's paths, the header links and the text
    /// resources (see AppGlobals).
    /// </summary>
    public class CLEAppGlobals : AppGlobals
    {
        public CLEAppGlobals() : base()
        {
        }
    }
}
