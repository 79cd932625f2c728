/*
 * Answers a PROPFIND request with a 207 multistatus XML body that lists resources and their
 * properties. Parse reads the body and fixes requestType, and fills requestedProperties when a
 * prop element is named. Process must come after Parse: it fetches the provider for the request
 * path and builds the XML from those two fields. Every request type ends in
 * ProcessNamedProperties, which writes the provider's own collection first and, unless Depth is
 * CollectionOnly, its child collections and then its files.
 */
#region Using Directives

using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;
using Resources = ZallaLio.WebDAV.Resources;
using System.IO;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Property;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.ResourceProvider;
using ZallaLio.WebDAV.Types;
using EvbeDex.Common.XmlParser;

#endregion

namespace ZallaLio.WebDAV.Commands {
    /// <summary>
    /// Represents an HTTP command of PROPFIND from a DAV context
    /// </summary>
    public class PropFindCommand : CommandBase {
        /// <summary>
        /// Keeps its default value until Parse assigns one; Process only handles the three types
        /// that Parse can set.
        /// </summary>
        private PropFindType requestType;
        /// <summary>
        /// Filled only for a prop request; for allprop, propname or an empty body it stays null,
        /// and XmlHelper then reports every property each resource holds.
        /// </summary>
        private WebDAVPropertyCollection requestedProperties;
        /// <summary>
        /// Set by BuildResources at the start of Process and read afterwards by
        /// ProcessNamedProperties.
        /// </summary>
        private ResourceProviderBase resourceProvider;

        /// <summary>
        /// Constructor for a PROPFIND command
        /// </summary>
        /// <param name="Context">The HttpContext for this request</param>
        public PropFindCommand(HttpApplication Context, RequestSettings settings) :base(Context, settings) {
        }

        #region Request Parsing and Processing

        /// <summary>
        /// Base parse function for a PROPFIND request
        /// </summary>
        public override void Parse() {
            string content = GetRequestContent();

            if (content.IsNullOrEmpty()) {
                //if no request content is set, this is an --All Properties-- type search
                this.requestType = PropFindType.AllProperties;
            } else {
                using (XmlTextReader reader = new XmlTextReader(new StringReader(content))) {
                    reader.XmlResolver = null;
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    bool requestTypeAlreadySet = false;
                    DelegatedXmlParser parser = new DelegatedXmlParser(delegate(XmlTextReader xtr) {
                        // Once prop, propname or allprop has been seen, any further element handed
                        // to the delegate throws, so a body naming two request types, such as
                        // allprop followed by prop, is rejected.
                        if (requestTypeAlreadySet) throw new WebDAVBadCommandException("PROPFIND request type already set");
                        switch (xtr.LocalName.ToLowerInvariant()) {
                            case "propfind":
                                //do nothing
                                break;
                            case "prop":
                                requestTypeAlreadySet = true;
                                this.requestType = PropFindType.NamedProperties;
                                this.requestedProperties = ParseRequestedProperties(xtr, xtr.Name);
                                break;
                            case "propname":
                                requestTypeAlreadySet = true;
                                this.requestType = PropFindType.PropertyNames;
                                break;
                            case "allprop":
                                requestTypeAlreadySet = true;
                                this.requestType = PropFindType.AllProperties;
                                break;
                            default:
                                // Any other element name fails the whole request; the match uses
                                // the lower-cased local name, so case and namespace prefix make no
                                // difference.
                                throw new WebDAVBadCommandException("Unable to determine PROPFIND request type");
                        }
                        return false;
                    });
                    parser.Parse(reader);

                }
            }

            // A body that contains only a propfind element leaves the type at Unknown and is rejected
            // here.
            if (this.requestType == PropFindType.Unknown) {
                throw new WebDAVBadCommandException("Unable to determine PROPFIND request type");
            }
        }


        /// <summary>
        /// Gets the resource provider for the requested path
        /// </summary>
        private void BuildResources() {
            resourceProvider = WebDAVModule.OnGetProvider(new GetProviderRequestArgs(this.Context.RelativePath(), this.Context, this.RequestSettings));
        }

        /// <summary>
        /// Creates XML output dependent on what kind of PROPFIND request we had
        /// </summary>
        public override CommandResult Process() {
            this.BuildResources();
            switch (this.requestType) {
                case PropFindType.AllProperties:
                    return this.ProcessAllProperties();
                case PropFindType.NamedProperties:
                    return this.ProcessNamedProperties();
                case PropFindType.PropertyNames:
                    return this.ProcessPropertyNames();
                default:
                    // Reached only when Parse has not set a type, since a successful Parse leaves
                    // one of the three above.
                    return new CommandResult() { ResultCode = 400, ResultError = "Bad command" };
            }
        }

        /// <summary>
        /// Processes a command for AllProperties
        /// </summary>
        private CommandResult ProcessAllProperties() {
            // Allprop shares the named-properties path; with requestedProperties null,
            // GetPropertyValues clones the resource's own properties, so all of them land in the
            // 200 propstat and no 404 block is written.
            return this.ProcessNamedProperties();
        }

        /// <summary>
        /// Processes a command for all PropertyNames
        /// </summary>
        private CommandResult ProcessPropertyNames() {
            // Propname also shares that path; only the requestType passed to AddResourceItem
            // differs, and that makes each property be written as an empty element without its
            // value.
            return this.ProcessNamedProperties();
        }

        /// <summary>
        /// Handles a namedproperties request
        /// </summary>
        private CommandResult ProcessNamedProperties() {
            using (Stream outstr = new MemoryStream()) {
                using (XmlTextWriter writer = new XmlTextWriter(outstr, Encoding.UTF8)) {
                    writer.Formatting = Formatting.Indented;
                    writer.WriteStartDocument();
                    writer.WriteStartElement(Namespaces.GetPrefix(Namespaces.DAV), "multistatus", Namespaces.DAV); //<multistatus>
					// The provider's own collection always gets a response entry, whatever the
					// depth.
					XmlHelper.AddResourceItem(resourceProvider.SelfCollection, this.requestedProperties, writer, this.requestType);
                    // With CollectionOnly only that single entry is written; otherwise, for
                    // example, 2 child collections and 3 files give 1 + 2 + 3 = 6 response
                    // elements, collections before files.
                    if (Depth != WebDAVDepth.CollectionOnly) {
                        foreach (Resources.CollectionResource resource in resourceProvider.CollectionResources) {
							XmlHelper.AddResourceItem(resource, this.requestedProperties, writer, this.requestType);
                        }
                    }
                    if (Depth != WebDAVDepth.CollectionOnly) {
                        foreach (Resources.FileResource resource in resourceProvider.FileResources) {
							XmlHelper.AddResourceItem(resource, this.requestedProperties, writer, this.requestType);
                        }
                    }
                    writer.WriteEndElement(); //</multistatus>
                    writer.WriteEndDocument();
                    // Flushing pushes the writer's buffered output into the stream before it is
                    // read back; without it the body could come out cut short.
                    writer.Flush();

                    using (StreamReader sr = new StreamReader(outstr)) {
                        // Writing left the position at the end, so it is rewound to read the whole
                        // document; the reader's encoding detection consumes the UTF-8 byte order
                        // mark that Encoding.UTF8 writes.
                        sr.BaseStream.Position = 0;
                        return new CommandResult() { ResultCode = 207, ResultXML = sr.ReadToEnd() };
                    }
                }
            }
        }
        #endregion
    }
}
