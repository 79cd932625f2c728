/*
 * Full HTTP status lines used as the text of multistatus status elements, such as the 200 or 500
 * from PropPatch.
 */
namespace ZallaLio.WebDAV.Types
{
    public class ResponseCodes
    {
        public const string _409 = "HTTP/1.1 409 Conflict";
        public const string _404 = "HTTP/1.1 404 Not Found";
        public const string _200 = "HTTP/1.1 200 OK";
        public const string _500 = "HTTP/1.1 500 Internal Server Error";

        
    }
}
