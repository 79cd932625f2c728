using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using ZallaLio.WebDAV.HelperClasses; using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.ResourceProvider;
using ZallaLio.WebDAV.Property;
using EvbeDex.Common.XmlParser;

namespace ZallaLio.WebDAV.Commands
{
    /// <summary>
    /// A CalDAV (RFC 4791) command to retrieve a list of specified resources along with certain properties.
    /// </summary>
    public class Calendar_Multiget : CommandBase
    {
        #region Protected Members

        private WebDAVPropertyCollection requestedProperties;
        /// <summary>
        /// Holds hrefs exactly as sent; they are compared to ResourcePath by plain string equality.
        /// </summary>
        private List<string> requestedItems = new List<string>();

        #endregion // Protected Members

        public Calendar_Multiget(HttpApplication Context, RequestSettings settings) : base(Context, settings) { }

        #region Overridden Methods

        /// <summary>
        /// Parses body XML into a list of url objects and a list of requested properties.
        /// </summary>
        public override void Parse()
        {
            string requestContent = GetRequestContent();

            using (XmlTextReader reader = new XmlTextReader(new StringReader(requestContent)))
            {
                reader.DtdProcessing = DtdProcessing.Prohibit;
                var parser = new DelegatedXmlParser(xtr =>
                {
                    switch (xtr.LocalName.ToLowerInvariant())
                    {
                        case "prop":
                            requestedProperties = ParseRequestedProperties(xtr, "prop");
                            break;
                        case "href":
                            // The shared reader is used so the href text is consumed; returning
                            // true marks the node as handled.
                            requestedItems.Add(reader.ReadInnerXml());
                            return true;
                    }
                    return false;
                });

                parser.Parse(reader);
            }

            // An empty href list is allowed and gives an empty result.
            if (requestedProperties == null)
                throw new WebDAVBadCommandException("Unable to parse CALENDAR-MULTIGET command");
        }

        /// <summary>
        /// Returns XML that represents the resources and the requested property values.
        /// </summary>
        /// <returns>Result of request.</returns>
        public override CommandResult Process()
        {
            ResourceProviderBase provider = WebDAVModule.OnGetProvider(new GetProviderRequestArgs(Context.RelativePath(), Context, RequestSettings));
            // Unknown hrefs are skipped silently, and duplicates return the resource only once.
            var files = provider.FileResources.Where(fr => requestedItems.Contains(fr.ResourcePath)).ToList();
            return ProcessFileResults(files, requestedProperties);
        }
        #endregion // Overridden Members
    }
}
