/*
 * Reads request parameters that may arrive either as one string or as a list. Both overloads throw
 * ArgumentException naming the parameter when it is null. ApiRoot is read from the system settings
 * on every access.
 */
using System.Collections.Generic;
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using static TorsaNor.ScormContentPlayer.Logic.Configuration.GeneratedConfigurationSettings;

namespace TorsaNor.Engine.api.util {
    public class NancyHelper {

        public static string GetStringValueOrFirstValue(string stringParameter, string name)
        {
            assertNotNull(stringParameter, name);
            return stringParameter;
        }
        public static string GetStringValueOrFirstValue(List<string> stringParameter, string name) {
               assertNotNull(stringParameter, name);
               // Returns the first element, or null when the list is empty but not null.
               foreach(var stringValue in stringParameter)
                  return stringValue;
               return null;
        }

        static void assertNotNull(object p, string name) {
            if (p == null)
                throw new System.ArgumentException("Missing parameter: "+name);
        }

        public static string ApiRoot => ConfigurationManager.GetSystemSettings().ApiRoot;
    }
}
