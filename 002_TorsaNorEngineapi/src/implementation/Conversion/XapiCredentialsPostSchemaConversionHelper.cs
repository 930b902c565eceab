/*
 * Converts the credential post body between v1 and v2. It copies Name, Info, Secret and IsEnabled
 * and passes Auth and PermissionsLevel to their own helpers. The list variants map each element in
 * order through ToV2 or ToV1 and keep null inputs null.
 */
using TorsaNor.Engine.api.v2.Models;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class XapiCredentialsPostSchemaConversionHelper
    {
        public static XapiCredentialPostSchema ToV2(
            model.XapiCredentialsPostSchema src)
        {
            if (src == null)
            {
                return null;
            }

            // Auth and PermissionsLevel each return null when the source field is null, so missing
            // nested values stay missing.
            return new XapiCredentialPostSchema
            {
                Name = src.Name,
                Info = src.Info,
                Secret = src.Secret,
                IsEnabled = src.IsEnabled,
                Auth = XapiCredentialsAuthTypeSchemaConversionHelper.ToV2(src.Auth),
                PermissionsLevel = XapiCredentialsPermissionsLevelSchemaConversionHelper.ToV2(src.PermissionsLevel)
            };

        }

        public static model.XapiCredentialsPostSchema ToV1(
            XapiCredentialPostSchema src)
        {
            if (src == null)
            {
                return null;
            }

            var retVal = new model.XapiCredentialsPostSchema();
            retVal.Name = src.Name;
            retVal.Info = src.Info;
            retVal.Secret = src.Secret;
            // IsEnabled is set only when v2 supplies it; otherwise the v1 field keeps the value it
            // has after construction.
            if (src.IsEnabled != null)
            {
                retVal.IsEnabled = src.IsEnabled.Value;
            }
            // The nested fields are converted after the flat ones; the order does not matter,
            // since each assignment reads only src.
            retVal.Auth = XapiCredentialsAuthTypeSchemaConversionHelper.ToV1(src.Auth);
            retVal.PermissionsLevel = XapiCredentialsPermissionsLevelSchemaConversionHelper.ToV1(src.PermissionsLevel);
            return retVal;

        }

        public static List<model.XapiCredentialsPostSchema> ToV1List(
            IList<XapiCredentialPostSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            // An empty input gives an empty list, and a null entry stays null.
            var p = new List<model.XapiCredentialsPostSchema>();
            foreach (var s in src)
            {
               p.Add(ToV1(s));
            }

            return p;

        }

        public static List<XapiCredentialPostSchema> ToV2List(
            IList<model.XapiCredentialsPostSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            var p = new List<XapiCredentialPostSchema>();
            foreach (var s in src)
            {
               p.Add(ToV2(s));
            }

            return p;

        }
    }
}
