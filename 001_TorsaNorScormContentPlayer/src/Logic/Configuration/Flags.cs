/*
 * Parses a settings string into a set of enum flags, where "all" sets every flag and "none" sets
 * none. Any other string is split and each part parsed as an enum value of the given type.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public class Flags<T> : IFlags<T>
    {
        HashSet<T> FlagsSet = new HashSet<T>();
        bool All;

        public Flags(string flagsString, Type type)
        {
            flagsString = flagsString.Trim();
            // The keyword test ignores case and outer whitespace, so " ALL " also sets All and
            // skips parsing.
            if (flagsString.ToLowerInvariant().Equals("all"))
            {
                All = true;
                return;
            }

            if (!flagsString.ToLowerInvariant().Equals("none"))
            {
                // An entry left empty after trimming, such as the one between two adjacent
                // delimiters, is skipped; duplicates collapse in the set.
                string[] flags = BaseConfigurationSettings.ParseDelimitedString(flagsString);
                foreach (string flag in flags)
                {
                    string f = flag.Trim();
                    if (!string.IsNullOrEmpty(f))
                    {
                        FlagsSet.Add(BaseConfigurationSettings.ParseEnum<T>(f, type));
                    }
                }
            }
        }

        #region IFlags<T> Members

        public bool IsSet(T flag)
        {
            // Once All is set, the set stays empty and every flag reports as set.
            return All || FlagsSet.Contains(flag);
        }

        #endregion
    }
}
