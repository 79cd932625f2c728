#region Using directives

using System.Xml;
using ZallaLio.WebDAV.Resources;
using ZallaLio.WebDAV.Property;
using ZallaLio.WebDAV.Types;

#endregion

namespace ZallaLio.WebDAV.HelperClasses {
    /// <summary>
    /// Provides helper functionality for the XML returned by various DAV commands
    /// </summary>
    public class XmlHelper {
        /// <summary>
        /// Used to add a resource item to an XML document
        /// </summary>
        /// <param name="resource">The resource to add</param>
        /// <param name="requestedProperties">The requested properties</param>
        /// <param name="writer">The XmlTextWriter to write to</param>
        /// <param name="requestType">The type of the request</param>
        public static void AddResourceItem(WebDAVResource resource, WebDAVPropertyCollection requestedProperties, XmlTextWriter writer, PropFindType requestType) {
            WebDAVPropertyCollection Found = new WebDAVPropertyCollection();
            WebDAVPropertyCollection NotFound = new WebDAVPropertyCollection();
            // Properties the resource lacks go to NotFound, and each set gets its own propstat
            // block with its own status.
            resource.GetPropertyValues(requestedProperties, Found, NotFound);
            writer.WriteStartElement("response", Namespaces.DAV);
            writer.WriteElementString("href", Namespaces.DAV, resource.ResourcePath);
            writer.WriteStartElement("propstat", Namespaces.DAV);
            writer.WriteElementString("status", Namespaces.DAV, ResponseCodes._200);
            writer.WriteStartElement("prop", Namespaces.DAV);
            // For a property-names request only the empty element names are written, with no
            // values.
            if (requestType == PropFindType.PropertyNames) {
                foreach (WebDAVProperty prop in Found) {
                    prop.ToXML(writer, true);
                }
            } else {
                foreach (WebDAVProperty prop in Found) {
                    prop.ToXML(writer);
                }
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            // The 404 propstat is left out entirely when every requested property was found.
            if (NotFound.Count > 0) {
                writer.WriteStartElement("propstat", Namespaces.DAV);
                writer.WriteElementString("status", Namespaces.DAV, ResponseCodes._404);
                writer.WriteStartElement("prop", Namespaces.DAV);
                foreach (WebDAVProperty prop in NotFound) {
                    prop.ToXML(writer);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
