/*
 * Two one-string wrappers: a required LaunchLink and an optional LaunchUrl.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class LaunchLinkSchema
	{
		        [Required]
		
		public string LaunchLink { get; set; }
        
	}
    
	public class LaunchPageResponseSchema
	{
		
		
		public string LaunchUrl { get; set; }
        
	}
}
