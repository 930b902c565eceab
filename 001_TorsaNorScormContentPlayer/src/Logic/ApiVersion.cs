using System;


#region ApiVersions

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Enum representing the different API versions
    /// </summary>
    /// 
    [Serializable()]
    public enum ApiVersion
    {
        /// <summary>
        /// Zero is reserved as the unset value, so a default-initialised field never reads as a
        /// real version.
        /// </summary>
        UNDEFINED = 0,
        v1 = 1,
        v2 = 2
    }

}
#endregion
