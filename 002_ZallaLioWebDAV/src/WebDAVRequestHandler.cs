/*
 * Turns one HTTP request into a CommandResult by choosing a command class from the HTTP method and
 * calling its Parse and then its Process. OPTIONS is answered directly with capability headers,
 * HEAD and GET share GetCommand, and failures are turned into a status code instead of escaping.
 */
#region Using directives

using System;
using System.Web;
using ZallaLio.WebDAV.Resources;
using ZallaLio.WebDAV.Commands;
using ZallaLio.WebDAV.Property;
using ZallaLio.WebDAV.HelperClasses;
using ZallaLio.WebDAV.Exceptions;

#endregion

namespace ZallaLio.WebDAV {
    /// <summary>
    /// Processes WebDAV commands that belong to this class.
    /// </summary>
    internal class WebDAVRequestHandler {
        /// <summary>
        /// Processes a command with the given context
        /// </summary>
        /// <param name="Context">The context for the request</param>
        /// <param name="Settings">The settings for the request</param>
        internal CommandResult ProcessRequest(HttpApplication Context, RequestSettings Settings) {
            try {
                #region "Setup Command and URL Map"
                CommandBase Command = null;
                // Upper-casing lets a method sent as "propfind" match too; a method not listed,
                // such as MKCOL, leaves Command null.
                switch (Context.Request.HttpMethod.ToUpperInvariant()) {
                    case "OPTIONS":
                        AddOptionsHeaders(Context);
                        return new CommandResult() { ResultCode = 200 };
                    case "PROPFIND":
                        Command = new PropFindCommand(Context, Settings);
                        break;
                    case "PROPPATCH":
                        Command = new PropPatchCommand(Context, Settings);
                        break;
                    case "REPORT":
                        Command = new ReportCommand(Context, Settings);
                        break;
                    case "PUT":
                        Command = new PutCommand(Context, Settings);
                        break;
                    case "DELETE":
                        Command = new DeleteCommand(Context, Settings);
                        break;
                    case "HEAD":
                    case "GET":
                        Command = new GetCommand(Context, Settings);
                        break;
                }
                #endregion
                if (Command != null) {
                    // Parse must run first, since commands such as PropFindCommand read in Process
                    // the fields that Parse fills; a body it rejects throws before any provider
                    // work.
                    Command.Parse();
                    return Command.Process();
                }
            } catch (WebDAVInvalidPathException) {
                return new CommandResult() { ResultCode = 404, ResultError = "Not Found" };
            } catch (WebDAVException) {
                return new CommandResult() { ResultCode = 400, ResultError = "Bad command" };
            } catch { }

            return new CommandResult() { ResultCode = 400, ResultError = "Bad command" };
            
        }

        /// <summary>
        /// Adds the options headers.
        /// </summary>
        /// <param name="context">The context.</param>
        private static void AddOptionsHeaders(HttpApplication context) {
            // Lists the same methods the switch above handles, so the two must change together.
            context.Response.AppendHeader("Allow", "OPTIONS, PROPFIND, HEAD, GET, REPORT, PROPPATCH, PUT, DELETE");
            context.Response.AppendHeader("DAV", "1, access-control, addressbook, calendar-access");
        }
    }
}
