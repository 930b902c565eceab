/*
 * Exposes Web API endpoints that let a manager or administrator list, approve, deny and export
 * training approvals. Every endpoint first loads the current user and throws a SecurityException
 * unless that user is an administrator or a manager. The bulk actions pass the caller's ID to
 * TrainingApprovals, while the per-id actions run each id through ValidateApprovalRequest first.
 * Listing and export hand their filters to ManagerApprovalsModel.
 */
using System;
using System.Net.Http;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Web.Http;
using BrasaRa.DataObjects;
using BrasaRa.Manager.Models;

namespace BrasaRa.Manager.API
{
    public class ManagerApprovalsController : _ApiControllerBase
    {
        /// <summary>
        /// Query arguments go to the ManagerApprovalsModel constructor in a different order: depth,
        /// location, status, searchText, sort, page.
        /// </summary>
        [HttpGet]
        public ManagerApprovalsModel Get(string searchText = null, int depth = -2, int location = -1, int status = -1, int page = 1, string sort = "date")
        {
            var user = User.GetCurrentUser(true);
            if (!UserRole.userIsAdministrator() && !user.IsManager)
            {
                throw new SecurityException("You do not have access to the manager functions ");
            }

            return new ManagerApprovalsModel(depth, location, status, searchText, sort, page);
        }

        [HttpPost]
        public void DenyAll(string reason)
        {
            var user = User.GetCurrentUser(true);
            if (!UserRole.userIsAdministrator() && !user.IsManager)
            {
                throw new SecurityException("You do not have access to the manager functions");
            }

            // Deny all
            TrainingApprovals.DenyAllPending(user.ID, reason, null);
        }

        [HttpPost]
        public void ApproveAll()
        {
            var user = User.GetCurrentUser(true);
            if (!UserRole.userIsAdministrator() && !user.IsManager)
            {
                throw new SecurityException("You do not have access to the manager functions");
            }

            // Approve all
            TrainingApprovals.ApproveAllPending(user.ID, null);
        }

        [HttpPost]
        public void Deny([FromUri]int[] ids, string reason)
        {
            // A failed check throws instead of skipping, so the loop stops at the first bad id and
            // leaves the ids before it already denied.
            foreach (var id in ids)
            {
                if (ValidateApprovalRequest(id))
                {
                    TrainingApprovals.Deny(id, reason);
                    var approval = new TrainingApproval().Retrieve(id);
                }
            }
        }

        [HttpPost]
        public void Approve([FromUri]int[] ids)
        {
            // As in Deny, one invalid id ends the request with ids before it already approved.
            foreach (var id in ids)
            {
                if (ValidateApprovalRequest(id))
                {
                    TrainingApprovals.Approve(id);
                    var approval = new TrainingApproval().Retrieve(id);
                }
            }
        }

        /// <summary>
        /// Returns true or throws; it never returns false. The manager-for-registrant check runs
        /// for administrators too.
        /// </summary>
        private bool ValidateApprovalRequest(int approvalID)
        {
            var currentUser = User.GetCurrentUser(true);
            if (!UserRole.userIsAdministrator() && !currentUser.IsManager)
            {
                throw new SecurityException("You do not have access to the manager ");
            }
            var approval = new TrainingApproval();
            if (!approval.Retrieve(approvalID))
            {
                throw new Exception("Approval record not found");
            }
            if (!new UserManagers().IsManagerForUser(currentUser.ID, approval.RegistrantUserID))
            {
                throw new Exception("The specified manager does not have access to this approval");
            }

            return true;
        }

        [HttpGet]
        public HttpResponseMessage Download(int depth = -1, int status = -2, string searchText = "")
        {
            var user = User.GetCurrentUser(true);
            if (!UserRole.userIsAdministrator() && !user.IsManager)
            {
                throw new SecurityException("You do not have access to the manager functions");
            }
            int impersonateManagerId = user.ID;
            // Null search text becomes empty, and each single quote is doubled before the text
            // reaches the model.
            return ManagerApprovalsModel.Download(user, impersonateManagerId, depth, status, (searchText ?? "").Replace("'", "''"));
        }
    }
}
