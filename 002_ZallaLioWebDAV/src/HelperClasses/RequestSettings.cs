/*
 * Carries the request's parsed credentials from WebDAVModule into each command.
 */
using System.Web;

namespace ZallaLio.WebDAV.HelperClasses
{
   public class RequestSettings
   {
       public AuthenticationInfo AuthenticationInfo { get; set; }
   }
}
