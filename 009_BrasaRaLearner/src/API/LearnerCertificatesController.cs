/*
 * Gives learners a paged, filtered certificate listing and an async download of chosen
 * certificates. LearnerCertificatesModel builds both from the same source, date and search
 * filters.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.Learner.Models;

namespace BrasaRa.Learner.API
{
    public class LearnerCertificatesController : _ApiControllerBase
    {
        /// <summary>
        /// With no attribute, Web API routes this as GET because of its Get name. Results default
        /// to forty per page, starting at page 1.
        /// </summary>
        public LearnerCertificatesModel Get([FromUri] List<string> sources, DateTime? startDate = null, DateTime? endDate = null, string searchText = "", int page = 1, int pageSize = 40)
        {
            return new LearnerCertificatesModel(sources, startDate, endDate, searchText, page, pageSize);
        }
        
        [HttpGet]
        public async Task<HttpResponseMessage> Certificate([FromUri]List<int> certificateIds, [FromUri]List<string> sources, DateTime? startDate = null, DateTime? endDate = null, string searchText = "", bool allSelected = false)
        {
            return await LearnerCertificatesModel.DownloadCertificates(certificateIds, sources, startDate, endDate, searchText, allSelected);
        }
    }
}
