/*
 * Models LTI data: launch info with a URL, consumer key and shared secret, a reporter Id wrapper,
 * and a reporter holding a sourced Id, version, outcome URL and nested OAuth credentials.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class LtiInfoSchema
	{
		        [Required]
		
		public string Url { get; set; }
        
		        [Required]
		
		public string ConsumerKey { get; set; }
        
		        [Required]
		
		public string SharedSecret { get; set; }
        
	}
    
	public class LtiReporterIdSchema
	{
		        [Required]
		
		public string LtiReporterId { get; set; }
        
	}
    
	public class LtiReporterSchema
	{
		        [Required]
		
		public string SourcedId { get; set; }
        
		        [Required]
		
		public string Version { get; set; }
        
		        [Required]
		
		public string OutcomeUrl { get; set; }
        
		        /// <summary>
		        /// Required checks only that Credentials is not null; Validator.TryValidateObject
		        /// does not recurse, so the nested key and secret need their own validation.
		        /// </summary>
		        [Required]
		
		public OauthCredentialsSchema Credentials { get; set; }
        
	}
    
	public class OauthCredentialsSchema
	{
		        [Required]
		
		public string ConsumerKey { get; set; }
        
		        [Required]
		
		public string SharedSecret { get; set; }
        
	}
}
