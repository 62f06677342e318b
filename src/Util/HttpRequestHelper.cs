/*
 * Reads the client IP, preferring an X-Client-IP header and normalizing the IPv6 loopback address.
 */
using System.Web;

namespace EVVEVAN.Common.Web.Mvc.Util
{
    public static class HttpRequestHelper
    {
        public static string GetClientIp(this HttpContextBase context)
        {
            var clientIp = context.Request.Headers["X-Client-IP"] ?? context.Request.UserHostAddress;
            if (clientIp == "::1")
                clientIp = "127.0.0.1";
            return clientIp;
        }
    }
}
