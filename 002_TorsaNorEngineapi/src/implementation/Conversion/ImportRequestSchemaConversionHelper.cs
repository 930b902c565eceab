/*
 * Turns a v1 import request into a v2 one as an extension method, throwing for a null request or
 * an empty URL. Exactly one of the three v2 request kinds is filled.
 */
using System;
using v2Models = TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	static class ImportRequestSchemaConversionHelper
	{
		public static v2Models.ImportRequestSchema ToV2(this model.ImportRequestSchema src)
		{
			if(src == null)
			{
				throw new ArgumentNullException("src", "Import request can not be null");
			}
			if (string.IsNullOrEmpty(src.Url) ) {
				throw new ArgumentException("URL to import is required", "request.Url");
			}

			var dest = new v2Models.ImportRequestSchema();

			// Ad-hoc manifest information takes priority over the other two cases. Otherwise an
			// empty WebPathToCourse selects a fetch request and a non-empty one selects a
			// reference request. For example, a set Url with no manifest information and an empty
			// WebPathToCourse fills only FetchRequest.Url.
			if (src.AdHocManifestInformation != null) {
				dest.AdHocReferenceRequest = AdHocManifestInformationSchemaConversionHelper.ToV2(src.AdHocManifestInformation);
				dest.AdHocReferenceRequest.LaunchUrl = src.Url;
				dest.AdHocReferenceRequest.WebPathToCourse = src.WebPathToCourse;
			} else if (string.IsNullOrEmpty(src.WebPathToCourse)) {
				dest.FetchRequest = new v2Models.ImportFetchRequestSchema();
				dest.FetchRequest.Url = src.Url;
			} else {
				dest.ReferenceRequest = new v2Models.ImportReferenceRequestSchema();
				dest.ReferenceRequest.Url = src.Url;
				dest.ReferenceRequest.WebPathToCourse = src.WebPathToCourse;
			}

			return dest;
		}
	}
}
