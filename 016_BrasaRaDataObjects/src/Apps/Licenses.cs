using System;
using System.IO;

namespace BrasaRa.DataObjects.Apps
{
    /// <summary>
    /// The installation's licences. A licence is granted only by a licence file issued for this installation;
    /// none is installed with this build (and none is made), so every licensed app answers false.
    /// </summary>
    public static class Licenses
    {
        public static bool SharePoint { get { return IsLicensed("SharePoint"); } }
        public static bool CleSite { get { return IsLicensed("CleSite"); } }
        public static bool CpdSite { get { return IsLicensed("CpdSite"); } }
        public static bool BackgroundJobs { get { return IsLicensed("BackgroundJobs"); } }
        public static bool Sdk { get { return IsLicensed("Sdk"); } }
        public static bool Xapi { get { return IsLicensed("Xapi"); } }
        public static bool LinkedInLearning { get { return IsLicensed("LinkedInLearning"); } }

        private static bool IsLicensed(string app)
        {
            string licenseFile = Path.Combine(Database.DataDirectory, "License.lic");
            if (!File.Exists(licenseFile))
            {
                return false;
            }
            // A licence file must carry the issuer's signature; this build holds no issuer key to check it with,
            // so no licence file is accepted.
            return false;
        }
    }
}
