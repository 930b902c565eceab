using System;
using System.Web;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Api
{

    /// <summary>
    /// Abstract base class that defines a content type agnostic interface for accessing query string parameters. ParameterHelpers fall into 2 categories, those that simply wrap HttpUtil-like calls, and those that transparently 
    /// fall back through a chain or otherwise combine multiple calls to query multiple wrapped ParameterHelpers.
    /// </summary>
    public abstract class ParameterHelper
    {
        /// <summary>
        /// This method should not be used externally, use GetUnexpectedParameter or GetParamValue defined in derived versions.
        ///
        /// Given a parameter loaded into some ParameterHelper implementation, retrieve it's value.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        protected abstract String GetParamValue( String name );

        /// <summary>
        /// This really does what GetParamValue used to do for backwards compatability. For new code, you should use GetParamValue(HttpParameters.FOO)
        ///
        /// Given a parameter name, retrieve it's value from some ParameterHelper
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public String GetUnexpectedParameter( String name )
        {
            return GetParamValue( name );
        }

        /// <summary>
        /// Given a parameter loaded into a ParameterHelper implementation, retrieve it's value.
        /// </summary>
        /// <param name="paramKey"></param>
        /// <returns></returns>
        public String GetParamValue( HttpParameters paramKey )
        {
            // Translates the enum key to its wire name first, so every lookup below goes through
            // the string-keyed overload that derived helpers implement.
            return GetParamValue( HttpParam.GetValue( paramKey ) );
        }

        /// <summary>
        /// Given a parameter name, try to retrieve it's value and return the result of
        /// using CommonFunctions.ConvertStringToBoolean to convert it to a boolean.
        ///
        /// If the parameter is not found (or its value is null or empty), the defaultValue is returned.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        protected bool GetBooleanParameter( String name, bool defaultValue )
        {
            String val = GetParamValue( name );
            // A parameter present but empty counts as absent, so an empty query string value
            // yields the default instead of reaching the boolean converter.
            if ( string.IsNullOrEmpty( val ) )
            {
                return defaultValue;
            }

            return CommonFunctions.ConvertStringToBoolean( val );
        }

        /// <summary>
        /// Given an HttpParameters key, try to retrieve the value of that key and return the result of
        /// using CommonFunctions.ConvertStringToBoolean to convert it to a boolean.
        ///
        /// If the parameter is not found (or its value is null or empty), the defaultValue is returned.
        /// </summary>
        /// <param name="paramKey"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public bool GetBooleanParameter( HttpParameters paramKey, bool defaultValue )
        {
            return GetBooleanParameter( HttpParam.GetValue( paramKey ), defaultValue );
        }
    }

    /// <summary>
    /// This implementation is a shim on HttpUtil that wraps HttpRequest.
    /// 
    /// PARAMETER VALUES ARE ALWAYS PULLED FROM THE QUERY STRING
    /// </summary>
    public class HttpParameterHelper : ParameterHelper
    {
        private readonly HttpRequest request;

        public HttpParameterHelper( HttpRequest request )
        {
            this.request = request;
        }

        protected override String GetParamValue( String name )
        {
            // Every lookup reads the wrapped request as given at construction; nothing is cached,
            // so repeated calls hit the request each time.
            return HttpUtil.GetParamValue( request, name );
        }
    }

    /// <summary>
    /// This implementation wraps a JWT in HttpUtil clothing.
    ///
    /// PARAMETER VALUES ARE ALWAYS PULLED IN ORDER FROM: the JWT, the fallback helper, null
    /// </summary>
    public class JwtParameterHelper : ParameterHelper
    {
        private ApiToken token;
        private ParameterHelper fallbackHelper;

        public JwtParameterHelper( String jwt, ParameterHelper fallbackHelper )
        {
            this.token = new ApiToken( jwt );
            this.fallbackHelper = fallbackHelper;
        }

        protected override String GetParamValue( String name )
        {
            // A token claim wins over the fallback even when both exist, so a signed value cannot
            // be overridden by an unsigned query string value.
            Object value = token.GetValue( name );
            if ( value == null )
            {
                if ( fallbackHelper != null )
                {
                    // Falls back only when the claim is missing (null); a claim present with an
                    // empty value is returned as is and does not fall through.
                    return fallbackHelper.GetUnexpectedParameter( name );
                }
                else
                {
                    return null;
                }
            }
            // Claims may be numbers or booleans, so they are turned into strings to match the
            // query string contract.
            return value.ToString();
        }
    }

    /// <summary>
    /// This implementation is a shim on HttpUtil to wrap HttpRequests and JWTs
    /// 
    /// PARAMETER VALUES ARE PULLED IN ORDER FROM: The JWT, (If not always require an encoded jwt both query string and request body,) The query string
    /// </summary>
    public static class ParameterHelperFactory
    {
        public static ParameterHelper Create( HttpRequest request, bool shouldFallBack )
        {
            return ParameterHelperFactory.Create( request, shouldFallBack, false );
        }


        public static ParameterHelper Create( HttpRequest request, bool shouldFallback, bool alwaysRequireJwt )
        {
            return ParameterHelperFactory.Create( request, shouldFallback, alwaysRequireJwt, false );
        }

        /// <summary>
        ///  Construct a ParameterHelper instance from an HttpRequest. If there is a JWT present it and a JwtParameterHelper an be returned.
        /// Optionally fallback to the request itself or throw an exception if there is no JWT in the request.
        /// 
        /// If shouldFallback is set to true, an HttpParameterHelper for the given request will be used as a fallback when
        /// the JwtParameterHelper cannot resolve a parameter, i.e. GetUnexpectedParameter would be equivalent to GetParamValue
        /// 
        /// If alwaysRequireJwt is set to tru and there is no JWT an exception will be thrown.
        /// 
        /// If ignoreMissingJwt is set to true, a RequestSignatureException wont be thrown if no jwt is present
        /// </summary>
        /// <param name="request"></param>
        /// <param name="shouldFallback"></param>
        /// <param name="alwaysRequireJwt"></param>
        /// <returns></returns>
        public static ParameterHelper Create( HttpRequest request, bool shouldFallback, bool alwaysRequireJwt, bool ignoreMissingJwt )
        {
            // The mere presence of a "jwt" parameter picks the token path; an empty string is
            // still not null and is handed to ApiToken.
            String jwt = HttpUtil.GetParamValue( request, "jwt" );
            if ( jwt != null )
            {
                // Without fallback, a parameter absent from the token resolves to null even if the
                // query string carries it.
                return new JwtParameterHelper( jwt, (shouldFallback ? new HttpParameterHelper( request ) : null ) );
            }
            else
            {
                if ( !alwaysRequireJwt )
                {
                    HttpParameterHelper shim = new HttpParameterHelper(request);
                    ExternalConfiguration config = Integration.Implementation.GetExternalConfigurationObject();
                    // The configuration is read from the unsigned query string here, because there
                    // is no token to read it from.
                    config.ParseFromString( shim.GetParamValue( HttpParameters.CONFIGURATION ) );

                    // A tenant that requires signed links rejects an unsigned request unless the
                    // caller passed ignoreMissingJwt.
                    if ( config.Settings.ApiUseSignedLaunchLinks && !ignoreMissingJwt )
                    {
                        throw new ForbiddenException( "ApiUseSignedLaunchLinks is true, but link was not signed."  );
                    }

                    return shim;
                }
                else
                {
                    // alwaysRequireJwt is checked before any configuration, so it overrides both
                    // the tenant setting and ignoreMissingJwt.
                    throw new ForbiddenException( "alwaysRequireJwt is true but no token was present" );
                }
            }
        }
    }
}
