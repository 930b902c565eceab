/*
 * Copies xAPI endpoint settings between the v1 and v2 API models, and a null input always yields
 * null. The first two overloads copy Url, UserName and Password as they stand. The third builds a
 * v1 endpoint from a v2 self-sourced pipe by building its Url from the pipe's Params list.
 */
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe;
using v1Models = TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion {
	public class XapiEndpointSchemaConversionHelper {
		public static XapiEndpointSchema  ToV2(v1Models.XapiEndpointSchema src) {
			if (src == null) return null;

			return new v2.Models.XapiEndpointSchema {
				Url = src.Url,
				UserName = src.UserName,
				Password = src.Password
			};
		}

		public static v1Models.XapiEndpointSchema ToV1(v2.Models.XapiEndpointSchema src) {
			if (src == null) return null;

			return new v1Models.XapiEndpointSchema {
				Url = src.Url,
				UserName = src.UserName,
				Password = src.Password
			};
		}

		public static v1Models.XapiEndpointSchema ToV1(v2.Models.XapiSelfSourcedPipeSchema src) {
			if (src == null) return null;

			var dest = new v1Models.XapiEndpointSchema();

			// When Params is null or empty, Url becomes an empty string rather than null.
			if (src.Params != null && src.Params.Count > 0) {
				dest.Url = StatementForwardAsyncProcessor.ReassembleParameters(
					CommonFunctions.ItemValuePairListToDictionary(src.Params), true);
			}
			else {
				dest.Url = string.Empty;
			}

			// No credentials are read from the self-sourced schema, so both fields are set to
			// empty strings instead of being left null.
			dest.UserName = string.Empty;
			dest.Password = string.Empty;

			return dest;
		}
	}
}
