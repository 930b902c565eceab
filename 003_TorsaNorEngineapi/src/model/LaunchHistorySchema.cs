/*
 * Records launches: a list wrapper and one entry with launch and exit times as local and UTC text,
 * completion and success statuses, a score, tracked seconds and a history log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class LaunchHistoryListSchema
	{
		
		
		public List<LaunchHistorySchema> LaunchHistory { get; set; }
        
	}
    
	public class LaunchHistorySchema
	{
		
		
		public string Id { get; set; }
        
		
		
		public int InstanceId { get; set; }
        
		
		
		public string LaunchTime { get; set; }
        
		
		
		public string LaunchTimeUtc { get; set; }
        
		
		
		public string ExitTime { get; set; }
        
		
		
		public string ExitTimeUtc { get; set; }
        
		
		
		public CompletionStatus CompletionStatus { get; set; }
        
		
		
		public SuccessStatus SuccessStatus { get; set; }
        
		
		
		
		public ScoreSchema Score { get; set; }
        
		
		
		public double TotalSecondsTracked { get; set; }
        
		
		
		public string HistoryLog { get; set; }
        
		
		
		public string LastRuntimeUpdate { get; set; }
        
		
		
		public string LastRuntimeUpdateUtc { get; set; }
        
        /// <summary>
        /// Enum.Parse with ignoreCase true matches a member named Unknown in any casing, so a new
        /// entry reports Unknown for both statuses; it throws ArgumentException if either enum has
        /// no such name.
        /// </summary>
        public LaunchHistorySchema()
		{
			this.CompletionStatus = (CompletionStatus)Enum.Parse(typeof(CompletionStatus), "Unknown", true);
			this.SuccessStatus = (SuccessStatus)Enum.Parse(typeof(SuccessStatus), "Unknown", true);
		}
	}
}
