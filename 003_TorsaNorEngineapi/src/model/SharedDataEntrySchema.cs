/*
 * Holds one shared data entry as an Id and a Value, both optional strings.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class SharedDataEntrySchema
	{
		
		
		public string Id { get; set; }
        
		
		
		public string Value { get; set; }
        
	}
}
