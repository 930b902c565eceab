/*
 * Converts a page of credentials between v1 and v2. The XapiCredentials list is handed to the
 * credential helper's list methods, and More is copied unchanged. The list variants below do the
 * same for several pages, passing each element through ToV2 or ToV1.
 */
using TorsaNor.Engine.api.v2.Models;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class XapiCredentialsListSchemaConversionHelper
    {
        public static XapiCredentialsListSchema ToV2(
            model.XapiCredentialsListSchema src)
        {
            if (src == null)
            {
                return null;
            }

            // A null credential list stays null on the other side, and each credential inside
            // keeps its position.
            return new XapiCredentialsListSchema
            {
                XapiCredentials = XapiCredentialsSchemaConversionHelper.ToV2List(src.XapiCredentials),
                More = src.More
            };

        }

        public static model.XapiCredentialsListSchema ToV1(
            XapiCredentialsListSchema src)
        {
            if (src == null)
            {
                return null;
            }

            return new model.XapiCredentialsListSchema
            {
                XapiCredentials = XapiCredentialsSchemaConversionHelper.ToV1List(src.XapiCredentials),
                More = src.More
            };

        }

        public static List<model.XapiCredentialsListSchema> ToV1List(
            IList<XapiCredentialsListSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            // An empty input gives an empty output list; a null input has already returned null
            // above.
            var p = new List<model.XapiCredentialsListSchema>();
            foreach (var s in src)
            {
               p.Add(ToV1(s));
            }

            return p;

        }

        public static List<XapiCredentialsListSchema> ToV2List(
            IList<model.XapiCredentialsListSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            // Null pages map to null entries in the same order.
            var p = new List<XapiCredentialsListSchema>();
            foreach (var s in src)
            {
               p.Add(ToV2(s));
            }

            return p;

        }
    }
}
