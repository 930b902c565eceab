/*
 * Serves the about endpoints by delegating to a shared AboutServiceImplementation and converting
 * its results with the ToV1 helpers. Each call first passes its configuration through GetV2Config,
 * so a null configuration or one for the special system tenant reaches the service as null.
 */
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation.Conversion;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.Engine.api.implementation
{
    internal class AboutImplementation : IAbout
    {
        private readonly AboutServiceImplementation v2Implementation = new AboutServiceImplementation();

        #region IAbout Members

        // GetAbout
        // --------------
        public AboutSchema getAbout(ExternalConfiguration configuration)
        {
            return
                AboutSchemaConversionHelper.ToV1(v2Implementation.GetAbout(GetV2Config(configuration)));
        }

        // GetAboutUserCount
        // --------------
        public UserCountSummarySchema getAboutUserCount( string before, ExternalConfiguration configuration, string since )
        { 
            // The date strings are parsed by SwaggerDateHelper before the call, and the service
            // receives "since" first and "before" second, which is the reverse of this method's
            // parameter order.
            return
                UserCountSummarySchemaConversionHelper.ToV1( 
                    v2Implementation.GetUserCount( GetV2Config( configuration ), SwaggerDateHelper.GetApiDateTime( since ),
                                                   SwaggerDateHelper.GetApiDateTime( before )));
        }

        private ExternalConfiguration GetV2Config(ExternalConfiguration config)
        {
            // A special system tenant is treated the same as having no configuration, so the
            // service never sees that tenant's configuration object.
            if ( config == null || config.IsSpecialSystemTenant)
            {
                return null;
            }

            return config;
        }

        #endregion
    }
}
