/*
 * Shared base for WebDAV commands. Each command gets the HTTP context and request settings; Parse
 * reads the request and Process produces a CommandResult. Helpers here read the raw body, turn a
 * prop element into a nested property collection, and write a list of resources as a 207
 * multistatus document. The Depth header is also decoded here.
 */
using System.IO;
using System.Web;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.ResourceProvider;
using ZallaLio.WebDAV.Resources;
using ZallaLio.WebDAV.Types;
using System.Xml;
using EvbeDex.Common.XmlParser;
using System.Collections.Generic;
using ZallaLio.WebDAV.Property;

namespace ZallaLio.WebDAV.Commands
{
    public abstract class CommandBase
    {
        protected HttpApplication Context { get; set; }
        protected RequestSettings RequestSettings { get; set; }
        public abstract void Parse();
        public abstract CommandResult Process();

        public enum WebDAVDepth
        {
            CollectionOnly,
            ImmediateChildren,
            Infinity
        }

        public CommandBase(HttpApplication context, RequestSettings settings)
        {
            RequestSettings = settings;
            Context = context;
        }

        /// <summary>
        /// Only the exact strings 0, 1 and infinity are recognised. A missing header or any other
        /// value, including Infinity in a different case, falls back to CollectionOnly.
        /// </summary>
        public WebDAVDepth Depth
        {
            get
            {
                var depthHeader = Context.Request.Headers["depth"];
                switch (depthHeader)
                {
                    case "0":
                        return WebDAVDepth.CollectionOnly;
                    case "1":
                        return WebDAVDepth.ImmediateChildren;
                    case "infinity":
                        return WebDAVDepth.Infinity;
                    default:
                        return WebDAVDepth.CollectionOnly;
                }
            }
        }

        protected string GetRequestContent()
        {
            // The buffer is sized from the stream length, and the position is reset afterwards so
            // the body can be read again.
            var contentBytes = new byte[Context.Request.InputStream.Length];
            Context.Request.InputStream.Read(contentBytes, 0, (int)Context.Request.InputStream.Length);
            Context.Request.InputStream.Seek(0, SeekOrigin.Begin);

            // Decoded with the encoding the request declares.
            return Context.Request.ContentEncoding.GetString(contentBytes);
        }



        /// <summary>
        /// Collects the properties under the current element until its closing tagName. A non-empty
        /// child element becomes a property with an empty value. Its SubProperties come from a
        /// recursive call on that child, so the nesting of the XML carries into the collection.
        /// </summary>
        protected WebDAVPropertyCollection ParseRequestedProperties(XmlTextReader xtr, string tagName)
        {
            var requestedProperties = new WebDAVPropertyCollection();

            var subParser = new DelegatedXmlParser((name, ns, val) => requestedProperties.Add(new WebDAVProperty(name, ns, val)),
                (xtrInner) =>
                {
                    // Self-closing elements add nothing through this callback.
                    if (xtrInner.IsEmptyElement)
                        return false;
                    WebDAVProperty property = new WebDAVProperty(xtrInner.LocalName, xtrInner.NamespaceURI, "");
                    var subProperties = ParseRequestedProperties(xtrInner, xtrInner.LocalName);
                    foreach (WebDAVProperty subProperty in subProperties)
                    {
                        property.SubProperties.Add(subProperty);
                    }
                    requestedProperties.Add(property);
                    return false;
                });

            subParser.ParseUntil(xtr, tagName);

            return requestedProperties;
        }

        /// <summary>
        /// Writes one DAV:multistatus with one response per resource, each limited to the requested
        /// named properties.
        /// </summary>
        protected CommandResult ProcessFileResults(List<WebDAVResource> resources, WebDAVPropertyCollection requestedProperties)
        {
            using (Stream ms = new MemoryStream())
            {
                using (var writer = new XmlTextWriter(ms, System.Text.Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;

                    writer.WriteStartDocument();
                    writer.WriteStartElement(Namespaces.GetPrefix("DAV:"), "multistatus", "DAV:");

                    foreach (FileResource resource in resources)
                    {
                        XmlHelper.AddResourceItem(resource, requestedProperties, writer, PropFindType.NamedProperties);
                    }

                    //</multistatus>
                    writer.WriteEndElement();
                    writer.WriteEndDocument();
                    // Flush moves the buffered XML into the memory stream before it is rewound and
                    // read back.
                    writer.Flush();

                    using (var reader = new StreamReader(ms))
                    {
                        reader.BaseStream.Position = 0;
                        // 207 Multi-Status; the status of each property sits inside the XML.
                        return new CommandResult { ResultCode = 207, ResultXML = reader.ReadToEnd() };
                    }
                }
            }
        }
    }
}
