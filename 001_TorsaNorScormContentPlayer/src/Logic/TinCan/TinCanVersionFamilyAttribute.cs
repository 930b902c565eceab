using System;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// Names the version family of a TinCanVersion value, or, on the enum type, the family of the
    /// values that carry no attribute of their own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field, AllowMultiple = false)]
    public class TinCanVersionFamilyAttribute : Attribute
    {
        public TinCanVersionFamilyAttribute(TinCanVersionFamily family)
        {
            Family = family;
        }

        public TinCanVersionFamily Family { get; private set; }
    }
}
