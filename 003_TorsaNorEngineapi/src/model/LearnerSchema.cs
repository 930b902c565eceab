/*
 * Identifies a learner by Id and names; none is marked Required, so all may be null.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class LearnerSchema
	{
		
		public string Id { get; set; }
        
		
		
		public string FirstName { get; set; }
        
		
		
		public string LastName { get; set; }
        
	}
}
