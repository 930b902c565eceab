/*
 * Counts users with a total and dispatched and non-dispatched ints, optionally named by tenant,
 * plus a summary holding a combined entry and a required per-tenant list.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class UserCountDetailSchema
	{
		
		
		public string TenantName { get; set; }
        
		        /// <summary>
		        /// Required never fails on an int, so a missing total reads 0.
		        /// </summary>
		        [Required]
		
		public int Total { get; set; }
        
		
		
		public int Dispatched { get; set; }
        
		
		
		public int NonDispatched { get; set; }
        
	}
    
	public class UserCountSummarySchema
	{
		
		
		
		public UserCountDetailSchema CombinedTenants { get; set; }
        
		        [Required]
		
		public List<UserCountDetailSchema> ByTenant { get; set; }
        
	}
}
