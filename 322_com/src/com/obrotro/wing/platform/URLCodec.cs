using System;
using System.Text;
using System.Web;

namespace com.obrotro.wing.platform {
    
    public static class URLCodec {
        /// <summary>
        /// .Net doesn't translate the single quote char 
        /// to <code>%27</code> and encodes spaces as the plus char 
        /// instead of <code>%20</code>.
        /// </summary>
        /// <param name="url">url to encode</param>
        /// <returns>encoded url</returns>
        public static String encodeURL(String url) {
            // UTF-8 is given explicitly so non-ASCII characters encode the same on every server.
            string encodedURL = HttpUtility.UrlEncode(url, Encoding.UTF8);
            // Example: "a b's" becomes "a%20b%27s".
            encodedURL = encodedURL.Replace("'", "%27");
            // This runs after encoding, so a literal "+" in the input, already encoded as "%2b",
            // is not affected.
            encodedURL = encodedURL.Replace("+", "%20");
            return encodedURL;
        }

        public static String decodeURL(String url) {
            // Decoding turns both "+" and "%20" back into a space.
            return HttpUtility.UrlDecode(url, Encoding.UTF8);
        }
    }
}
