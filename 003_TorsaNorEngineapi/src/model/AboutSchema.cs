/*
 * Holds three required text fields for version, platform and distribution; Required rejects null
 * or empty strings when validated.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class AboutSchema
	{
		        [Required]
		
		public string Version { get; set; }
        
		        [Required]
		
		public string Platform { get; set; }
        
		        [Required]
		
		public string Distribution { get; set; }
        
	}
}
