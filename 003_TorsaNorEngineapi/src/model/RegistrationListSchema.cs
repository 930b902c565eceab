/*
 * Holds a required list of registration summaries plus an optional More string; an empty list
 * passes validation.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class RegistrationListSchema
	{
		        [Required]
		
		public List<RegistrationSummarySchema> Registrations { get; set; }
        
		
		public string More { get; set; }
        
	}
}
