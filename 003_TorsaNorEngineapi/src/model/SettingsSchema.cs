/*
 * Models settings: a single required value, one setting entry with an Explicit flag, and a list of
 * entries to post.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class SettingSchema
	{
		        [Required]
		
		public string Value { get; set; }
        
	}
    
	public class SettingsIndividualSchema
	{
		
		
		public string SettingId { get; set; }
        
		
		
		public string Value { get; set; }
        
		
		
		public Boolean Explicit { get; set; }
        
        /// <summary>
        /// Explicit already defaults to false, so this assignment changes no value.
        /// </summary>
        public SettingsIndividualSchema()
		{
			this.Explicit = false;
		}
	}
    
	public class SettingsPostSchema
	{
		
		
		
		public List<SettingsIndividualSchema> Settings { get; set; }
        
	}
}
