using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	/// <summary>
	/// One node of an activity tree; Children nests further nodes of the same type.
	/// </summary>
	public class CourseActivitySchema
	{
		
		
		public string ExternalIdentifier { get; set; }
        
		
		
		public string ItemIdentifier { get; set; }
        
		
		
		public string ResourceIdentifier { get; set; }
        
		
		
		public ActivityType ActivityType { get; set; }
        
		
		
		public string Href { get; set; }
        
		
		
		/// <summary>
		/// Kept as a string, not a number; nothing here parses it.
		/// </summary>
		public string ScaledPassingScore { get; set; }
        
		
		
		public string Title { get; set; }
        
		
		
		/// <summary>
		/// Null or empty marks a leaf; nothing here limits the tree's depth.
		/// </summary>
		public List<CourseActivitySchema> Children { get; set; }
        
	}
    
	public class CourseDetailSchema
	{
		
		
		public string Id { get; set; }
        
		
		
		public int Version { get; set; }
        
		
		
		public string Title { get; set; }
        
		
		
		public CourseLearningStandard CourseLearningStandard { get; set; }
        
		
		
		public int RegistrationCount { get; set; }
        
		
		
		public string Updated { get; set; }
        
		
		
		public string WebPath { get; set; }
        
		
		
		
		public CourseActivitySchema RootActivity { get; set; }
        
		
		
		
		public Metadata Metadata { get; set; }
        
	}
    
	public class CourseListSchema
	{
		
		
		
		public List<CourseSummarySchema> Courses { get; set; }
        
		
		
		public string More { get; set; }
        
	}
    
	public class CourseSummarySchema
	{
		
		
		public string Id { get; set; }
        
		
		
		public int Version { get; set; }
        
		
		
		public string Title { get; set; }
        
		
		
		public CourseLearningStandard CourseLearningStandard { get; set; }
        
		
		
		public int RegistrationCount { get; set; }
        
		
		
		public string Updated { get; set; }
        
		
		
		
		public Metadata Metadata { get; set; }
        
	}
    
	public class Metadata
	{
		
		
		public string Title { get; set; }
        
		
		
		public string TitleLanguage { get; set; }
        
		
		
		public string Description { get; set; }
        
		
		
		public string DescriptionLanguage { get; set; }
        
	}
#if false // ActivityType and CourseLearningStandard stand twice: Enums.cs holds the ones the engine fills (UNKNOWN…, SCORM_11…).
        
	/// <summary>
	/// Values follow declaration order, with Course as 0 and the value of any unset property;
	/// reordering changes them.
	/// </summary>
	public enum ActivityType
	{
				Course,
        				Module,
        				SCO,
        				Asset,
        				Cluster,
        
	}
        
	/// <summary>
	/// An unset property reads as tincan, the first member; members must keep their order to keep
	/// their numbers.
	/// </summary>
	public enum CourseLearningStandard
	{
				tincan,
        				cmi5,
        				custom8,
        				custom12,
        				audio,
        				aicc,
        				cmi1p3,
        
	}
#endif
}
