/*
 * Models xAPI credentials: a required list with an optional More string, and a posting shape with
 * name, info, secret, an enabled flag and nested auth type and permission level, each enum wrapped
 * in its own one-field object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class XapiCredentialsAuthTypeSchema
	{
		
		
		public XapiCredentialsAuthType XapiCredentialsAuthType { get; set; }
        
	}
    
	public class XapiCredentialsListSchema
	{
		        [Required]
		
		public List<XapiCredentialsSchema> XapiCredentials { get; set; }
        
		
		public string More { get; set; }
        
	}
    
	public class XapiCredentialsPermissionsLevelSchema
	{
		
		
		public XapiCredentialsPermissionsLevel XapiCredentialsPermissionsLevel { get; set; }
        
	}
    
	public class XapiCredentialsPostSchema
	{
		
		
		public string Name { get; set; }
        
		
		
		public string Info { get; set; }
        
		
		
		public string Secret { get; set; }
        
		
		
		/// <summary>
		/// No constructor sets it, so IsEnabled reads false unless supplied.
		/// </summary>
		public Boolean IsEnabled { get; set; }
        
		
		
		
		public XapiCredentialsAuthTypeSchema Auth { get; set; }
        
		
		
		
		public XapiCredentialsPermissionsLevelSchema PermissionsLevel { get; set; }
        
	}
}
