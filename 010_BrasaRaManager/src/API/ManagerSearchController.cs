using System.Collections.Generic;
using System.Web.Http;
using BrasaRa.Manager.Models;

namespace BrasaRa.Manager.API
{
    /// <summary>
    /// The manager search's data (ManagerSearchModel): one list per kind, each item with its value and search tokens.
    /// </summary>
    public class ManagerSearchController : _ApiControllerBase
    {
        [HttpGet]
        public List<ManagerSearchModel.CourseDatum> Courses() { return ManagerSearchModel.Courses(User.ID); }

        [HttpGet]
        public List<ManagerSearchModel.PlanDatum> Plans() { return ManagerSearchModel.Plans(User.ID); }

        [HttpGet]
        public List<ManagerSearchModel.UserDatum> Users() { return ManagerSearchModel.Users(User.ID); }

        [HttpGet]
        public List<ManagerSearchModel.CreditDatum> Credits() { return ManagerSearchModel.Credits(); }
    }
}
