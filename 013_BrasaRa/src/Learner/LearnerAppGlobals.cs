using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Learner.Models
{
    /// <summary>
    /// What the learning site (learner) single-page app gets from its host page: the site's paths, the header links and the text
    /// resources (see AppGlobals).
    /// </summary>
    public class LearnerAppGlobals : AppGlobals
    {
        public LearnerAppGlobals() : base()
        {
        }
    }
}
