using System;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    /// <summary>
    /// Gives the JSON name of a property or field, where it differs from the camel-cased C# name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class PropertyAttribute : Attribute
    {
        public PropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
