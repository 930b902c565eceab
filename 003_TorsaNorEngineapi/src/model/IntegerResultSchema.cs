/*
 * Wraps one int Result; Required never fails on a non-nullable int, so an unset 0 passes.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class IntegerResultSchema
	{
		        [Required]
		
		public int Result { get; set; }
        
	}
}
