/*
 * Maps post-back settings between the V1 PostBack model and the V2 PostBackSchema, in both
 * directions. Each direction returns null for null input and copies Url, UserName and Password
 * straight across. The two enum-valued fields go through EnumUtilities.SetEnum, which receives the
 * target property name as a string.
 */
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.Engine.api.implementation.Conversion
{
	
    public class PostBackSchemaConversionHelper
    {

        public static PostBackSchema ToV2(PostBack src)
        {
            if (src == null) { return null; }
            var v2 = new PostBackSchema();

            // AuthType and ResultsFormat are named by string here and at the matching lines in
            // ToV1, so renaming either property on a model also means changing these strings.
            EnumUtilities.SetEnum(v2, "AuthType", src.AuthType);
            EnumUtilities.SetEnum(v2, "ResultsFormat", src.ResultsFormat);
            v2.Url = src.Url;
            v2.UserName = src.UserName;
            v2.Password = src.Password;

            return v2;
        }

        public static PostBack ToV1(PostBackSchema src)
        {
            if (src == null) { return null; }
            var v1 = new PostBack();

            EnumUtilities.SetEnum(v1, "AuthType", src.AuthType);
            EnumUtilities.SetEnum(v1, "ResultsFormat", src.ResultsFormat);
            v1.Url = src.Url;
            v1.UserName = src.UserName;
            v1.Password = src.Password;

            return v1;
        }
    }

}
