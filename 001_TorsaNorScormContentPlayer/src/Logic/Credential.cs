/*
 * Holds an API caller's identity and permissions. Tenant, course, registration and scopes are all
 * read through Permissions and come back null when it is null, and scope checks are handed to
 * AuthScopeHelper.
 */
using System.Collections.Generic;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.ScormContentPlayer.Logic
{
	public class Credential : IAuthentication
	{
        /// <summary>
        /// Gives the credential the supplied name, an empty scope list and an otherwise default
        /// PermissionsSchema; Id and HashedSecret stay null.
        /// </summary>
        public static Credential BuildRootCredential(string userName)
        {
            var rtn = new Credential();
            rtn.Permissions = new PermissionsSchema();
            rtn.Permissions.Scopes = new List<string>();
            rtn.Name = userName;
            return rtn;
        }


        public string Id { get; set; }
        public string Name { get; set; }
        public string HashedSecret { get; set; }

        public PermissionsSchema Permissions { get; set; }

        public string TenantName { get { return Permissions == null ? null : Permissions.TenantName; } }
        public string CourseId { get { return Permissions == null ? null : Permissions.CourseId; } }
        public string RegistrationId { get { return Permissions == null ? null : Permissions.RegistrationId; } }
        public IList<string> GetScopes() { return Permissions == null ? null : Permissions.Scopes; }
        /// <summary>
        /// Passes this credential's scopes, which may be null, together with the requested scopes
        /// to AuthScopeHelper.IsOneGranted.
        /// </summary>
        public bool IsOneOfGranted(ICollection<string> scopes)
        {
            return AuthScopeHelper.IsOneGranted(GetScopes(), scopes);
        }
	}
}
