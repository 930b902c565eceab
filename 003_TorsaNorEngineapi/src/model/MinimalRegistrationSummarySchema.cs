/*
 * Carries one Exists flag; Required cannot fail on a bool, which defaults to false.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class MinimalRegistrationSummarySchema
	{
		        [Required]
		
		public Boolean Exists { get; set; }
        
	}
}
