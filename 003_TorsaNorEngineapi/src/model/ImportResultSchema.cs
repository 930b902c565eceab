/*
 * Models a course import: a request naming a required Url and CourseName with an optional web path
 * and manifest details, the result of an import job, and a wrapper pairing a required Result
 * string with that job result.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class ImportRequestResultSchema
	{
		        [Required]
		
		public string Result { get; set; }
        
		
		
		public ImportResultSchema ImportResult { get; set; }
        
	}
    
	public class ImportRequestSchema
	{
		        [Required]
		
		public string Url { get; set; }
        
		        [Required]
		
		public string CourseName { get; set; }
        
		
		
		public string WebPathToCourse { get; set; }
        
		
		
		public AdHocManifestInformationSchema AdHocManifestInformation { get; set; }
        
        /// <summary>
        /// WebPathToCourse starts as an empty string rather than null, so a request built without
        /// it still carries a string.
        /// </summary>
        public ImportRequestSchema()
		{
			this.WebPathToCourse = "";
		}
	}
    
	public class ImportResultSchema
	{
		
		
		public string JobId { get; set; }
        
		
		
		public Status Status { get; set; }
        
		
		
		public string Message { get; set; }
        
		
		
		public string CourseTitle { get; set; }
        
		
		
		public string WebPathToCourse { get; set; }
        
		
		
		public List<string> ParserWarnings { get; set; }
        
		
		
		public List<string> CourseLanguages { get; set; }
        
		
		
		
		public CourseSummarySchema Course { get; set; }
        
	}
}
