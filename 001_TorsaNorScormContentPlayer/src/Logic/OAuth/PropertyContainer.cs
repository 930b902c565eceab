using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.OAuth
{
    /// <summary>
    /// Extra named values carried with an OAuth object; they are stored with it (e.g. the id of a
    /// pending authorization request on an accessor).
    /// </summary>
    [Serializable]
    public class PropertyContainer
    {
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        public Dictionary<string, string> Properties
        {
            get { return properties; }
            set { properties = value ?? new Dictionary<string, string>(); }
        }

        public string GetProperty(string name)
        {
            string value;
            return properties.TryGetValue(name, out value) ? value : null;
        }

        public void SetProperty(string name, string value)
        {
            properties[name] = value;
        }
    }
}
