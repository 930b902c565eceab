using System;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// Document returned from /about resource
    /// A resource located at /about is required to tell the caller information about the LRS and what
    /// TinCan features it supports (such as different versions)
    /// </summary>
    public class AboutDocument : Extensible
    {
        private TinCanVersion[] versions;

        /// <summary>
        /// What versions of TinCanAPI is supported
        /// </summary>
        public String[] Version
        {
            // Returns a fresh array on each read, so changing it leaves the stored versions
            // untouched.
            get {
                String[] result = new String[versions.Length];
                for (int i = 0; i < versions.Length; i++)
                {
                    result[i] = TinCanVersionHelper.StringValue(versions[i]);
                }
                return result;
            }
            set {
                // Null or empty input is ignored and keeps the previous versions.
                if (value != null && value.Length > 0)
                {
                    TinCanVersion[] newVersion = new TinCanVersion[value.Length];
                    for (int i = 0; i < value.Length; i++)
                    {
                        // Each string goes through Parse; the array is only replaced after all
                        // entries parse.
                        newVersion[i] = TinCanVersionHelper.Parse(value[i]);
                    }
                    this.versions = newVersion;
                }
            }
        }            
    }   
}
