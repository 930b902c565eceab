/*
 * Carries one comment as four optional strings; DateTime here is plain text, not System.DateTime,
 * so nothing parses or checks its format.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class CommentSchema
	{
		
		
		public string Value { get; set; }
        
		
		
		public string Location { get; set; }
        
		
		
		public string Language { get; set; }
        
		
		
		public string DateTime { get; set; }
        
	}
}
