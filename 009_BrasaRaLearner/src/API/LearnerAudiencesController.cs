/*
 * Exposes a POST action that hands a Select2 search to LearnerAudiencesModel and returns the
 * matching options.
 */
using System.Collections.Generic;
using System.Web.Http;
using BrasaRa.DataObjects.SharedModels.Select2;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
{
    public class LearnerAudiencesController : _ApiControllerBase
    {
        [HttpPost]
        public List<Option> Select2(Search search)
        {
            return Models.LearnerAudiencesModel.Select2Search(search);
        }
    }
}
