/*
 * Models destinations: a named destination, that data paired with a required Id, and a required
 * list of such pairs with an optional More string beside it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class DestinationIdSchema
	{
		        [Required]
		
		public string Id { get; set; }
        
		        [Required]
		
		public DestinationSchema Data { get; set; }
        
	}
    
	public class DestinationListSchema
	{
		        [Required]
		
		public List<DestinationIdSchema> Destinations { get; set; }
        
		
		/// <summary>
		/// Not marked Required, so it may stay null while the list beside it must be present.
		/// </summary>
		public string More { get; set; }
        
	}
    
	public class DestinationSchema
	{
		        [Required]
		
		public string Name { get; set; }
        
	}
}
