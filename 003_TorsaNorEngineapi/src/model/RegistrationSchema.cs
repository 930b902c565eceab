/*
 * Models registrations: a creation request tying a required learner and registration Id to an
 * optional course, postback and initial state; a summary with progress, dates, a score and nested
 * course, learner, objectives and shared data; and a scaled score. Both constructors set defaults
 * that object initializers can override afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class RegistrationSchema
	{
		
		
		public string CourseId { get; set; }
        
		        /// <summary>
		        /// Required checks only that Learner is present, not that its own fields are
		        /// filled.
		        /// </summary>
		        [Required]
		
		public LearnerSchema Learner { get; set; }
        
		        [Required]
		
		public string RegistrationId { get; set; }
        
		
		
		public Boolean ForCredit { get; set; }
        
		
		
		public string XapiRegistrationId { get; set; }
        
		
		
		public PostBack PostBack { get; set; }
        
		
		
		public RegistrationSummarySchema InitialRegistrationState { get; set; }
        
        /// <summary>
        /// ForCredit starts true rather than the bool default false, and XapiRegistrationId starts
        /// empty rather than null.
        /// </summary>
        public RegistrationSchema()
		{
			this.ForCredit = true;
			this.XapiRegistrationId = "";
		}
	}
    
	public class RegistrationSummarySchema
	{
		
		
		public string Id { get; set; }
        
		
		
		public string XapiRegistrationId { get; set; }
        
		
		
		public string DispatchId { get; set; }
        
		
		
		public int Instance { get; set; }
        
		
		
		public string Updated { get; set; }
        
		
		
		public RegistrationCompletion RegistrationCompletion { get; set; }
        
		
		
		public double RegistrationCompletionAmount { get; set; }
        
		
		
		public RegistrationSuccess RegistrationSuccess { get; set; }
        
		
		
		
		public ScoreSchema Score { get; set; }
        
		
		
		public double TotalSecondsTracked { get; set; }
        
		
		
		public string FirstAccessDate { get; set; }
        
		
		
		public string LastAccessDate { get; set; }
        
		
		
		public string CompletedDate { get; set; }
        
		
		
		public string CreatedDate { get; set; }
        
		
		
		
		public CourseSummarySchema Course { get; set; }
        
		
		
		
		public LearnerSchema Learner { get; set; }
        
		
		
		public List<ObjectiveSchema> GlobalObjectives { get; set; }
        
		
		
		public List<SharedDataEntrySchema> SharedData { get; set; }
        
		
		
		public string SuspendedActivityId { get; set; }
        
		
		
		
		public ActivityResultSchema ActivityDetails { get; set; }
        
        /// <summary>
        /// Sets both status enums by case-insensitive name, UNKNOWN and Unknown, so a new summary
        /// reports unknown until set; Enum.Parse throws ArgumentException if either name is absent.
        /// </summary>
        public RegistrationSummarySchema()
		{
			this.RegistrationCompletion = (RegistrationCompletion)Enum.Parse(typeof(RegistrationCompletion), "UNKNOWN", true);
			this.RegistrationSuccess = (RegistrationSuccess)Enum.Parse(typeof(RegistrationSuccess), "Unknown", true);
		}
	}
    
	public class ScoreSchema
	{
		
		
		public double Scaled { get; set; }
        
	}
}
