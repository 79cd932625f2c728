/*
 * Handles a CardDAV addressbook-query REPORT in two steps. Parse reads the XML body into the
 * requested properties, a tree of ABQueryFilter nodes and an optional result cap. Process then
 * asks the provider for its resources, keeps those whose MeetsABQueryFilter accepts the tree root,
 * and hands them to ProcessFileResults. Parse must run before Process, since Process reads the
 * three fields Parse fills.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.ResourceProvider;
using ZallaLio.WebDAV.Resources;
using ZallaLio.WebDAV.Property;
using EvbeDex.Common.XmlParser;
using ZallaLio.WebDAV.Exceptions;

namespace ZallaLio.WebDAV.Commands
{
    /// <summary>
    /// A CardDAV (RFC 6352) command for querying address book data.
    /// </summary>
    public class AddressBook_Query : CommandBase
    {
        #region Protected Members

        private WebDAVPropertyCollection requestedProperties;
        private ABQueryFilter filter;
        /// <summary>
        /// Stays int.MaxValue when the body has no limit element, so Take in Process keeps every
        /// match.
        /// </summary>
        private int limit = int.MaxValue;

        #endregion // Protected Members

        public AddressBook_Query(HttpApplication Context, RequestSettings settings) : base(Context, settings) { }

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
						// Element names are lower-cased, so PROP and prop match alike; only prop,
						// filter and limit are acted on here, and ParseFilter consumes what is
						// nested inside filter.
						switch (xtr.LocalName.ToLowerInvariant())
						{
							case "prop":
								requestedProperties = ParseRequestedProperties(xtr, "prop");
								break;
							case "filter":
								filter = new ABQueryFilter() { Type = ABQueryFilterType.Filter };
								// test="allof" becomes "and"; any other value, or no test
								// attribute at all, becomes "or".
								filter.Attributes["binaryop"] = (xtr.GetAttribute("test") == "allof" ? "and" : "or");
								filter.SubQueries.AddRange(ParseFilter(xtr, "filter"));
								break;
							case "limit":
								var limitParser = new DelegatedXmlParser((name, ns, val) =>
									{
										// Only the nresults child sets the cap; a value int.Parse
										// cannot read throws out of Parse.
										if (name == "nresults")
											limit = int.Parse(val);
									});
								limitParser.ParseUntil(xtr, "limit");
								break;
						}
						return false;
					});
				
				parser.Parse(reader);
            }

            if (requestedProperties == null || filter == null)
                throw new WebDAVBadCommandException("Unable to parse CALENDAR-QUERY command");
        }

        /// <summary>
        /// Reads the children of the current element up to its end tag and returns them as nodes;
        /// prop-filter, param-filter and text-match recurse with their own end tag, so a
        /// prop-filter holding a text-match yields a Prop node whose SubQueries holds one Text
        /// node.
        /// </summary>
        private List<ABQueryFilter> ParseFilter(XmlTextReader xtrOuter, string endTag)
        {
            var subFilters = new List<ABQueryFilter>();
            var parser = new DelegatedXmlParser(xtr =>
			{
				switch (xtr.LocalName.ToLowerInvariant())
				{
					case "prop-filter":
					    var propFilter = new ABQueryFilter {Type = ABQueryFilterType.Prop};
					    propFilter.Attributes["name"] = xtr.GetAttribute("name");
					    propFilter.Attributes["binaryop"] = (xtr.GetAttribute("test") == "allof" ? "and" : "or");
					    propFilter.SubQueries.AddRange(ParseFilter(xtr, "prop-filter"));
					    subFilters.Add(propFilter);
						break;
					case "param-filter":
					    var paramFilter = new ABQueryFilter {Type = ABQueryFilterType.Param};
					    paramFilter.Attributes["name"] = xtr.GetAttribute("name");
					    paramFilter.SubQueries.AddRange(ParseFilter(xtr, "param-filter"));
					    subFilters.Add(paramFilter);
						break;
					case "text-match":
                        var textFilter = new ABQueryFilter { Type = ABQueryFilterType.Text };
                        // A missing match-type defaults to contains; negate is "yes" only for the
                        // exact value yes, otherwise "no".
                        textFilter.Attributes["type"] = xtr.GetAttribute("match-type") ?? "contains";
                        textFilter.Attributes["negate"] = xtr.GetAttribute("negate-condition") == "yes" ? "yes" : "no";
                        textFilter.SubQueries.AddRange(ParseFilter(xtr, "text-match"));
					    subFilters.Add(textFilter);
                        break;
					case "is-not-defined":
                        // is-not-defined gets no attributes and is not searched for children.
                        var notdefFilter = new ABQueryFilter { Type = ABQueryFilterType.NotDefined };
					    subFilters.Add(notdefFilter);
						break;
				}
				return false;
			});
            parser.ParseUntil(xtrOuter, endTag);
            return subFilters;
        }

        /// <summary>
        /// Returns XML that represents the resources specified in the request that
        /// meet the query filter and their respective property data.
        /// </summary>
        /// <returns>XML helper object for result.</returns>
        public override CommandResult Process()
        {
            ResourceProviderBase provider = WebDAVModule.OnGetProvider(new GetProviderRequestArgs(Context.RelativePath(), Context, RequestSettings));
            // Filtering runs before Take, so with limit 5 and twelve matches the first five
            // matches in provider order are returned.
            var files = provider.FileResources.Where(fr => MeetsQueryFilter(fr)).Take(limit).ToList();
            return ProcessFileResults(files, requestedProperties);
        }

        #endregion


        #region Filter Helper Methods

        private bool MeetsQueryFilter(WebDAVResource fr)
        {
            return fr.MeetsABQueryFilter(filter);
        }

        #endregion
    }
}
