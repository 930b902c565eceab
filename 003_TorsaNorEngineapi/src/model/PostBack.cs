/*
 * Describes a postback target: URL, auth type with user name and password, and a results format.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class PostBack
	{
		
		
		public string Url { get; set; }
        
		
		
		public AuthType AuthType { get; set; }
        
		
		
		public string UserName { get; set; }
        
		
		
		public string Password { get; set; }
        
		
		
		public ResultsFormat ResultsFormat { get; set; }
        
        /// <summary>
        /// Both enums are set by parsing UNDEFINED case-insensitively; Enum.Parse throws if either
        /// enum lacks that name.
        /// </summary>
        public PostBack()
		{
			this.AuthType = (AuthType)Enum.Parse(typeof(AuthType), "UNDEFINED", true);
			this.ResultsFormat = (ResultsFormat)Enum.Parse(typeof(ResultsFormat), "UNDEFINED", true);
		}
	}
}
