/*
 * Loads one page of up to 40 employees under the current user for the manager employees screen.
 * Field initializers fill the depth and location filter lists before the constructor body runs.
 * The constructor turns employeeDepth into a direct-reports flag and an audience id, and
 * GetFilteredEmployees maps each retrieved learner to an ID, name and picture URL.
 */
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Manager.Models
{
    public class ManagerEmployeesModel
    {
        public ManagerEmployeesModel(int employeeDepth, int locationID, string searchText, int page)
        {
            var depth = employeeDepth > 0 ? employeeDepth : -1;
            Employees = GetFilteredEmployees(employeeDepth == -3, locationID, depth, searchText, page);
        }
        public List<FilterItem> DepthOfInterestFilters = ManagerFilters.GetDepthFilterItems();
        public List<FilterItem> LocationFilters = ManagerFilters.GetLocationFilterItems();
        public List<Employee> Employees;

        private static List<Employee> GetFilteredEmployees(bool includeDirectReportsOnly, int locationID, int audienceID, string searchText, int page)
        {
            var managerId = User.CurrentUserID;
            // The picture URL comes from a separate User.Get for each returned row.
            return UserManagers.RetrieveLearners(managerId, includeDirectReportsOnly, searchText, locationID, audienceID, page, 40)
                    .Select(u => new Employee
                    {
                        ID = u.UserID.ToInt(-1),
                        Name = u.FullName,
                        PictureURL = User.Get(u.UserID.ToInt(-1), true).GetCurrentPictureURL()
                    })
                    .ToList();
        }

        public class Employee
        {
            public int ID;
            public string Name;
            public string PictureURL;
        }
    }
}
