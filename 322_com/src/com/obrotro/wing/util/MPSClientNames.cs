using System;
using System.Linq;
using System.Text;

using com.obrotro.authentication.tokens;
using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

namespace com.obrotro.wing.util
{
    /// <summary>
    /// Utility methods for creating client machine "names" for MPS sessions.
    /// </summary>
    public static class MPSClientNames
    {
        /// <summary>
        /// Upper bound on client-name length that every builder here is checked against;
        /// fromUserAndDomain keeps its result within it.
        /// </summary>
        public static readonly int MAX_LEN = 20;

        /// <summary>
        /// Characters rejected by isValid; a name holding any of them, or any control character, is
        /// refused.
        /// </summary>
        private static readonly char[] BAD_CLIENTNAME_CHARS = ("\"/\\[]:;|=,+*?<>").ToCharArray();

        /// <summary>
        /// Create a unique client name token, suitable for use as an MPS client name. This is a unique string that does not 
        /// include any details about the user.
        /// </summary>
        /// <returns>String name that is a unique client-name that fits in 20 characters</returns>
        public static string generateUnique()
        {
            // Generate it
            string base64 = Base64Codec.encode(RandomNumberGenerator.GetRandomBytes(15, true));

            // Doctor it - make it match the waffle
            StringBuilder sb = new StringBuilder(base64);
            // Base64 of 15 bytes is exactly 20 characters with no '=' padding, so only '+' and '/'
            // need mapping to URL-safe '-' and '_'.
            for (int i = 0; i < sb.Length; i++)
            {
                switch (sb[i])
                {
                    case '+': sb[i] = '-'; break;
                    case '/': sb[i] = '_'; break;
                    default:
                        break;
                }
            }

            // Chop it
            return "WI_" + sb.ToString().Substring(0, 17);
        }

        /// <summary>
        /// Create a client name from an access token. We use the returned name to uniquely index hosted app
        /// sessions, so we make it deterministic but reasonable (we don't want to hash because it causes more
        /// work for admins. If we can't easily create a cool name, we return 
        /// a string that is based on a time stamp which means the sessions won't
        /// be reliable in multi-server farms, but will still work on single server deployments if used for Anon, USDP-authenticated, or SIDToken users.
        /// </summary>
        /// <param name="token">Access token. Must be one that we can generate quasi-readable names for.</param>
        /// <returns>Null, or a quasi-readable name.</returns>
        public static string fromAccessToken(AccessToken token)
        {
            // Checks run in order and the first matching token type wins; any other type falls
            // through to UserIdentity with an empty domain.
            if (token is GuestToken)
            {
                return forGuestUser();
            }
            else if (token is UserDomainPasswordCredentials)
            {
                UserDomainPasswordCredentials t = (UserDomainPasswordCredentials)token;
                return fromUserAndDomain(t.User, t.Domain);
            }
            else if (token is UPNCredentials)
            {
                UPNCredentials t = (UPNCredentials)token;
                // An empty domain still yields a leading '-' from fromUserAndDomain, e.g.
                // "-USER@CORP".
                return fromUserAndDomain(t.UPN, ""); // UPN already contains domain
            }
            else if (token is WindowsToken)
            {
                WindowsToken t = (WindowsToken)token;
                return fromUserAndDomain(t.ShortUserName, t.ShortDomain);
            }
            else if (token is SimpleSIDToken)
            {
                SimpleSIDToken t = (SimpleSIDToken)token;
                               
                return fromUserAndDomain(t.ShortUserName, t.Domain);   
            }
            else
            {
                return fromUserAndDomain(token.UserIdentity, "");
            }
        }

        /// <summary>
        /// Create a client name from a username and domain. This is easy to read, and easy to associate with the username.
        /// If there are fewer than 21 characters between them we simply mash them together. If there are not, and the domain
        /// is shorter than 6 characters, we abbreviate the username, again mashing them.
        /// If neither the username or the domain is shorter than 6 characters, we abbreviate both and add an unreadable base29 
        /// part in the middle (the + and = are attempts to hit common keys on the keyboard).
        /// We're just trying to avoid clashes so that we can use an identified service farm of more than one server.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="domain"></param>
        /// <returns></returns>
        public static string fromUserAndDomain(string userName, string domain)
        {
            // Result is always domain + '-' + user, with a '-' and five hash characters appended
            // only when truncation was needed.
            StringBuilder result = new StringBuilder(MAX_LEN);

            // Null protect
            userName = (userName==null) ? "" : userName;
            domain = (domain==null) ? "" : domain;

            // Uppercase them
            userName = userName.ToUpper();
            domain = domain.ToUpper();

            int userLen,domainLen;

            uint domhash = 0;
            uint userhash = 0;
            uint hashoddbits = 0;

            bool needHash = false;

            // What do we need to display? Trim to fit if needed
            if (userName.Length + domain.Length < MAX_LEN)
            {
                userLen = userName.Length;
                domainLen = domain.Length;
            }
            else
            {
                // Trimmed names can collide, so the hash of the full untrimmed strings is appended
                // to tell them apart.
                needHash = true;

                // Both long: 5 + '-' + 8 + '-' + 5 hash characters = 20.
                if (domain.Length > 5 && userName.Length > 8)
                {
                    domainLen = 5;
                    userLen = 8;
                }
                else
                {
                    if (domain.Length > 5)
                    {
                        userLen = userName.Length;
                        // The 7 covers two dashes and five hash characters. A user name of 13 or
                        // more characters makes this zero or negative and Substring throws.
                        domainLen = MAX_LEN - userLen - 7; // EXTRA:2, HASH:5
                    }
                    else
                    {
                        domainLen = domain.Length;
                        // E.g. domain "ABC" gives user length 20 - 3 - 7 = 10, for 3 + 1 + 10 + 1
                        // + 5 = 20 characters.
                        userLen = MAX_LEN - domainLen - 7; // EXTRA:2, HASH:5
                    }
                }
            }

            // Create the human-readable parts
            result.Append(domain.Substring(0, domainLen));
            result.Append('-');
            result.Append(userName.Substring(0, userLen));

            // Create the hash
            if (needHash)
            {
                result.Append('-');

                // Build hash - small space per letter is fine: it's for disambiguation but not for security
                foreach (char ch in userName)
                {
                    // Folds the high byte of the UTF-16 code unit into the low byte so that each
                    // character contributes a value from 0 to 255.
                    uint c = ch;

                    // XOR a couple of bytes to make the hash for this character
                    c = (c ^ (c >> 8)) & 0xff; if (c < 0u) c += 256;//mod

                    domhash ^= c;
                    userhash += c;
                    // Counts the set bits of the byte, a population count added to hashoddbits.
                    hashoddbits += (c & 0x01) + ((c & 0x02) >> 1) + ((c & 0x04) >> 2) + ((c & 0x08) >> 3) + ((c & 0x10) >> 4)
                        + ((c & 0x20) >> 5) + ((c & 0x40) >> 6) + ((c & 0x80) >> 7);
                }
                for (int i = 0; i < domain.Length; i++)
                {
                    uint c = domain[i];
                    // Domain characters go in without the byte fold, so a non-Latin-1 character
                    // adds its full code unit.
                    if (c < 0u) c += 256;//mod
                    domhash ^= c; userhash += c;
                    hashoddbits += (c & 0x01) + ((c & 0x02) >> 1) + ((c & 0x04) >> 2) + ((c & 0x08) >> 3) + ((c & 0x10) >> 4)
                        + ((c & 0x20) >> 5) + ((c & 0x40) >> 6) + ((c & 0x80) >> 7);
                }
                // We use an ALEN=26 alphabet, so we can squeeze these four 8-bit integers into 5 6-bit integers nicely
                // (26 is often unlucky but is just about right here.
                // In detail:
                //     [bbbbb][bbb           ][          bb][         b  ][     bbbb] />>>
                // <<<[dddddd][ddd  ][uuuuu  ][uu  ][u      ][hhhhh  ][hhhh  ][hh  ][h     ]

                result = result.Append(fivebitsToChar((domhash & 0xF8) >> 3));
                result = result.Append(fivebitsToChar(((domhash & 0x07)) + ((userhash & 0xC0) >> 3)));
                result = result.Append(fivebitsToChar((userhash & 0x3E) >> 1));
                result = result.Append(fivebitsToChar(((userhash & 0x01)) + ((hashoddbits & 0xF0) >> 3)));
                result = result.Append(fivebitsToChar(hashoddbits & 0xF));
            }

            return result.ToString();
        }

        /// <summary>
        /// Create a client name for guest/anonymous users. We just use the timestamp.
        /// We already prepend SF- to the client name, so the result will keep it to under 20 chars.
        /// This is OK for a single-machine scenario, but would fail in a server farm for overlaps, so it is not
        /// as robust as the other approaches, however guest users for each object will probably only ever
        /// have one connection.
        /// </summary>
        /// <returns>A guest user name based on the current time.</returns>
        public static string forGuestUser()
        {
            // Current time in milliseconds
            string d = Utilities.TimeUtilities.CurrentTimeMillis().ToString();
            int bits = d.Length;
            // Keeps "anon" (4 characters) plus the digits within MAX_LEN; e.g. 17 digits drop the
            // leading 3 to leave 14, for 18 characters.
            if (bits + 5 > MAX_LEN)
            {
                // Truncate digits on the left, we aren't interested in half way through the digitspace
                d = d.Substring(bits + 5 - MAX_LEN - 1);
            }

            // The result contains only letters and digits, so it passes both validity checks.
            return "anon" + d;
        }

        /// <summary>
        /// Check a client name for validity, to catch any characters that are not allowed
        /// </summary>
        /// <param name="name">Name to check</param>
        /// <returns>Flag to indicate validity</returns>
        public static bool isValid(string name)
        {
            // Null, empty or longer than MAX_LEN is invalid before any character is examined.
            return (!string.IsNullOrEmpty(name) &&
                name.Length <= MAX_LEN &&
                name.IndexOfAny(BAD_CLIENTNAME_CHARS) == -1 &&
                    !name.Any(Char.IsControl));
        }

        /// <summary>
        /// Check for a unique name
        /// </summary>
        public static bool isValidUniqueName(string name)
        {
            if (string.IsNullOrEmpty(name) ||
                name.Length > MAX_LEN)
            {
                return false;
            }

            // Stricter than isValid: only ASCII letters, digits, '_' and '-' are allowed, matching
            // generateUnique output.
            return name.All(IsValidChar);
        }

        /// <summary>
        /// Check that a character is valid
        /// </summary>
        private static bool IsValidChar(char c)
        {
            bool isDash = "_-".IndexOf(c) != -1;

            // just uppercase and lowercase latin letters
            bool isLetter = (c >= 'A' && c <= 'Z') ||
                                 (c >= 'a' && c <= 'z');

            // Char.IsDigit also accepts non-ASCII Unicode decimal digits, not just '0'-'9'.
            bool isDigit = Char.IsDigit(c);

            bool isValid = isDigit || isLetter || isDash;

            return isValid;
        }

        /// <summary>
        /// Convert an integer into a character representation of it
        /// </summary>
        private static char fivebitsToChar(uint fivebits)
        {
            // The i had better be 5 bit but lets be REALLY sure
            fivebits &= 0x3F;

            // Values from 26 map onto digits from '0' up; a value of 36 or more gives characters
            // past '9'.
            if (fivebits >= 26) return (char)('0' + (fivebits - 26));
            else return (char)('a' + fivebits);
        }
    }
}
