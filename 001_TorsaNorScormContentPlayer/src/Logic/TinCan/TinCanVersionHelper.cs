using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// Converts between version enums, their wire strings and their families.
    /// </summary>
    public class TinCanVersionHelper
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TinCanVersionHelper));

        private static IDictionary<TinCanVersion, TinCanVersionFamily> familyMap = null;
        private static IDictionary<TinCanVersion, TinCanVersionFamily> FamilyMap
        {
            get { return TinCanVersionHelper.familyMap; }
        }

        // should be in order from oldest to latest
        public static TinCanVersion[] Versions = new TinCanVersion[] { TinCanVersion.V0_9, TinCanVersion.V0_95, TinCanVersion.V1_0_3 };
        // should be in order from oldest to latest
        public static TinCanVersionFamily[] VersionFamilies = new TinCanVersionFamily[] { TinCanVersionFamily.V0_9, TinCanVersionFamily.V0_95, TinCanVersionFamily.V1_0_x };

        /// <summary>
        /// Every TinCanVersion value needs an entry here, or GetVersionFamily throws
        /// KeyNotFoundException for it.
        /// </summary>
        static TinCanVersionHelper()
        {
            familyMap = new Dictionary<TinCanVersion, TinCanVersionFamily>();
            FamilyMap[TinCanVersion.V0_9]   = TinCanVersionFamily.V0_9;
            FamilyMap[TinCanVersion.V0_95]  = TinCanVersionFamily.V0_95;
            FamilyMap[TinCanVersion.V1_0_0] = TinCanVersionFamily.V1_0_x;
            FamilyMap[TinCanVersion.V1_0_1] = TinCanVersionFamily.V1_0_x;
            FamilyMap[TinCanVersion.V1_0_2] = TinCanVersionFamily.V1_0_x;
            FamilyMap[TinCanVersion.V1_0_3] = TinCanVersionFamily.V1_0_x;
        }

        /// <summary>
        ///  Returns an array of the string representations of the versions
        /// </summary>
        /// <param name="versions"></param>
        /// <returns></returns>
        public static string[] StringValues(TinCanVersion[] versions)
        {
            string[] retVal = new string[versions.Length];
            for(int i = 0; i < versions.Length; i++)
            {
                retVal[i] = TinCanVersionHelper.StringValue(versions[i]);
            }
            return retVal;
        }

        /// <summary>
        ///  Given a TinCanVersion, returns the actual string representation of it as
        ///  it matches what should be sent in the tincan_version query parameter in a
        ///  Tin Can API call
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static string StringValue(TinCanVersion version)
        {
            // Turns the enum name into wire form, e.g. V1_0_3 becomes "1.0.3".
            return version.ToString().ToLowerInvariant().Replace("v", "").Replace("_", ".");
        }

        /// <summary>
        ///  Given a Tin Can version string value, gets the TinCanVersion that it
        ///  corresponds to. Will match to the latest version of a version family
        ///  if a version family string value is provided.
        /// </summary>
        /// <param name="tinCanVersion"></param>
        /// <returns></returns>
        public static TinCanVersion Parse(string tinCanVersion)
        {
            // An exact match such as "1.0.1" becomes V1_0_1 and is returned directly; a null input
            // throws before the try block.
            string tinCanEnumString = "V" + tinCanVersion.Replace(".", "_");
            try
            {
                return (TinCanVersion)Enum.Parse(typeof(TinCanVersion), tinCanEnumString, true);
            }
            catch (System.Exception) { } // proceed to match version family

            // Families are tried newest first so the more specific prefix wins, e.g. "1.0.9"
            // matches family "1.0" and returns V1_0_3.
            int familyIndex = VersionFamilies.Length - 1;
            for (int i = familyIndex; i >= 0; i--)
            {
                TinCanVersionFamily family = VersionFamilies[i];
                string famPrefix = TinCanVersionHelper.StringValue(family).ToLowerInvariant();
                // V1_0_x reads as "1.0.x", so removing ".x" leaves the prefix "1.0".
                famPrefix = famPrefix.Replace(".x", "");
                // This is a plain prefix test, so "0.95" also starts with "0.9"; trying 0.95
                // before 0.9 is what keeps it in the right family.
                if (tinCanVersion.ToLowerInvariant().StartsWith(famPrefix))
                {
                    int idx = TinCanVersionHelper.GetIndexOfLatestVersionInFamily(famPrefix);
                    if(idx >= 0) // should be guaranteed since family was valid
                    {
                        return TinCanVersionHelper.Versions[idx];
                    }
                }
            }
            throw new ArgumentException("Could not match the version in the tinCanVersion param (" + tinCanVersion + ") to any known version of Tin Can spec.");
        }

        /// <summary>
        /// Given the string value of a TinCanVersionFamily, such as '0.9', returns the
        /// index of the last (and hence the latest) version that belongs to that version
        /// family in the Versions array.
        /// </summary>
        /// <param name="famPrefix"></param>
        /// <returns></returns>
        public static int GetIndexOfLatestVersionInFamily(string famPrefix)
        {
            int lastIdx = Versions.Length - 1;
            for(int i = lastIdx; i >= 0; i--)
            {
                // Prefix matching means "0.9" would also match "0.95", so the result depends on
                // the order of Versions.
                string aVer = TinCanVersionHelper.StringValue(Versions[i]).ToLowerInvariant();
                if(aVer.StartsWith(famPrefix))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Any failure in Parse, including a null argument, counts as invalid rather than being
        /// rethrown.
        /// </summary>
        public static bool IsValidTinCanVersion(string tinCanVersion)
        {
            try
            {
                TinCanVersionHelper.Parse(tinCanVersion);
                return true;
            }
            catch (Exception e)
            {
                Logger.Debug("Invalid Tin Can version: tinCanVersion", e);
                return false;
            }
        }

        /// <summary>
        /// Return the latest version of Tin Can
        /// </summary>
        /// <returns></returns>
        public static TinCanVersion GetLatestVersion()
        {
            return Versions[Versions.Length - 1];
        }

        /// <summary>
        /// Return the oldest version of Tin Can
        /// </summary>
        /// <returns></returns>
        public static TinCanVersion GetOldestVersion()
        {
            return Versions[0];
        }

        /// <summary>
        /// Returns the model version where the statement model is the same as the given version.
        /// i.e. get the statement model version for a given Tin Can version
        /// </summary>
        /// <param name="tinCanVersion"></param>
        /// <returns></returns>
        public static TinCanVersionFamily GetStatementModelVersion(TinCanVersion tinCanVersion)
        {
            return GetVersionFamily(tinCanVersion);
        }

        /// <summary>
        /// Returns the model version where the actor model is the same as the given version
        /// </summary>
        /// <param name="tinCanVersion"></param>
        /// <returns></returns>
        public static TinCanVersionFamily GetActorModelVersion(TinCanVersion tinCanVersion)
        {
            // Only 0.9 has its own actor model; every later version uses the 1.0 actor model.
            if(tinCanVersion.Equals(TinCanVersion.V0_9)) return TinCanVersionFamily.V0_9;
            return TinCanVersionFamily.V1_0_x;
        }

        /// <summary>
        /// Returns the int index of the versionFamilyOrdinal. The 'ordinal' index is the int index of
        /// the version family in the index of the Enum for TinCanVersionFamily. This is also the index
        /// in the TinCanVersionHelper.VersionFamilies array of that version family. Throws if the
        /// version family is not found.
        /// </summary>
        /// <param name="tinCanVersionFamily"></param>
        /// <returns></returns>
        public static int GetVersionFamilyOrdinal(TinCanVersionFamily tinCanVersionFamily)
        {
            for(int i = 0; i < TinCanVersionHelper.VersionFamilies.Length; i++)
            {
                if(VersionFamilies[i].Equals(tinCanVersionFamily)) return i;
            }
            throw new InvalidArgumentException("Unexpected Tin Can version: " + tinCanVersionFamily);
        }
         
        /// <summary>
        /// Returns the version family to which a version belongs
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public static TinCanVersionFamily GetVersionFamily(TinCanVersion version)
        {
            // Throws KeyNotFoundException for a version with no entry in the map.
            return FamilyMap[version];
        }

        /// <summary>
        ///  Given a TinCanVersionFamily, returns the actual string representation of it as
        ///  it matches what should be sent in the tincan_version query parameter in a
        ///  Tin Can API call
        /// </summary>
        /// <param name="versionFamily"></param>
        /// <returns></returns>
        public static string StringValue(TinCanVersionFamily versionFamily)
        {
            return versionFamily.ToString().ToLowerInvariant().Replace("v", "").Replace("_", ".");
        }

        /// <summary>
        /// Given a Tin Can version family value as a string, return the TinCanVersionFamily for that tincan version family
        /// </summary>
        /// <param name="tinCanVersionFamily"></param>
        /// <returns></returns>
        public static TinCanVersionFamily ParseVersionFamily(string tinCanVersionFamily)
        {
            // Unlike Parse there is no fallback, so an unknown string makes Enum.Parse throw, e.g.
            // "1.0.x" maps to V1_0_x.
            string tinCanEnumString = "V" + tinCanVersionFamily.Replace(".", "_");
            return (TinCanVersionFamily)Enum.Parse(typeof(TinCanVersionFamily), tinCanEnumString, true);
        }
    }
}
