/*
 * Base for the objects that supply the resources at a request path. File resources and child
 * collections are built lazily, the first time their properties are read. The provider's own
 * collection entry is created together with the collection list. Subclasses supply the display
 * name, the file list and the Get, Put and Delete handlers. They can also extend the self entry
 * and the collection list by overriding the virtual builders.
 */
using System.Collections.Generic;
using System.IO;
using System.Web;
using ZallaLio.WebDAV.Commands;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Resources;
using ZallaLio.WebDAV.Types;
using ZallaLio.WebDAV.ResourceProvider;

namespace ZallaLio.WebDAV.ResourceProvider
{
    public abstract class ResourceProviderBase
    {
        /// <summary>
        /// Null until the matching Ensure method runs; the public properties run it before
        /// returning.
        /// </summary>
        protected List<WebDAVResource> _fileResources;
        protected List<WebDAVResource> _collectionResources;
        protected WebDAVResource _selfCollection;

        protected string VirtualPath { get; set; }
        protected HttpApplication Context { get; set; }
        protected RequestSettings RequestSettings { get; set; }

        public abstract string DisplayName { get; }
        public virtual List<WebDAVResource> FileResources
        {
            get 
            { 
                // The list is built on first read, and subclasses decide what it holds.
                EnsureFileResources(); 
                return _fileResources; 
            }
        }

        public virtual List<WebDAVResource> CollectionResources
        { 
            get 
            {
                EnsureCollectionResources();
                return _collectionResources;
            }
        }

        public WebDAVResource SelfCollection
        {
            get 
            { 
                EnsureCollectionResources();
                return _selfCollection;
            }
            
        }

        public abstract CommandResult Get(string path);
        public abstract CommandResult Put(string path, string Content, bool create, string ifExistsETag);
        public abstract CommandResult Delete(string path);

        /// <summary>
        /// Runs once: once the list exists, later calls do nothing. The self entry is built here as
        /// well, so SelfCollection and CollectionResources share one initialisation.
        /// </summary>
        protected virtual void EnsureCollectionResources()
        {
            if(_collectionResources == null)
            {
                _selfCollection = BuildSelfCollection(new CollectionResource());
                _collectionResources = new List<WebDAVResource>();
            }
        }

        protected abstract void EnsureFileResources();

        public ResourceProviderBase(HttpApplication context, RequestSettings requestSettings)
        {
            Context = context;
            RequestSettings = requestSettings;
            // Always ends in exactly one slash. With app path /app/ and relative path WebDAV/cal/,
            // Combine gives /app/WebDAV/cal/, TrimEnd removes the slash and one slash is added
            // back.
            VirtualPath = Path.Combine(Context.VirtualAppPath(), Context.RelativePath()).TrimEnd('/') + "/";
        }

        /// <summary>
        /// Adds resourcepath, displayname and a privilege set. DisplayName comes from the subclass
        /// and is read at build time.
        /// </summary>
        protected virtual WebDAVResource BuildSelfCollection(WebDAVResource thisCollection)
        {
            thisCollection.Properties.Add(new WebDAVProperty("resourcepath", "DAV:", VirtualPath));
            thisCollection.Properties.Add(new WebDAVProperty("displayname", "DAV:", DisplayName));
            thisCollection.Properties.Add(CreatePrivilegeSet());
            return thisCollection;
        }

        protected virtual WebDAVProperty CreatePrivilegeSet()
        {
            // Google wants this, but it doesn't do much.  Just print an editable icon so that google tries to nest sub calendars
            WebDAVProperty thisProperty = new WebDAVProperty("current-user-privilege-set", "DAV:", "");
            WebDAVProperty privSubProperty = new WebDAVProperty("privilege", "DAV:", "");
            privSubProperty.SubProperties.Add(new WebDAVProperty("read", "DAV:", ""));
            privSubProperty.SubProperties.Add(new WebDAVProperty("write", "DAV:", ""));
            privSubProperty.SubProperties.Add(new WebDAVProperty("write-properties", "DAV:", ""));
            privSubProperty.SubProperties.Add(new WebDAVProperty("write-content", "DAV:", ""));
            thisProperty.SubProperties.Add(privSubProperty);
            return thisProperty;
        }
    }
}
