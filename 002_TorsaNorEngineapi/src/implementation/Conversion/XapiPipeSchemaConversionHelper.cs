/*
 * Converts single pipes and lists of pipes between the v1 and v2 models, and the endpoints go
 * through XapiEndpointSchemaConversionHelper. The list methods call the single-item converters
 * element by element. The v1 conversion picks its source from LocalSource when that is present.
 */
using System.Collections.Generic;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe;
using v1Models = TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion {
	public class XapiPipeSchemaConversionHelper {
		/// <summary>
		/// Only Source and Target are carried over. Id, the dates, MoreUrl and Attempts are
		/// dropped.
		/// </summary>
		public static v2.Models.XapiStatementPipePutSchema ToV2Put(v1Models.XapiPipeSchema src) {
			if (src == null) return null;

			return new v2.Models.XapiStatementPipePutSchema {
				Source = XapiEndpointSchemaConversionHelper.ToV2(src.Source),
				Target = XapiEndpointSchemaConversionHelper.ToV2(src.Target)
			};
		}

		public static v2.Models.XapiStatementPipeSchema ToV2(v1Models.XapiPipeSchema src) {
			if (src == null) return null;

			return new v2.Models.XapiStatementPipeSchema {
				Id = src.Id,
				LastForwardedStatementDate = src.LastForwardedStatementDate,
				MoreUrl = src.MoreUrl,
				Attempts = src.Attempts,
				VisibleAfter = src.VisibleAfter,
				Source = XapiEndpointSchemaConversionHelper.ToV2(src.Source),
				Target = XapiEndpointSchemaConversionHelper.ToV2(src.Target)
			};
		}

		public static v1Models.XapiPipeSchema ToV1(v2.Models.XapiStatementPipeSchema src) {
			if (src == null) return null;

			var dest = new v1Models.XapiPipeSchema();
			dest.Id = src.Id;
			dest.LastForwardedStatementDate = src.LastForwardedStatementDate;
			dest.MoreUrl = src.MoreUrl;
			// A null Attempts in the v2 model becomes 0, since the v1 field gets a plain value.
			dest.Attempts = src.Attempts ?? 0;
			dest.VisibleAfter = src.VisibleAfter;

			// LocalSource takes precedence. When it is set, Source is ignored, and the v1 Url is
			// built from LocalSource's Params with empty credentials.
			if (src.LocalSource != null) {
				dest.Source = XapiEndpointSchemaConversionHelper.ToV1(src.LocalSource);
			}
			else {
				dest.Source = XapiEndpointSchemaConversionHelper.ToV1(src.Source);
			}

			dest.Target = XapiEndpointSchemaConversionHelper.ToV1(src.Target);

			return dest;
		}

		/// <summary>
		/// A null list returns null. Null elements become null entries, so count and order are
		/// kept.
		/// </summary>
		public static List<v1Models.XapiPipeSchema> ToV1List(IList<v2.Models.XapiStatementPipeSchema> src) {
			if (src == null) return null;

			var dest = new List<v1Models.XapiPipeSchema>();

			foreach (var s in src) {
				dest.Add(ToV1(s));
			}

			return dest;
		}

		public static List<v2.Models.XapiStatementPipeSchema> ToV2List(IList<v1Models.XapiPipeSchema> src) {
			if (src == null) return null;

			var dest = new List<v2.Models.XapiStatementPipeSchema>();

			foreach (var s in src) {
				dest.Add(ToV2(s));
			}

			return dest;
		}
	}
}
