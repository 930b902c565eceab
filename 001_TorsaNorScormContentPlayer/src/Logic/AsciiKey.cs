using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// An attribute to be applied to Fields in external ID classes
    /// signifying that the fields won't allow unicode characters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class AsciiKey : Attribute
    {
    }
}
