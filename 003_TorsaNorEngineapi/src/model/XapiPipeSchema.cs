/*
 * Models xAPI pipes linking a source and a target endpoint, each a URL with user name and
 * password: a posting shape holding only the two endpoints, a stored pipe that adds an Id,
 * attempts and timing text, and a required list of stored pipes.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class XapiEndpointSchema
	{
		
		
		public string Url { get; set; }
        
		
		
		public string UserName { get; set; }
        
		
		
		public string Password { get; set; }
        
	}
    
	public class XapiPipeListSchema
	{
		        [Required]
		
		public List<XapiPipeSchema> XapiPipes { get; set; }
        
	}
    
	public class XapiPipePostSchema
	{
		
		
		
		public XapiEndpointSchema Source { get; set; }
        
		
		
		
		public XapiEndpointSchema Target { get; set; }
        
	}
    
	public class XapiPipeSchema
	{
		
		
		public string Id { get; set; }
        
		
		
		public string LastForwardedStatementDate { get; set; }
        
		
		
		public string MoreUrl { get; set; }
        
		
		
		/// <summary>
		/// Int defaulting to 0; the timestamps beside it stay unparsed strings.
		/// </summary>
		public int Attempts { get; set; }
        
		
		
		public string VisibleAfter { get; set; }
        
		
		
		
		public XapiEndpointSchema Source { get; set; }
        
		
		
		
		public XapiEndpointSchema Target { get; set; }
        
	}
}
