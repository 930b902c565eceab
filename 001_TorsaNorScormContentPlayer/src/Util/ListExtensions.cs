using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// ToArray(Type) on generic lists, in the form the engine calls on ArrayList.
    /// </summary>
    public static class ListExtensions
    {
        public static T[] ToArray<T>(this List<T> list, Type elementType)
        {
            return list.ToArray();
        }
    }
}
