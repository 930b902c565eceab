/*
 * Converts a pipe post body between the v1 and v2 models. It carries only the Source and Target
 * endpoints, and each one goes through XapiEndpointSchemaConversionHelper. A null body gives null,
 * and a null endpoint stays null in the result.
 */
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe;
using v1Models = TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion {
	public class XapiPipePostSchemaConversionHelper {
		public static XapiStatementPipePostSchema ToV2(v1Models.XapiPipePostSchema src) {
			if (src == null) return null;

			return new XapiStatementPipePostSchema {
				Source = XapiEndpointSchemaConversionHelper.ToV2(src.Source),
				Target = XapiEndpointSchemaConversionHelper.ToV2(src.Target)
			};
		}

		public static v1Models.XapiPipePostSchema ToV1(XapiStatementPipePostSchema src) {
			if (src == null) return null;

			return new v1Models.XapiPipePostSchema {
				Source = XapiEndpointSchemaConversionHelper.ToV1(src.Source),
				Target = XapiEndpointSchemaConversionHelper.ToV1(src.Target)
			};
		}
	}
}
