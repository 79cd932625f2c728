/*
 * Dispatches a REPORT request, by the local name of the body's first element, to the matching
 * CalDAV or CardDAV command, which then parses the body itself. Process passes straight through to
 * that command, so Parse must have run first.
 */
using System.IO;
using System.Xml;
using ZallaLio.WebDAV.HelperClasses;
using System.Web;
using EvbeDex.Common.XmlParser;
using ZallaLio.WebDAV.Exceptions;

namespace ZallaLio.WebDAV.Commands
{
    public class ReportCommand : CommandBase
    {
        private CommandBase Command;

        public ReportCommand(HttpApplication Context, RequestSettings settings)
            : base(Context, settings)
        {
        }

        public override void Parse()
        {
            string body = GetRequestContent();

            // Parse the XML to determine type of request
            using (XmlTextReader reader = new XmlTextReader(new StringReader(body)))
            {
                reader.DtdProcessing = DtdProcessing.Prohibit;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // The match is case-sensitive, and the break below stops the loop after
                        // the first element, so only the root element picks the command; a root
                        // named sync-collection, for example, leaves Command null.
                        switch (reader.LocalName)
                        {
                            case "calendar-query":
                                Command = new Calendar_Query(Context, RequestSettings);
                                Command.Parse();
                                break;
                            case "calendar-multiget":
                                Command = new Calendar_Multiget(Context, RequestSettings);
                                Command.Parse();
                                break;
                            case "addressbook-multiget":
                                Command = new AddressBook_Multiget(Context, RequestSettings);
                                Command.Parse();
                                break;
                            case "addressbook-query":
                                Command = new AddressBook_Query(Context, RequestSettings);
                                Command.Parse();
                                break;
                        }
                        break;
                    }
                }
            }

            // An unrecognised or missing root element ends here with a bad-command exception.
            if (Command == null)
                throw new WebDAVBadCommandException("Unable to determine REPORT type");
        }

        public override CommandResult Process()
        {
            return Command.Process();
        }
    }
}
