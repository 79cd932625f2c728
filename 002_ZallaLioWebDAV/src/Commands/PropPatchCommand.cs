using System;
using System.IO;
using System.Web;
using System.Xml;
using ZallaLio.WebDAV.Exceptions;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Property;
using ZallaLio.WebDAV.ResourceProvider;
using ZallaLio.WebDAV.Types;
using EvbeDex.Common.XmlParser;
using ZallaLio.Config.Calendaring;
using EvbeDex.ZallaLio.Remoting;

namespace ZallaLio.WebDAV.Commands
{
    /// NOTE: This class only supported parsing properties meant for trianing Calendar
    /// clients.  A better mechanism for PropPatching would be inline Xml construction
    /// through an XmlPropertyBase class derivative to represent specific XML Properties.
    /// However, since we are just going to copy the Calendaring Properties back rather
    /// than parse them for specific client-side properties, we aren't going to take the
    /// time to do this.
    public class PropPatchCommand : CommandBase
    {
        /// <summary>
        /// Key passed to every RemoteMail call.
        /// </summary>
        private const string bypass = "BYPASS_KEY_PLACEHOLDER";
        private enum PropPatchAction
        {
            Update,
            Remove
        }

        /// <summary>
        /// Filled in BuildResources. The response is built from the request path, not from this
        /// provider.
        /// </summary>
        private ResourceProviderBase resourceProvider;
        private WebDAVPropertyCollection updateProperties = new WebDAVPropertyCollection();
        private WebDAVPropertyCollection removeProperties = new WebDAVPropertyCollection();

        public PropPatchCommand(HttpApplication Context, RequestSettings settings) : base(Context, settings) { }

        /// <summary>
        /// The most recent set or remove element decides where the following prop contents go.
        /// Without either element, properties are treated as updates.
        /// </summary>
        public override void Parse()
        {
            var requestAsString = GetRequestContent();

            using (var xtr = new XmlTextReader(new StringReader(requestAsString)))
            {
                xtr.XmlResolver = null;
                xtr.DtdProcessing = DtdProcessing.Prohibit;
                var Action = PropPatchAction.Update;

                var parser = new DelegatedXmlParser(xtr2 =>
                {
                    switch (xtr2.LocalName.ToLowerInvariant())
                    {
                        case "propertyupdate":
                            Action = PropPatchAction.Update;
                            break;
                        case "set":
                            Action = PropPatchAction.Update;
                            break;
                        case "remove":
                            Action = PropPatchAction.Remove;
                            break;
                        case "prop":
                            // Expect it to be a simple Name/Value pair.  In theory we shouldn't have to sub-query if we knew
                            // the exact list of properties
                            var parsedProperties = ParseRequestedProperties(xtr2, xtr2.Name);
                            foreach (var prop in parsedProperties)
                            {
                                if (Action == PropPatchAction.Remove)
                                {
                                    removeProperties.Add(prop);
                                }
                                else
                                {
                                    updateProperties.Add(prop);
                                }
                            }
                            break;
                    }

                    return false;
                });
                parser.Parse(xtr);
            }
        }

        private void BuildResources()
        {
            resourceProvider = WebDAVModule.OnGetProvider(new GetProviderRequestArgs(Context.RelativePath(), Context, RequestSettings));
        }

        /// <summary>
        /// Only updates are stored, each one as property name plus the value of each child element.
        /// For example, a calendar-color with a child value of "#ff0000" is stored under
        /// "calendar-color". A property with no children stores nothing. Removals are not applied.
        /// Any failure leaves the stored data unchanged and returns false.
        /// </summary>
        private bool SetProperties()
        {
            try
            {
                var authInfo = new AuthenticationInfo(Context.Request.Headers["Authorization"]);
                CalendarData calData = RemoteMail.LoadUserCalProperties(bypass, authInfo.UserName);
                foreach (var prop in updateProperties)
                {
                    //look for subproperties with text values
                    foreach (var subProp in prop.SubProperties)
                    {
                        // The cache is written alongside the stored data, so later lookups by
                        // RootProvider see the new value.
                        RemoteMail.AddCalPropertyCache(bypass, authInfo.UserName, prop.Name, subProp.Value);
                        calData.AddProperty(prop.Name, subProp.Value);
                    }
                }

                RemoteMail.SaveUserCalProperties(bypass, authInfo.UserName, calData);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Properties are saved before the response is built. The response reports 200 for every
        /// property when they were saved, and 500 when saving failed.
        /// </summary>
        public override CommandResult Process()
        {

            var urlString = Context.RelativeFilePath();

            BuildResources();
            bool saved = SetProperties();

            using (Stream tempMemoryStream = new MemoryStream())
            {
                using (XmlTextWriter xtw = new XmlTextWriter(tempMemoryStream, System.Text.Encoding.UTF8))
                {
                    xtw.Formatting = Formatting.Indented;

                    xtw.WriteStartDocument();
                    xtw.WriteStartElement(Namespaces.GetPrefix("DAV:"), "multistatus", "DAV:");

                    AddResourceItem(urlString, updateProperties, removeProperties, saved ? ResponseCodes._200 : ResponseCodes._500, xtw);

                    //</multistatus>
                    xtw.WriteEndElement();
                    xtw.WriteEndDocument();
                    xtw.Flush();

                    using (StreamReader sr = new StreamReader(tempMemoryStream))
                    {
                        sr.BaseStream.Position = 0;
                        return new CommandResult { ResultCode = 207, ResultXML = sr.ReadToEnd() };
                    }
                }
            }
        }

        /// <summary>
        /// Updated and removed properties are listed together under a single propstat with the given status.
        /// </summary>
        private static void AddResourceItem(string resourcePath, WebDAVPropertyCollection updateProperties, WebDAVPropertyCollection removeProperties, string status, XmlTextWriter writer)
        {
            writer.WriteStartElement("response", "DAV:");
            writer.WriteElementString("href", "DAV:", resourcePath);

            writer.WriteStartElement("propstat", "DAV:");
            writer.WriteElementString("status", "DAV:", status);
            writer.WriteStartElement("prop", "DAV:");

            foreach (var property in updateProperties)
            {
                property.ToXML(writer, true);
            }
            foreach (var property in removeProperties)
            {
                property.ToXML(writer, true);
            }
            //</prop>
            writer.WriteEndElement();
            //</propstat>
            writer.WriteEndElement();
            //</response>
            writer.WriteEndElement();
        }
    }
}
