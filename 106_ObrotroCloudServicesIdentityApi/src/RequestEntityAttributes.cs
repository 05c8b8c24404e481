/*
 * Holds the attribute names a caller asks for and renders them as one comma-separated string for
 * request logging.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    public sealed class RequestEntityAttributes
    {
        /// <summary>
        /// Creating the list here is what lets Sample use a collection initializer, which calls Add
        /// on this existing list.
        /// </summary>
        public RequestEntityAttributes()
        {
            Attributes = new List<string>();
        }
        public List<string> Attributes { get; set; }

        /// <summary>
        /// Joins names with commas, adding a comma only once result is non-empty:
        /// ["accountName","firstName"] gives "accountName,firstName", and an empty list gives "".
        /// If Attributes was set to null, reading Count throws NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            if (Attributes.Count > 0)
            {
                foreach (var attr in Attributes)
                {
                    result += (!string.IsNullOrEmpty(result) ? "," : "") + attr;
                }
            }
            return result;
        }

        internal static RequestEntityAttributes Sample
        {
            get
            {
                return new RequestEntityAttributes
                {
                    Attributes = { "accountName", "firstName", "lastName", "displayName" }
                };
            }
        }
    }
}
