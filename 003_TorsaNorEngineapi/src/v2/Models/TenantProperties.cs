namespace TorsaNor.Engine.api.v2.Models
{
    /// <summary>Properties of a tenant that a create-or-update request sets.</summary>
    public class TenantProperties
    {
        public bool? Active { get; set; }
    }
}
