/*
 * Pairs a registration count with an optional LastResetTime string; Required on the int cannot
 * fail.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class RegistrationCountSchema
	{
		        [Required]
		
		public int RegistrationCount { get; set; }
        
		
		
		public string LastResetTime { get; set; }
        
	}
}
