/*
 * Wraps one required Id string; validation fails when it is null or empty.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class IdSchema
	{
		        [Required]
		
		public string Id { get; set; }
        
	}
}
