using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using BrasaRa.DataObjects;

namespace BrasaRa.Tests
{
    /// <summary>A request of the site made by a signed-in user (or by nobody), as HttpContext.Current.</summary>
    public static class Signed
    {
        public static void In(User user)
        {
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/learner/", ""), new HttpResponse(new StringWriter()));
            context.User = new GenericPrincipal(new GenericIdentity(user.ID.ToString(), "Forms"), user.RoleNames());
            HttpContext.Current = context;
            // as the site does at its start, for the code that runs after the request's thread (continuations, jobs)
            Paths.PersistApplicationPathsForHangfire();
        }

        public static void Out()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
        }

        /// <summary>A new user, saved through the data layer, with the roles given.</summary>
        public static User NewUser(string firstName, int? managerId = null, params string[] roles)
        {
            var user = new User
            {
                FirstName = firstName,
                LastName = "Tester",
                eMail = firstName.ToLower() + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.test",
                NetworkAlias = firstName.ToLower() + Guid.NewGuid().ToString("N").Substring(0, 8),
                DirectManagerID = managerId
            };
            user.SetPassword("secret-" + firstName);
            user.Save();
            using (var dc = Database.DataContext())
            {
                foreach (string role in roles)
                {
                    dc.UserRoleMemberships.InsertOnSubmit(new DataObjects.Entities.UserRoleMembership { UserID = user.ID, RoleName = role });
                }
                dc.SubmitChanges();
            }
            return User.Get(user.ID, true);
        }
    }
}
