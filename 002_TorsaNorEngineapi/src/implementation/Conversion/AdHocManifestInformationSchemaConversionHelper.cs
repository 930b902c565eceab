/*
 * Maps v1 ad hoc manifest information to a new v2 ad hoc import request, copying learning
 * standard, title, xAPI activity id and cmi5 publisher id; null input gives null.
 */
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class AdHocManifestInformationSchemaConversionHelper
    {
        public static TorsaNor.Engine.api.v2.Models.ImportAdHocReferenceRequestSchema ToV2(TorsaNor.Engine.api.model.AdHocManifestInformationSchema src)
        {
            if (src == null)
            {
                return null;
            }
            TorsaNor.Engine.api.v2.Models.ImportAdHocReferenceRequestSchema dst = new TorsaNor.Engine.api.v2.Models.ImportAdHocReferenceRequestSchema();
            dst.LearningStandard = src.LearningStandard;
            dst.Title = src.Title;
            dst.XapiActivityId = src.XapiActivityId;
            dst.Cmi5PublisherId = src.Cmi5PublisherId;
            return dst;
        }
    }
}
