/*
 * Converts a dispatch's registration count and last reset time between v1 and v2. The v1 side
 * keeps the reset time as a string in which "none" means no reset, while v2 holds a date. Each
 * direction therefore translates that marker before or after the date helper runs.
 */
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class DispatchRegistrationCountSchemaConversionHelper
	{
		public static v2Models.DispatchRegistrationCountSchema ToV2(model.RegistrationCountSchema src)
		{
			if(src == null)
			{
				return null;
			}
			var dest = new v2Models.DispatchRegistrationCountSchema();

			var lastResetTime = src.LastResetTime;
			// The "none" marker is swapped for null before it reaches
			// SwaggerDateHelper.GetApiDateTime, so the marker is never parsed as a date.
			if (lastResetTime == "none") {
				lastResetTime = null;
			}
			dest.LastResetDate = SwaggerDateHelper.GetApiDateTime(lastResetTime);

			dest.RegistrationCount = src.RegistrationCount;

			return dest;
		}
		public static model.RegistrationCountSchema ToV1(v2Models.DispatchRegistrationCountSchema src)
		{
			if(src == null)
			{
				return null;
			}
			var dest = new model.RegistrationCountSchema();

			dest.RegistrationCount = src.RegistrationCount.Value;

			var lastResetTime = SwaggerDateHelper.GetIsoDateTime(src.LastResetDate);
			// A null or empty ISO string is written as "none", which is the same marker ToV2
			// recognises on the way in.
			if (string.IsNullOrEmpty(lastResetTime)) {
				lastResetTime = "none";
			}
			dest.LastResetTime = lastResetTime;

			return dest;
		}
	}
}
