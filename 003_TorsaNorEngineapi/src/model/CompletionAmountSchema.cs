/*
 * Wraps one scaled completion value as a double, which reads 0 when unset.
 */
using System.ComponentModel.DataAnnotations;

namespace TorsaNor.Engine.api.model
{
	public class CompletionAmountSchema
	{
		
		
		public double Scaled { get; set; }
        
	}
}
