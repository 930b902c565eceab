/*
 * Holds a required list of Id and Value string pairs; Required only checks that the list is not
 * null, so an empty list passes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class ConfigListSchema
	{
		        [Required]
		
		public List<ConfigurationItem> ConfigurationItems { get; set; }
        
	}
    
	public class ConfigurationItem
	{
		
		
		public string Id { get; set; }
        
		
		
		public string Value { get; set; }
        
	}
}
