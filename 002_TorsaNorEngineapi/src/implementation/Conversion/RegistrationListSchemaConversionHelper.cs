/*
 * Converts paged registration lists between the V1 and V2 RegistrationListSchema shapes. Each
 * entry is handed to RegistrationSummarySchemaConversionHelper, and More is carried across
 * unchanged. A null list converts to null.
 */
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using V1=TorsaNor.Engine.api.model;
using V2=TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class RegistrationListSchemaConversionHelper
    {
        /// <summary>
        /// The one registration id is passed to the conversion of every entry, so each converted
        /// entry takes its XapiRegistrationId from that same id. When it is null, no entry gets
        /// one.
        /// </summary>
        public static V2.RegistrationListSchema ToV2(ExternalConfiguration configuration, ExternalRegistrationId reg, V1.RegistrationListSchema src)
        {
            if (src == null) { return null; }
            else return new V2.RegistrationListSchema()
            {
                Registrations = RegistrationSummarySchemaConversionHelper.ToV2List(configuration, reg, src.Registrations),
                More = src.More
            };
        }

        /// <summary>
        /// The same package id is shared by every entry; when it is null, each entry parses its own
        /// from its Course Id and Version.
        /// </summary>
        public static V1.RegistrationListSchema ToV1(ExternalConfiguration config, ExternalPackageId package, V2.RegistrationListSchema src)
        {
            if (src == null) { return null; }
            else return new V1.RegistrationListSchema()
            {
                Registrations = RegistrationSummarySchemaConversionHelper.ToV1List(config, package, src.Registrations),
                More = src.More
            };
        }
    }
}
