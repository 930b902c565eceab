/*
 * Wraps one required Result string; validation rejects null or empty text.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class StringResultSchema
	{
		        [Required]
		
		public string Result { get; set; }
        
	}
}
