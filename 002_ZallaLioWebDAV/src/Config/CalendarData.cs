using System;
using System.Collections.Generic;

namespace ZallaLio.Config.Calendaring
{
    /// <summary>
    /// A user's stored calendar properties, keyed by the upper-cased property name.
    /// </summary>
    [Serializable]
    public class CalendarData
    {
        private Dictionary<string, string> _properties = new Dictionary<string, string>();

        public Dictionary<string, string> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// Adds or replaces the property; its name is stored in upper case.
        /// </summary>
        public void AddProperty(string name, string value)
        {
            _properties[name.ToUpperInvariant()] = value;
        }
    }
}
