/*
 * Wraps pipe lists for the v1 and v2 models and hands the elements to
 * XapiPipeSchemaConversionHelper's list converters. A null wrapper gives null, and a null inner
 * list stays null.
 */
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe;
using v1Models = TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion {
	public class XapiPipeListSchemaConversionHelper {
		public static XapiStatementPipeListSchema ToV2(v1Models.XapiPipeListSchema src) {
			if (src == null) return null;

			return new XapiStatementPipeListSchema {
				XapiStatementPipes = XapiPipeSchemaConversionHelper.ToV2List(src.XapiPipes)
			};
		}

		/// <summary>
		/// The v2 property XapiStatementPipes maps to the v1 property XapiPipes.
		/// </summary>
		public static v1Models.XapiPipeListSchema ToV1(XapiStatementPipeListSchema src) {
			if (src == null) return null;

			return new v1Models.XapiPipeListSchema {
				XapiPipes = XapiPipeSchemaConversionHelper.ToV1List(src.XapiStatementPipes)
			};
		}
	}
}
