/*
 * Serves the WebDAV root for the authenticated user. It holds no files, and its collection list
 * offers a calendar and an address book, each at a fixed path under the application's WebDAV/
 * folder. The root's own entry lists home sets and a principal that all point back to WebDAV/. The
 * calendar colour is looked up first in a remote cache, then in the user's stored calendar
 * properties, which are loaded once per provider. A miss or any failure falls back to a fixed
 * colour; Get, Put and Delete are refused.
 */
using System.Collections.Generic;
using System.Web;
using ZallaLio.Config.Calendaring;
using ZallaLio.WebDAV.Commands;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Resources;
using EvbeDex.ZallaLio.Remoting;

namespace ZallaLio.WebDAV.ResourceProvider
{
    public class RootProvider : ResourceProviderBase
    {
        private const string bypass = "BYPASS_KEY_PLACEHOLDER";
        /// <summary>
        /// Cached for each provider instance; stays null if loading failed.
        /// </summary>
        private CalendarData _caldata;

        public RootProvider(HttpApplication context, RequestSettings settings) : base(context, settings) { }

        public override string DisplayName
        {
            get { return RequestSettings.AuthenticationInfo.UserName; }
        }
        /// <summary>
        /// Loads lazily. A failed load is swallowed and returns null, and the load is tried again
        /// on the next read.
        /// </summary>
        protected CalendarData CalData
        {
            get 
            {
                try
                {
                    if (_caldata == null)
                    {
                        _caldata = RemoteMail.LoadUserCalProperties(bypass, DisplayName);
                    }
                }
                catch
                {
                    
                }
                return _caldata;
            } 
        }

        /// <summary>
        /// Example for calendar-color: a cache hit is returned directly. On a miss, the stored
        /// properties are searched under CALENDAR-COLOR, and a hit is written back to the cache
        /// under the original key. Otherwise #4b96d7 is returned. If CalData is null, reading its
        /// Properties throws and the catch returns the same fallback. A null or empty key returns
        /// null.
        /// </summary>
        private string GetPropertyByName(string key)
        {
            string propValue = "";
            try
            {
                if (System.String.IsNullOrEmpty(key))
                {
                    return null;
                }
                propValue = RemoteMail.GetCalPropertyCacheItem(bypass, DisplayName, key);

                if (propValue == null)
                {
                    // Stored keys are looked up upper-cased, while the cache uses the key as
                    // passed in.
                    if (CalData.Properties.TryGetValue(key.ToUpperInvariant(), out propValue))
                    {
                        RemoteMail.AddCalPropertyCache(bypass, DisplayName, key, propValue);
                    }
                    else
                    {
                        propValue = "#4b96d7";
                    }
                }
            }
            catch
            {
                return "#4b96d7";
            }
            return propValue;
        }


        /// <summary>
        /// The base entry already holds resourcepath, displayname and the privilege set. This
        /// override adds the resource type, both home sets and the principal.
        /// </summary>
        protected override WebDAVResource BuildSelfCollection(WebDAVResource thisCollection)
        {
            base.BuildSelfCollection(thisCollection);
            thisCollection.Properties.Add(ResourceType());
            thisCollection.Properties.Add(CalHomeSet());
            thisCollection.Properties.Add(ContactHomeSet());
            thisCollection.Properties.Add(CurrentUserPrincipal());
            return thisCollection;
        }

        private WebDAVProperty ResourceType()
        {
            return new WebDAVProperty("resourcetype", "DAV:", "") { SubProperties = { new WebDAVProperty("collection", "DAV:", "") } };
        }

        private WebDAVProperty CurrentUserPrincipal()
        {
            WebDAVProperty property = new WebDAVProperty("current-user-principal", "DAV:", "");
            // Principal, calendar home and address book home all point to the same WebDAV/ path.
            WebDAVProperty hrefProperty = new WebDAVProperty("href", "DAV:", Context.VirtualAppPath() + "WebDAV/");
            property.SubProperties.Add(hrefProperty);
            return property;
        }

        private WebDAVProperty CalHomeSet()
        {
            WebDAVProperty property = new WebDAVProperty("calendar-home-set", "urn:ietf:params:xml:ns:caldav", "");
            WebDAVProperty hrefProperty = new WebDAVProperty("href", "DAV:", Context.VirtualAppPath() + "WebDAV/");
            property.SubProperties.Add(hrefProperty);
            return property;
        }
        private WebDAVProperty ContactHomeSet()
        {
            WebDAVProperty property = new WebDAVProperty("addressbook-home-set", "urn:ietf:params:xml:ns:carddav", "");
            WebDAVProperty hrefProperty = new WebDAVProperty("href", "DAV:", Context.VirtualAppPath() + "WebDAV/");
            property.SubProperties.Add(hrefProperty);
            return property;
        }
        /// <summary>
        /// The base call creates the list before the adds. The CollectionResources getter then
        /// re-enters this method, finds a non-null list and returns it without looping. The
        /// calendar comes first, then the contacts.
        /// </summary>
        protected override void EnsureCollectionResources()
        {
            if (_collectionResources == null)
            {
                base.EnsureCollectionResources();
                CollectionResources.Add(AddCalendarResource());
                CollectionResources.Add(AddContactResource());
            }
        }

        private CollectionResource AddContactResource()
        {
            CollectionResource contactResource = new CollectionResource();
            // Fixed path WebDAV/ab/ under the application path, typed below as a collection and a
            // CardDAV addressbook.
            contactResource.Properties.Add(new WebDAVProperty("resourcepath", "DAV:", Context.VirtualAppPath() + "WebDAV/ab/"));
            contactResource.Properties.Add(new WebDAVProperty("displayname", "DAV:", "My Contacts"));
            WebDAVProperty resourceTypeProperty = new WebDAVProperty("resourcetype", "DAV:", "");
            resourceTypeProperty.SubProperties.Add(new WebDAVProperty("collection", "DAV:", ""));
            resourceTypeProperty.SubProperties.Add(new WebDAVProperty("addressbook", "urn:ietf:params:xml:ns:carddav", ""));
            contactResource.Properties.Add(resourceTypeProperty);

            // Apple needs this
            WebDAVProperty thisProperty = new WebDAVProperty("current-user-privilege-set", "DAV:", "");
            WebDAVProperty privSubProperty = new WebDAVProperty("privilege", "DAV:", "");
            privSubProperty.SubProperties.Add(new WebDAVProperty("read", "DAV:", ""));
            privSubProperty.SubProperties.Add(new WebDAVProperty("write", "DAV:", ""));
            privSubProperty.SubProperties.Add(new WebDAVProperty("write-properties", "DAV:", ""));
            privSubProperty.SubProperties.Add(new WebDAVProperty("write-content", "DAV:", ""));
            thisProperty.SubProperties.Add(privSubProperty);
            contactResource.Properties.Add(thisProperty);

            return contactResource;
        }
        private CollectionResource AddCalendarResource()
        {
            CollectionResource calResource = new CollectionResource();
            // Fixed path WebDAV/cal/, typed below as both a collection and a CalDAV calendar.
            calResource.Properties.Add(new WebDAVProperty("resourcepath", "DAV:", Context.VirtualAppPath() + "WebDAV/cal/"));
            calResource.Properties.Add(new WebDAVProperty("displayname", "DAV:", "My Calendar"));
            try
            {
                // GetPropertyByName already handles its own failures; this catch gives the same
                // colour if anything else here throws.
                calResource.Properties.Add(new WebDAVProperty("calendar-color", "http://apple.com/ns/ical/", GetPropertyByName("calendar-color")));
            }
            catch
            {
                calResource.Properties.Add(new WebDAVProperty("calendar-color", "http://apple.com/ns/ical/", "#4b96d7"));
            }
            WebDAVProperty resourceTypeProperty = new WebDAVProperty("resourcetype", "DAV:", "");
            resourceTypeProperty.SubProperties.Add(new WebDAVProperty("collection", "DAV:", ""));
            resourceTypeProperty.SubProperties.Add(new WebDAVProperty("calendar", "urn:ietf:params:xml:ns:caldav", ""));
            calResource.Properties.Add(resourceTypeProperty);
            return calResource;
        }
        /// <summary>
        /// The root holds no files, so a query or listing here finds none.
        /// </summary>
        protected override void EnsureFileResources()
        {
            if (_fileResources == null)
            {
                _fileResources = new List<WebDAVResource>();
            }
        }

        /// <summary>
        /// Writing, deleting or reading at the root is reported as a bad command.
        /// </summary>
        public override CommandResult Put(string path, string Content, bool create, string ifExistsETag)
        {
            throw new WebDAVBadCommandException("Put not supported in the root folder");
        }

        public override CommandResult Delete(string path)
        {
            throw new WebDAVBadCommandException("Delete not supported in the root folder");
        }

        public override CommandResult Get(string path)
        {
            throw new WebDAVBadCommandException("Get not supported in the root folder");
        }
    }
}
