/*
 * Serves one user's calendar or address book over WebDAV, backed by plain files. The constructor
 * picks the collection from the last segment of the virtual path and a folder under the items
 * folder for the user. EnsureFileResources lists each file with an ETag computed from its content.
 * Get, Put and Delete read, write or remove the single file named by the last segment of the
 * request path. Put and Delete run under one static lock, so Put's existence and ETag check and
 * its write happen with no other Put or Delete in between.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using ZallaLio.WebDAV.Commands;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Resources;
using ZallaLio.WebDAV.Types;

namespace ZallaLio.WebDAV.ResourceProvider
{
    /// <summary>
    /// Provider for the calendar (WebDAV/cal/) and the address book (WebDAV/ab/) that RootProvider
    /// lists. Each item is a plain file in a folder per user and collection under the items folder.
    /// </summary>
    public class ItemProvider : ResourceProviderBase
    {
        /// <summary>
        /// Static, so it orders writes across every instance and request, not only within one
        /// provider.
        /// </summary>
        private static readonly object _writeLock = new object();
        private readonly bool _isCalendar;
        private readonly string _folder;

        /// <param name="itemsFolder">The folder that holds a folder per user.</param>
        public ItemProvider(HttpApplication context, RequestSettings settings, string itemsFolder) : base(context, settings)
        {
            // Example: a VirtualPath of "/WebDAV/cal/" trims to "/WebDAV/cal", whose file name is
            // "cal", making this the calendar; any other last segment, such as "ab", makes it the
            // address book.
            string collection = Path.GetFileName(VirtualPath.TrimEnd('/')).ToLowerInvariant();
            _isCalendar = collection == "cal";
            // Only the part of the lower-cased user name after its last directory separator is
            // used as the user's folder name.
            _folder = Path.Combine(itemsFolder, Path.GetFileName(settings.AuthenticationInfo.UserName.ToLowerInvariant()), collection);
        }

        public override string DisplayName
        {
            get { return _isCalendar ? "My Calendar" : "My Contacts"; }
        }

        private string ContentType
        {
            get { return _isCalendar ? "text/calendar" : "text/vcard"; }
        }

        protected override WebDAVResource BuildSelfCollection(WebDAVResource thisCollection)
        {
            base.BuildSelfCollection(thisCollection);
            WebDAVProperty resourceTypeProperty = new WebDAVProperty("resourcetype", Namespaces.DAV, "");
            resourceTypeProperty.SubProperties.Add(new WebDAVProperty("collection", Namespaces.DAV, ""));
            if (_isCalendar)
                resourceTypeProperty.SubProperties.Add(new WebDAVProperty("calendar", Namespaces.CalDAV, ""));
            else
                resourceTypeProperty.SubProperties.Add(new WebDAVProperty("addressbook", Namespaces.CardDAV, ""));
            thisCollection.Properties.Add(resourceTypeProperty);
            return thisCollection;
        }

        /// <summary>
        /// A FileResource per stored item, with its ETag, content type and data.
        /// </summary>
        protected override void EnsureFileResources()
        {
            // The list is built once per instance; later calls keep the same list.
            if (_fileResources != null)
                return;
            _fileResources = new List<WebDAVResource>();
            // A user with no folder yet gets an empty list; Put creates the folder on its first
            // write.
            if (!Directory.Exists(_folder))
                return;
            foreach (string file in Directory.GetFiles(_folder))
            {
                string content = File.ReadAllText(file);
                FileResource resource = new FileResource();
                resource.Properties.Add(new WebDAVProperty("resourcepath", Namespaces.DAV, VirtualPath + Path.GetFileName(file)));
                resource.Properties.Add(new WebDAVProperty("getetag", Namespaces.DAV, ETagOf(content)));
                resource.Properties.Add(new WebDAVProperty("getcontenttype", Namespaces.DAV, ContentType));
                if (_isCalendar)
                    resource.Properties.Add(new WebDAVProperty("calendar-data", Namespaces.CalDAV, content));
                else
                    resource.Properties.Add(new WebDAVProperty("address-data", Namespaces.CardDAV, content));
                _fileResources.Add(resource);
            }
        }

        public override CommandResult Get(string path)
        {
            string content = File.ReadAllText(ExistingItem(path));
            Context.Response.ContentType = ContentType;
            Context.Response.AppendHeader("ETag", ETagOf(content));
            return new CommandResult { ResultCode = 200, ResultText = content };
        }

        /// <summary>
        /// Stores the item: 201 when new, 204 when replaced. Nothing is stored and 412 is returned
        /// when create is set and the item exists, or when ifExistsETag is given and differs from
        /// the item's ETag.
        /// </summary>
        public override CommandResult Put(string path, string Content, bool create, string ifExistsETag)
        {
            string file = ItemFile(path);
            lock (_writeLock)
            {
                bool exists = File.Exists(file);
                // With create set, an existing file fails; with ifExistsETag set, a missing file
                // fails too, since it has no tag to match. Either way 412 is returned before
                // anything is written.
                if ((create && exists) || (ifExistsETag != null && (!exists || ETagOf(File.ReadAllText(file)) != ifExistsETag)))
                    return new CommandResult { ResultCode = 412, ResultError = "Precondition Failed" };
                // Creates the collection folder on the first write and does nothing when it
                // already exists.
                Directory.CreateDirectory(_folder);
                File.WriteAllText(file, Content);
                // The tag comes from the written content, matching what Get and
                // EnsureFileResources compute when they read it back.
                Context.Response.AppendHeader("ETag", ETagOf(Content));
                // exists was read before the write, so it tells a replacement (204) from a new
                // item (201).
                return new CommandResult { ResultCode = exists ? 204 : 201 };
            }
        }

        public override CommandResult Delete(string path)
        {
            // Taking the same lock keeps a delete from falling between Put's check and its write.
            lock (_writeLock)
                File.Delete(ExistingItem(path));
            return new CommandResult { ResultCode = 204 };
        }

        /// <summary>
        /// The item's file, from the last part of the request path.
        /// </summary>
        private string ItemFile(string path)
        {
            string name = Path.GetFileName(path);
            // Empty names, such as that of a path ending in "/", and names starting with a dot are
            // refused.
            if (name.IsNullOrEmpty() || name.StartsWith("."))
                throw new WebDAVInvalidPathException("No item named in " + path);
            return Path.Combine(_folder, name);
        }

        private string ExistingItem(string path)
        {
            string file = ItemFile(path);
            // Get and Delete throw WebDAVInvalidPathException for a missing item rather than
            // returning a status code.
            if (!File.Exists(file))
                throw new WebDAVInvalidPathException("Unknown item " + path);
            return file;
        }

        private static string ETagOf(string content)
        {
            // The ETag is the MD5 of the content's UTF-8 bytes as 32 lower-case hex digits,
            // without dashes, in double quotes.
            using (MD5 md5 = MD5.Create())
                return "\"" + BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(content))).Replace("-", "").ToLowerInvariant() + "\"";
        }
    }
}
