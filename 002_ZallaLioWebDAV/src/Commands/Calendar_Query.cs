/*
 * Handles a CalDAV calendar query. Parse reads the request body into two things: a list of
 * requested properties and a tree of filter nodes. Process later picks the provider's file
 * resources that satisfy that tree and writes them out as a 207 multistatus. Parse must run before
 * Process, because Process reads both fields that Parse fills. ParseFilter recurses once per
 * nested filter element, so the node tree follows the nesting of the XML.
 */
using System.IO;
using System.Web;
using System.Xml;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Property;
using ZallaLio.WebDAV.ResourceProvider;
using ZallaLio.WebDAV.Resources;
using EvbeDex.Common.XmlParser;
using System.Linq;
using System.Collections.Generic;

namespace ZallaLio.WebDAV.Commands
{
    /*
     * CALENDAR-QUERY is special in the meeting of the minds because it does the following in one request:
     * 
     * 1) Collect a list of items (remember that CALDAV/CARDAV doesn't properly support Collections)
     * 2) Organize that list of items by a filter
     * 3) Determine the return Propertyies of the resource-set (ie filter NAMEs on every response item)
     * 
     */
    public class Calendar_Query : CommandBase
    {
        /// <summary>
        /// Filled by Parse from the prop element. Parse throws unless both this field and filter
        /// are non-null when it finishes.
        /// </summary>
        private WebDAVPropertyCollection requestedProperties;
        /// <summary>
        /// Root of the filter tree, always of type Filter; its SubQueries hold the parsed child
        /// nodes.
        /// </summary>
        private CalQueryFilter filter;

        public Calendar_Query(HttpApplication Context, RequestSettings settings) : base(Context, settings) { }

        public override void Parse()
        {
            // The helper rewinds the input stream after reading it, so the body can still be read
            // afterwards.
            string strRequest = GetRequestContent();

            using (XmlTextReader xtr = new XmlTextReader(new StringReader(strRequest)))
            {
                // A null resolver keeps the parser from fetching external entities named in the
                // client XML, and a DTD is refused.
                xtr.XmlResolver = null;
                xtr.DtdProcessing = DtdProcessing.Prohibit;
                var parser = new DelegatedXmlParser(xtr2 =>
                {
                    // Matching uses the lower-cased local name, so namespace prefixes and letter
                    // case do not matter. Elements other than prop and filter are ignored at this
                    // level.
                    switch (xtr2.LocalName.ToLowerInvariant())
                    {
                        case "prop":
                            requestedProperties = ParseRequestedProperties(xtr2, "prop");
                            break;
                        case "filter":
                            filter = new CalQueryFilter();
                            filter.Type = CalQueryFilterType.Filter;
                            filter.Attributes["binaryop"] = xtr2.GetAttribute("test") == "allof" ? "and" : "or"; // default to an "or" if the string is null
                            // ParseFilter reads up to the closing filter tag. For example, filter
                            // > comp-filter VCALENDAR > comp-filter VEVENT > time-range becomes
                            // Filter → Comp → Comp → TimeRange.
                            filter.SubQueries.AddRange(ParseFilter(xtr2, "filter"));
                            break;
                        default:
                            break;
                    }
                    return false;
                });
                parser.Parse(xtr);
            }
            // A body missing either element is rejected, and so is an empty body.
            if (requestedProperties == null || filter == null)
            {
                // This just indicates a generic bad request
                throw new WebDAVBadCommandException("Unable to parse CALENDAR-QUERY command");
            }
        }

        /// <summary>
        /// Builds the filter nodes found below the current element, up to its closing endTag. Each
        /// container node recurses on the same reader up to its own closing tag. Deeper elements
        /// therefore land in that node's SubQueries, while this call returns only the direct
        /// children.
        /// </summary>
        private List<CalQueryFilter> ParseFilter(XmlTextReader xtrOuter, string endTag)
        {
            List<CalQueryFilter> subFilters = new List<CalQueryFilter>();
            var parser = new DelegatedXmlParser(xtr =>
            {
                switch (xtr.LocalName.ToLowerInvariant())
                {
                    case "comp-filter":
                        CalQueryFilter compFilter = new CalQueryFilter();
                        compFilter.Type = CalQueryFilterType.Comp;
                        compFilter.Attributes["name"] = xtr.GetAttribute("name");
                        compFilter.SubQueries.AddRange(ParseFilter(xtr, "comp-filter"));
                        subFilters.Add(compFilter);
                        break;
                    // A time range has no children, so there is no recursion. Start and end are
                    // kept as the raw attribute strings, or null when absent.
                    case "time-range":
                        CalQueryFilter timeFilter = new CalQueryFilter();
                        timeFilter.Type = CalQueryFilterType.TimeRange;
                        timeFilter.Attributes["start"] = xtr.GetAttribute("start");
                        timeFilter.Attributes["end"] = xtr.GetAttribute("end");
                        subFilters.Add(timeFilter);
                        break;
                    case "prop-filter":
                        CalQueryFilter subPropFilter = new CalQueryFilter();
                        subPropFilter.Type = CalQueryFilterType.Prop;
                        subPropFilter.Attributes["name"] = xtr.GetAttribute("name");
                        // Only the exact value allof gives and. The value anyof, any other value
                        // or a missing test attribute all give or.
                        subPropFilter.Attributes["binaryop"] = xtr.GetAttribute("test") == "allof" ? "and" : "or";
                        subPropFilter.SubQueries.AddRange(ParseFilter(xtr, "prop-filter"));
                        subFilters.Add(subPropFilter);
                        break;
                    case "param-filter":
                        CalQueryFilter thisFilter = new CalQueryFilter();
                        thisFilter.Type = CalQueryFilterType.Param;
                        thisFilter.Attributes["name"] = xtr.GetAttribute("name");
                        thisFilter.SubQueries.AddRange(ParseFilter(xtr, "param-filter"));
                        subFilters.Add(thisFilter);
                        break;
                    case "text-match":
                        CalQueryFilter textFilter = new CalQueryFilter();
                        textFilter.Type = CalQueryFilterType.Text;
                        // A missing match-type becomes contains. Negate is yes only for the exact
                        // value yes and no otherwise.
                        textFilter.Attributes["type"] = xtr.GetAttribute("match-type") ?? "contains";
                        textFilter.Attributes["negate"] = xtr.GetAttribute("negate-condition") == "yes" ? "yes" : "no";
                        textFilter.SubQueries.AddRange(ParseFilter(xtr, "text-match"));
                        subFilters.Add(textFilter);
                        break;
                    // A marker node with no attributes and no children.
                    case "is-not-defined":
                        CalQueryFilter notDefFilter = new CalQueryFilter();
                        notDefFilter.Type = CalQueryFilterType.NotDefined;
                        subFilters.Add(notDefFilter);
                        break;
                }
                return false;
            });
            parser.ParseUntil(xtrOuter, endTag);
            return subFilters;
        }

        public override CommandResult Process()
        {
            ResourceProviderBase provider = WebDAVModule.OnGetProvider(new GetProviderRequestArgs(Context.RelativePath(), Context, RequestSettings));
            // Each file resource is tested against the whole tree, and only matches reach the
            // response. Under RootProvider the file list is empty, so the multistatus holds no
            // responses.
            List<WebDAVResource> result = provider.FileResources.Where(fr => MeetsQueryFilter(fr)).ToList();
            return ProcessFileResults(result, requestedProperties);
        }

        private bool MeetsQueryFilter(WebDAVResource fr)
        {
            // The test itself runs on the resource, which receives the root node built in Parse.
            return fr.MeetsCalQueryFilter(filter);
        }
    }
}
