/*
 * Wraps one optional Title string, left null when unset.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class TitleSchema
	{
		
		
		
		public string Title { get; set; }
        
	}
}
