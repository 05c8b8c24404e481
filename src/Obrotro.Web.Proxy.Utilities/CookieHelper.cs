using System;
using System.Web;

namespace Obrotro.Web.Proxy.Utilities
{
    /// <summary>
    /// Writes the web front end's cookies: name and value URL-encoded, HttpOnly unless asked otherwise, scoped to the
    /// application's path and secure on a secure connection.
    /// </summary>
    public static class CookieHelper
    {
        /// <summary>
        /// Sets a cookie that outlives the browser session (one year).
        /// </summary>
        public static void CreatePersistentCookie(HttpContextBase httpContext, string name, string value)
        {
            httpContext.Response.Cookies.Set(Create(httpContext, name, value, DateTime.Now.AddYears(1)));
        }

        /// <summary>
        /// Sets a cookie that lasts as long as the browser session.
        /// </summary>
        public static void CreateSessionCookie(HttpContextBase httpContext, string name, string value, bool httpOnly = true)
        {
            HttpCookie cookie = Create(httpContext, name, value, DateTime.MinValue);
            cookie.HttpOnly = httpOnly;
            httpContext.Response.Cookies.Set(cookie);
        }

        /// <summary>
        /// Makes the browser drop the cookie: an empty value that expired in the past.
        /// </summary>
        public static void Expire(HttpContextBase httpContext, string name)
        {
            httpContext.Response.Cookies.Set(Create(httpContext, name, string.Empty, DateTime.Now.AddYears(-1)));
        }

        private static HttpCookie Create(HttpContextBase httpContext, string name, string value, DateTime expires)
        {
            return new HttpCookie(HttpUtility.UrlEncode(name), HttpUtility.UrlEncode(value))
            {
                Expires = expires,
                HttpOnly = true,
                Path = httpContext.Request.ApplicationPath,
                Secure = httpContext.Request.IsSecureConnection
            };
        }
    }
}
