/*
 * Converts a v1 dispatch to v2. Flags, ids and registration figures are copied directly, while the
 * expiration and registration reset strings are turned into dates, with "none" read as no date.
 */
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	public class DispatchSchemaConversionHelper
	{
		public static v2Models.DispatchSchema ToV2(model.DispatchSchema src)
		{
			if (src == null)
			{
				return null;
			}
			var dest = new v2Models.DispatchSchema();

			dest.AllowNewRegistrations = src.AllowNewRegistrations;
			dest.CourseId = src.CourseId;
			dest.DestinationId = src.DestinationId;
			dest.Enabled = src.Enabled;
			dest.Instanced = src.Instanced;
			dest.RegistrationCap = src.RegistrationCap;
			dest.RegistrationCount = src.RegistrationCount;

			// The "none" marker is overwritten with null on the v1 source object itself, before
			// GetApiDateTime reads it. This means the caller's object is changed by the
			// conversion.
			if (src.ExpirationDate == "none") {
				src.ExpirationDate = null;
			}
			dest.ExpirationDate = SwaggerDateHelper.GetApiDateTime(src.ExpirationDate);
			if (src.RegistrationResetDate == "none") {
				src.RegistrationResetDate = null;
			}
			dest.RegistrationResetDate = SwaggerDateHelper.GetApiDateTime(src.RegistrationResetDate);

			return dest;
		}
	}
}
