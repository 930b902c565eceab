/*
 * Models a dispatch that links a required destination Id to a required course Id, plus a wrapper
 * pairing it with an Id and a list of such pairs with an optional More string. The constructor
 * gives every optional field a starting value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class DispatchIdSchema
	{
		        [Required]
		
		public string Id { get; set; }
        
		        [Required]
		
		public DispatchSchema Data { get; set; }
        
	}
    
	public class DispatchListSchema
	{
		        [Required]
		
		public List<DispatchIdSchema> Dispatches { get; set; }
        
		
		public string More { get; set; }
        
	}
    
	public class DispatchSchema
	{
		        [Required]
		
		public string DestinationId { get; set; }
        
		        [Required]
		
		public string CourseId { get; set; }
        
		
		
		public Boolean AllowNewRegistrations { get; set; }
        
		
		
		public Boolean Instanced { get; set; }
        
		
		
		public int RegistrationCap { get; set; }
        
		
		
		public string ExpirationDate { get; set; }
        
		
		
		public string ExternalConfig { get; set; }
        
		
		
		public Boolean Enabled { get; set; }
        
		
		
		public int RegistrationCount { get; set; }
        
		
		
		public string RegistrationResetDate { get; set; }
        
        /// <summary>
        /// Object initializers run after this constructor, so these values hold only for properties
        /// that the caller or input leaves unset.
        /// </summary>
        public DispatchSchema()
		{
			// The false and 0 assignments match the values these fields already have; only the
			// string fields change from null.
			this.AllowNewRegistrations = false;
			this.Instanced = false;
			this.RegistrationCap = 0;
			// ExpirationDate starts as the text "none" rather than null, so a reader always gets a
			// string even when no date was given.
			this.ExpirationDate = "none";
			this.ExternalConfig = "";
			this.Enabled = false;
			this.RegistrationCount = 0;
			this.RegistrationResetDate = "";
		}
	}
}
