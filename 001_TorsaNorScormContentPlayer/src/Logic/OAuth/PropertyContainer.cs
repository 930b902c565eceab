using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.OAuth
{
    /// <summary>
    /// Extra named values carried with an OAuth object (not part of its JSON form).
    /// </summary>
    [Serializable]
    public class PropertyContainer
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public object GetProperty(string name)
        {
            object value;
            return properties.TryGetValue(name, out value) ? value : null;
        }

        public void SetProperty(string name, object value)
        {
            properties[name] = value;
        }
    }
}
