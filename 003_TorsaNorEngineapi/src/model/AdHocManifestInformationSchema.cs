/*
 * Describes a course supplied without its own manifest: a required learning standard and title,
 * plus two optional identifier strings.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class AdHocManifestInformationSchema
	{
		        [Required]
		
		public string LearningStandard { get; set; }
        
		        [Required]
		
		public string Title { get; set; }
        
		
		public string XapiActivityId { get; set; }
        
		
		public string Cmi5PublisherId { get; set; }
        
	}
}
