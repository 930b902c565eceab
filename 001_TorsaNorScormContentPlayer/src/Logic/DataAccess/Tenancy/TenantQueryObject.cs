/*
 * Filter options for tenant queries: whether deactivated tenants are included.
 */
namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy
{
    public class TenantQueryObject
    {
        public bool IncludeDeactivated { get; set; }
    }
}
