/*
 * Fills in defaults for optional request values: a null bool or int becomes the given default, and
 * a null or empty string becomes the default string.
 */
using System;

namespace TorsaNor.Engine.api.util
{
    public class RequestHelper
    {
        public static bool? ApplyDefault(bool? value, bool defaultValue)
        {
            return value == null ? new Nullable<bool>(defaultValue) : value;
        }

        public static int? ApplyDefault(int? value, int defaultValue)
        {
            return value == null ? new Nullable<int>(defaultValue) : value;
        }

        public static String ApplyDefault(String value, String defaultValue)
        {
            return String.IsNullOrEmpty(value) ? defaultValue : value;
        }

    }
}
