/*
 * Wraps one required Message string; validation rejects null or empty text.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class MessageSchema
	{
		        [Required]
		
		public string Message { get; set; }
        
	}
}
