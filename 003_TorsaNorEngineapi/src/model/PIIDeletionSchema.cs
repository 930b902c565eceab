/*
 * Models a PII deletion job: a request listing learner Ids and untyped agent objects, a result
 * holding the job Id, and a later result with a message and DeleteStatus.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class PIIDeletionRequestResultSchema
	{
		
		
		public string JobId { get; set; }
        
	}
    
	public class PIIDeletionRequestSchema
	{
		
		
		public List<string> LearnerIds { get; set; }
        
		
		
		public List<object> Agents { get; set; }
        
	}
    
	public class PIIDeletionResultSchema
	{
		
		
		public string JobId { get; set; }
        
		
		
		public string Message { get; set; }
        
		
		
		public DeleteStatus DeleteStatus { get; set; }
        
	}
}
