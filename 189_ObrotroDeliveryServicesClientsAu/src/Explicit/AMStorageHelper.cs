/*
 * Carries an opaque storage value between the delivery service and the browser: the value is taken
 * from a response header, integrity-protected with a keyed HMAC and stored in a persistent cookie,
 * then later read back from the cookie, URL-decoded, verified and returned as a header to forward.
 * One HMAC generator, resolved once from the service locator in the static constructor, does both
 * the protecting and the verifying, so cookies only verify if they were protected under the same
 * named generator. An empty header value expires the cookie, and a value that fails verification
 * is silently dropped rather than forwarded.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Web;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServicesClients.Utilities;
using Obrotro.Web.Proxy.Utilities;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    public static class AMStorageHelper
    {
        /// <summary>
        /// The same name is used to read the header from the service and to send it back, so the
        /// value round-trips under one key.
        /// </summary>
        private const String AMStorageHeaderKey = "X-Obrotro-AM-Storage";
        private const String AMStorageCookieName = "CtxsAMStorage";
        private const string RFWebGenericHmacName = "rfWebGeneric";

        /* Static Constructor */
        static AMStorageHelper()
        {
            /* Obtain the HMAC generator used to integrity-protect the AM storage value */
            HmacGenerator = ServiceLocation.GetInstance<Hmac>(RFWebGenericHmacName);
        }

        /// <summary>
        /// Assigned only in the static constructor; every protect and verify call goes through it.
        /// </summary>
        private static Hmac HmacGenerator { get; set; }

        public static String GetAMStorageValueFromDSResponse(HttpWebResponse response)
        {
            String amStorageValue = HeadersHelper.GetHeader(response.Headers, AMStorageHeaderKey);

            // An empty header yields an empty string, which SetClientCookieForAMStorage treats as
            // a request to expire the cookie; if the header lookup yields null, GetProtectedString
            // passes the null through and the cookie is left unchanged.
            if (amStorageValue == string.Empty)
                return string.Empty;
            return GetProtectedString(amStorageValue);
        }


        /// <summary>
        /// Three cases: null leaves any existing cookie untouched, empty expires it, anything else
        /// replaces it with a persistent cookie.
        /// </summary>
        public static void SetClientCookieForAMStorage(HttpContextBase httpContext, String cookieValue)
        {
            if (cookieValue == null)
            {
                return;
            }

            if (cookieValue.Equals(string.Empty))
            {
                CookieHelper.Expire(httpContext, AMStorageCookieName);
                return;
            }

            CookieHelper.CreatePersistentCookie(httpContext, AMStorageCookieName, cookieValue);
        }

        public static Dictionary<string, string> GetAMStorageHeaderFromClientCookie(HttpRequestBase request)
        {
            var headerDictionary = new Dictionary<string, string>();   // At most one key-value; empty if our cookie is missing/invalid

            HttpCookie amStorageCookie = request.Cookies[AMStorageCookieName];
            if (null != amStorageCookie)
            {
                // The cookie value is URL-decoded as UTF-8 before verification, since the
                // protected string is checked in its decoded form.
                string unprotectedCookieValue = GetValidatedString(HttpUtility.UrlDecode(amStorageCookie.Value, Encoding.UTF8));

                if (!String.IsNullOrEmpty(unprotectedCookieValue))
                {
                    headerDictionary.Add(AMStorageHeaderKey, unprotectedCookieValue);
                }
            }

            return headerDictionary;
        }

        private static String GetValidatedString(String valueToValidate)
        {
            if (String.IsNullOrEmpty(valueToValidate))
            {
                return string.Empty;
            }

            string unProtectedString;

            // A tampered or unverifiable cookie gives an empty string, so the caller adds no
            // header instead of forwarding a bad value.
            if (HmacGenerator.IntegrityVerify(valueToValidate, out unProtectedString) == false)
            {
                return String.Empty;
            }
            return unProtectedString;
        }

        private static String GetProtectedString(String valueToProtect)
        {
            // Null stays null so that callers can tell an absent value from an empty one.
            return (valueToProtect == null) ? null : HmacGenerator.IntegrityProtect(valueToProtect);
        }
    }
}
