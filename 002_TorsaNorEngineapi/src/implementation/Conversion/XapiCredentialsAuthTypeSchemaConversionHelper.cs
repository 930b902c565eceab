/*
 * Converts the credential auth type holder between v1 and v2, singly or across lists. Each
 * conversion creates a fresh object and sets its one enum-valued property through
 * EnumUtilities.SetEnum. The two models spell that property differently: XapiCredentialsAuthType
 * in v1 and XapiCredentialAuthType in v2. The credential and credential post helpers call these
 * methods for their Auth field.
 */
using Sharpility.Extensions;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class XapiCredentialsAuthTypeSchemaConversionHelper
    {
        public static XapiCredentialAuthTypeSchema ToV2(
            model.XapiCredentialsAuthTypeSchema src)
        {
            if (src == null)
            {
                return null;
            }

            var retVal = new XapiCredentialAuthTypeSchema();
            // The property is named by a string, so the compiler does not check it against the v2
            // model; the string carries the v2 spelling.
            EnumUtilities.SetEnum(retVal, "XapiCredentialAuthType", src.XapiCredentialsAuthType);
            return retVal;
        }

        public static model.XapiCredentialsAuthTypeSchema ToV1(
            XapiCredentialAuthTypeSchema src)
        {
            if (src == null)
            {
                return null;
            }

            var retVal = new model.XapiCredentialsAuthTypeSchema();
            // Here the string uses the v1 spelling, with the extra s.
            EnumUtilities.SetEnum(retVal, "XapiCredentialsAuthType", src.XapiCredentialAuthType);
            return retVal;
        }

        public static List<model.XapiCredentialsAuthTypeSchema> ToV1List(
            IList<XapiCredentialAuthTypeSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            // Null entries come through as null at the same index.
            var p = new List<model.XapiCredentialsAuthTypeSchema>();
            foreach (var s in src)
            {
               p.Add(ToV1(s));
            }

            return p;

        }

        public static List<XapiCredentialAuthTypeSchema> ToV2List(
            IList<model.XapiCredentialsAuthTypeSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            var p = new List<XapiCredentialAuthTypeSchema>();
            foreach (var s in src)
            {
               p.Add(ToV2(s));
            }

            return p;

        }
    }
}
