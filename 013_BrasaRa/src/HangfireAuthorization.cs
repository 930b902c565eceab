/*
 * Admits Hangfire dashboard requests only when UserRole.userIsAdministrator() is true; the
 * dashboard context itself is never read.
 */
using Hangfire.Annotations;
using Hangfire.Dashboard;
using BrasaRa.DataObjects;

namespace BrasaRa
{
  public class HangfireAuthorization : IDashboardAuthorizationFilter
  {
    public bool Authorize([NotNull] DashboardContext context)
    {
      return UserRole.userIsAdministrator();
    }
  }
}
