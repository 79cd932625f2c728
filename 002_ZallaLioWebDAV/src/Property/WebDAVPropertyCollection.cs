/*
 * Ordered list of WebDAV properties with lookup and removal by name. Both ignore case and stop at
 * the first match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZallaLio.WebDAV.Property
{
    public class WebDAVPropertyCollection : Collection<WebDAVProperty>
    {
        public WebDAVPropertyCollection() : base() {}

        /// <summary>
        /// Returns null when no property has the name; if names repeat, the earliest one added
        /// wins.
        /// </summary>
        public WebDAVProperty this[string propertyName]
        {
            get
            {
                WebDAVProperty foundProp = null;
                foreach (WebDAVProperty propX in Items)
                {
                    if (string.Equals(propX.Name, propertyName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        foundProp = propX;
                        break;
                    }
                }

                return foundProp;
            }
        }

        /// <summary>
        /// Removes only the first match; a name that is not present is ignored.
        /// </summary>
        public void Remove(string propertyName)
        {
            for (int i = 0; i < Count; i++)
            {
                WebDAVProperty propX = base[i];
                if (string.Equals(propX.Name, propertyName, StringComparison.InvariantCultureIgnoreCase))
                {
                    RemoveAt(i);
                    break;
                }
            }
        }

        public List<string> GetPropertyNames()
        {
            List<string> returnItems = new List<string>();

            foreach (WebDAVProperty propX in Items)
            {
                returnItems.Add(propX.Name);
            }

            return returnItems;
        }

        /// <summary>
        /// Each entry is replaced by whatever its own Clone returns, and the order is kept.
        /// </summary>
        public WebDAVPropertyCollection Clone()
        {
            WebDAVPropertyCollection returnValue = new WebDAVPropertyCollection();

            foreach (WebDAVProperty entry in this)
            {
                returnValue.Add(entry.Clone());
            }

            return returnValue;
        }
    }
}
