/*
 * Converts stored xAPI credentials between v1 and v2 field by field. Auth and PermissionsLevel are
 * delegated to their own helpers, and IsEnabled is optional on the v2 side. The list methods back
 * the credentials page helper. ToPost stays within v2: it turns a put body into a credential
 * object by copying the same seven fields, including the nested values that are already v2.
 */
using TorsaNor.Engine.api.v2.Models;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public static class XapiCredentialsSchemaConversionHelper
    {
        public static XapiCredentialSchema ToV2(
            model.XapiCredentialsSchema src)
        {
            if (src == null)
            {
                return null;
            }

            // Id is copied alongside the fields the post body also carries, and Secret is copied
            // as is in both directions.
            return new XapiCredentialSchema
            {
                Id = src.Id,
                Name = src.Name,
                Info = src.Info,
                Secret = src.Secret,
                IsEnabled = src.IsEnabled,
                Auth = XapiCredentialsAuthTypeSchemaConversionHelper.ToV2(src.Auth),
                PermissionsLevel = XapiCredentialsPermissionsLevelSchemaConversionHelper.ToV2(src.PermissionsLevel)
            };

        }

        public static model.XapiCredentialsSchema ToV1(
            XapiCredentialSchema src)
        {
            if (src == null)
            {
                return null;
            }

            var retVal = new model.XapiCredentialsSchema();
            retVal.Id = src.Id;
            retVal.Name = src.Name;
            retVal.Info = src.Info;
            retVal.Secret = src.Secret;
            // When v2 leaves IsEnabled null, the v1 field is not assigned and keeps its initial
            // value.
            if (src.IsEnabled != null)
            {
                retVal.IsEnabled = src.IsEnabled.Value;
            }
            retVal.Auth = XapiCredentialsAuthTypeSchemaConversionHelper.ToV1(src.Auth);
            retVal.PermissionsLevel = XapiCredentialsPermissionsLevelSchemaConversionHelper.ToV1(src.PermissionsLevel);
            return retVal;

        }

        public static List<model.XapiCredentialsSchema> ToV1List(
            IList<XapiCredentialSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            // Each credential converts through ToV1, so the output has the same count and order,
            // and a null entry becomes null.
            var p = new List<model.XapiCredentialsSchema>();
            foreach (var s in src)
            {
               p.Add(ToV1(s));
            }

            return p;

        }

        public static List<XapiCredentialSchema> ToV2List(
            IList<model.XapiCredentialsSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            var p = new List<XapiCredentialSchema>();
            foreach (var s in src)
            {
               p.Add(ToV2(s));
            }

            return p;

        }

        public static XapiCredentialSchema ToPost(
            this XapiCredentialPutSchema src)
        {
            if (src == null)
            {
                return null;
            }

            // Auth and PermissionsLevel are assigned by reference, so the returned object shares
            // those nested objects with the put body.
            return new XapiCredentialSchema
            {
                Id = src.Id,
                Name = src.Name,
                Info = src.Info,
                Secret = src.Secret,
                IsEnabled = src.IsEnabled,
                Auth = src.Auth,
                PermissionsLevel = src.PermissionsLevel
            };

        }
    }
}
