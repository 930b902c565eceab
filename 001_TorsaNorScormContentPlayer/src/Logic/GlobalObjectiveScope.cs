using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// An attribute to be applied to Fields in external registration ID classes
    /// signifying that the field's value is part of the global objective scope.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class GlobalObjectiveScope : Attribute
    {
    }
}
