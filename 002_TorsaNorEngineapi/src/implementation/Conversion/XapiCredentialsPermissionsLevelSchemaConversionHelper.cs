/*
 * Converts the credential permissions level holder between v1 and v2, as single objects or lists.
 * Each conversion creates a fresh object and sets its one enum-valued property through
 * EnumUtilities.SetEnum. The property is spelled XapiCredentialsPermissionsLevel on the v1 model
 * and XapiCredentialPermissionsLevel on v2. The credential and credential post helpers use these
 * methods for their PermissionsLevel field.
 */
using Sharpility.Extensions;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using System.Collections.Generic;

namespace TorsaNor.Engine.api.implementation.Conversion
{
    public class XapiCredentialsPermissionsLevelSchemaConversionHelper
    {
        public static XapiCredentialPermissionsLevelSchema ToV2(
            model.XapiCredentialsPermissionsLevelSchema src)
        {
            if (src == null)
            {
                return null;
            }

            var retVal = new XapiCredentialPermissionsLevelSchema();
            // The target property is named by a string literal in the v2 spelling, so the compiler
            // does not check it against the model.
            EnumUtilities.SetEnum(retVal, "XapiCredentialPermissionsLevel", src.XapiCredentialsPermissionsLevel);
            return retVal;
        }

        public static model.XapiCredentialsPermissionsLevelSchema ToV1(
            XapiCredentialPermissionsLevelSchema src)
        {
            if (src == null)
            {
                return null;
            }

            var retVal = new model.XapiCredentialsPermissionsLevelSchema();
            // Here the string uses the v1 spelling, with the extra s.
            EnumUtilities.SetEnum(retVal, "XapiCredentialsPermissionsLevel", src.XapiCredentialPermissionsLevel);
            return retVal;
        }

        public static List<model.XapiCredentialsPermissionsLevelSchema> ToV1List(
            IList<XapiCredentialPermissionsLevelSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            // The input's order and count are kept, and null entries stay null.
            var p = new List<model.XapiCredentialsPermissionsLevelSchema>();
            foreach (var s in src)
            {
               p.Add(ToV1(s));
            }

            return p;

        }

        public static List<XapiCredentialPermissionsLevelSchema> ToV2List(
            IList<model.XapiCredentialsPermissionsLevelSchema> src)
        {
            if (src == null)
            {
                return null;
            }
            
            var p = new List<XapiCredentialPermissionsLevelSchema>();
            foreach (var s in src)
            {
               p.Add(ToV2(s));
            }

            return p;

        }
    }
}
