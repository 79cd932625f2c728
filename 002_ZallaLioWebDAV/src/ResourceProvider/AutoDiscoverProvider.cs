#region Using directives

using System.Collections.Generic;
using Resources = ZallaLio.WebDAV.Resources;
using System.Web;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.Property;

#endregion

namespace ZallaLio.WebDAV.ResourceProvider {
    /// <summary>
    /// Returns the autodiscovery information about this serice.  This is necessary for autodiscovery of calendar and ab integration.
    /// </summary>
    public class AutoDiscoverProvider : ResourceProviderBase {
        /// <summary>
        /// Constructor for the autodiscovery resource provider
        /// </summary>
        /// <param name="context">The HTTPContext for the request</param>
        /// <param name="settings">The settings for the request</param>
        public AutoDiscoverProvider(HttpApplication context, RequestSettings settings) :base(context, settings) {

        }

        /// <summary>
        /// Gets the display name of the collection (login to zallalio)
        /// </summary>
        public override string DisplayName {
            get {
                // The display name is the login name from the request's authentication info, so it
                // needs authentication to have been set up before properties are built.
                return this.RequestSettings.AuthenticationInfo.UserName;
            }
        }

        #region Property Lists
        /// <summary>
        /// Builds the default set of properties for the self-collection (root 'home' folder)
        /// </summary>
        /// <param name="thisCollection">The collection to add the properties to</param>
        protected override Resources.WebDAVResource BuildSelfCollection(Resources.WebDAVResource thisCollection) {
            // The base properties are added first; the four discovery properties below are
            // appended after them in the collection.
            base.BuildSelfCollection(thisCollection);
            thisCollection.Properties.Add(CurrentUserPrincipal());
            thisCollection.Properties.Add(PrincipalCollectionSet());
            thisCollection.Properties.Add(CalHomeSet());
            thisCollection.Properties.Add(ContactHomeSet());
            return thisCollection;
        }
        #endregion //Property Lists

        #region Property Accessors
        /// <summary>
        /// Get the PrincipalCollectionSet for a request, containing the path to this resource URL
        /// </summary>
        private WebDAVProperty PrincipalCollectionSet() {
            // All four discovery properties point to the same href, the application's virtual path
            // followed by "WebDAV/"; a client then looks up calendars and address books under that
            // one path.
            WebDAVProperty PrincipalCollectionSet = new WebDAVProperty("principal-collection-set", Types.Namespaces.DAV, "");
            PrincipalCollectionSet.SubProperties.Add(new WebDAVProperty("href", Types.Namespaces.DAV, this.Context.VirtualAppPath() + "WebDAV/"));
            return PrincipalCollectionSet;
        }

        /// <summary>
        /// Gets the current user principal
        /// </summary>
        private WebDAVProperty CurrentUserPrincipal() {
            WebDAVProperty CurrentUserPrincipal = new WebDAVProperty("current-user-principal", Types.Namespaces.DAV, "");
            CurrentUserPrincipal.SubProperties.Add(new WebDAVProperty("href", Types.Namespaces.DAV, this.Context.VirtualAppPath() + "WebDAV/"));
            return CurrentUserPrincipal;
        }

        /// <summary>
        /// Gets the calendar home set path
        /// </summary>
        private WebDAVProperty CalHomeSet() {
            WebDAVProperty CalHomeSet = new WebDAVProperty("calendar-home-set", Types.Namespaces.CalDAV, "");
            WebDAVProperty HomeSetPathSimple = new WebDAVProperty("href", Types.Namespaces.DAV, this.Context.VirtualAppPath() + "WebDAV/");
            CalHomeSet.SubProperties.Add(HomeSetPathSimple);
            return CalHomeSet;
        }

        /// <summary>
        /// Gets the address book home set path
        /// </summary>
        private WebDAVProperty ContactHomeSet() {
            WebDAVProperty ContactHomeSet = new WebDAVProperty("addressbook-home-set", Types.Namespaces.CardDAV, "");
            WebDAVProperty HomeSetPathSimple = new WebDAVProperty("href", Types.Namespaces.DAV, this.Context.VirtualAppPath() + "WebDAV/");
            ContactHomeSet.SubProperties.Add(HomeSetPathSimple);
            return ContactHomeSet;
        }
        #endregion
        
        #region Resource Control Methods

        /// <summary>
        /// Build up the collections
        /// </summary>
        protected override void EnsureCollectionResources() {
            // The base build runs only once; later calls reuse the collections that are already
            // built.
            if (this._collectionResources == null) {
                base.EnsureCollectionResources();
            }
        }

        /// <summary>
        /// Builds the internal file resources collection (none in this case).
        /// </summary>
        protected override void EnsureFileResources() {
            // This provider holds no files, so an empty list is used so that PROPFIND with a depth
            // above zero lists no file entries.
            if (this._fileResources == null) {
                this._fileResources = new List<Resources.WebDAVResource>();
            }
        }

        /// <summary>
        /// Throws, as Put is not supported in the autodiscover folder
        /// </summary>
        public override Commands.CommandResult Put(string path, string Content, bool create, string ifExistsETag) {
            // The exception derives from WebDAVException in its name only as far as the handler
            // sees it; the request handler turns WebDAV exceptions into a 400 "Bad command"
            // result.
            throw new WebDAVBadCommandException("Put not supported in the autodiscover folder");
        }

        /// <summary>
        /// Throws, as Delete is not supported in the autodiscover folder
        /// </summary>
        public override Commands.CommandResult Delete(string path) {
            throw new WebDAVBadCommandException("Delete not supported in the autodiscover folder");
        }

        /// <summary>
        /// Throws, as Get is not supported in the autodiscover folder
        /// </summary>
        public override Commands.CommandResult Get(string path) {
            throw new WebDAVBadCommandException("Get not supported in the autodiscover folder");
        }

        #endregion
    }
}
