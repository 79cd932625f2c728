#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using Resources = ZallaLio.WebDAV.Resources;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Property;
using EvbeDex.Common.XmlParser;
using System.IO;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.ResourceProvider;
using ZallaLio.WebDAV.Types;

#endregion

namespace ZallaLio.WebDAV.Commands {
    /// <summary>
    /// Represents a CalDav, CardDAV or DAV addressbook-multiget command.
    /// </summary>
    public class AddressBook_Multiget : CommandBase {
        private WebDAVPropertyCollection requestedProperties;
        private List<String> requestedItems = new List<string>();

        /// <summary>
        /// Constructor for an ADDRESSBOOK-MULTIGET command
        /// </summary>
        /// <param name="Context">The HTTP Context</param>
        public AddressBook_Multiget(HttpApplication Context, RequestSettings settings) : base(Context, settings) {
            
        }
        #region Parse and Process

        /// <summary>
        /// Base parse function for ADDRESSBOOK-MULTIGET requests
        /// </summary>
        public override void Parse() {
            string xml = this.GetRequestContent();
            using (XmlTextReader reader = new XmlTextReader(new StringReader(xml))) {
                // With the resolver set to null, no external entities are fetched from the
                // client's XML, and a DTD is refused.
                reader.XmlResolver = null;
                reader.DtdProcessing = DtdProcessing.Prohibit;
                DelegatedXmlParser Parser = new DelegatedXmlParser(delegate(XmlTextReader xtr) {
                    switch (xtr.LocalName.ToLowerInvariant()) {
                        case "prop":
                            this.requestedProperties = ParseRequestedProperties(xtr, "prop");
                            break;
                        case "href":
                            // The inner XML of each href is taken as is, so it must equal a
                            // resource path exactly, with no trimming or decoding, to match below.
                            // Returning true signals to the parser that the node was consumed.
                            this.requestedItems.Add(reader.ReadInnerXml());
                            return true;
                    }
                    return false;
                });
                Parser.Parse(reader);
            }

            // A request with hrefs but no prop element is rejected; hrefs are not required.
            if (this.requestedProperties == null) {
                throw new WebDAVBadCommandException("Unable to parse ADDRESSBOOK-MULTIGET command");
            }
        }

        /// <summary>
        /// Processes an Addressbook multiget request
        /// </summary>
        public override CommandResult Process() {
            ResourceProviderBase provider = WebDAVModule.OnGetProvider(new GetProviderRequestArgs(this.Context.RelativePath(), this.Context, this.RequestSettings));
            // Hrefs that match no file are left out silently, with no 404 entry; a duplicate href
            // still yields the file only once.
            List<Resources.WebDAVResource> response = provider.FileResources.Where(fr => requestedItems.Contains(fr.ResourcePath)).ToList();
            return this.ProcessFileResults(response, this.requestedProperties);
        }
        #endregion

    }
}
