/*
 * Builds an API token for an import request, storing the target version, package id and redirect
 * URL under their HTTP parameter names.
 */
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Api
{
    public class ImportToken : ApiToken {

        public ImportToken(ExternalConfiguration config, ExternalPackageId pkg, int targetVersion, string redirectUrl) : base(config){
            SetValue( HttpParam.GetValue( HttpParameters.TARGET_VERSION ) , targetVersion );
            // The package id is stored without its version, as a persisted string.
            SetValue( HttpParam.GetValue( HttpParameters.PACKAGE), pkg.CreateVersionlessCopy().PersistToString());
            SetValue( HttpParam.GetValue( HttpParameters.REDIRECT_URL) , redirectUrl );
             
        }
    }
}
