/*
 * Wraps one required Link string, which validation rejects when null or empty.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class LinkSchema
	{
		        [Required]
		
		public string Link { get; set; }
        
	}
}
