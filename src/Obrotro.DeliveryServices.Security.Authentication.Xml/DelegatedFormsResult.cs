// The suite's delegated forms result: the outcome of a delegated forms conversation, sent to the
// delegating server with the user's identity encrypted by the cipher of its key exchange.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;

namespace Obrotro.DeliveryServices.Security.Authentication.Xml
{
    [XmlRoot(ElementName = "delegatedformsresult", Namespace = Namespace)]
    public class DelegatedFormsResult
    {
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/delegatedformsresult";

        [XmlElement("status")]
        public string Status { get; set; }

        [XmlElement("user")]
        public string User { get; set; }

        [XmlElement("sid")]
        public string Sid { get; set; }

        [XmlArray("groups"), XmlArrayItem("sid")]
        public List<string> Groups { get; set; }

        /// <summary>
        /// The result's status in clear; the user, SID and (when asked for) group SIDs encrypted.
        /// </summary>
        public static DelegatedFormsResult Create(AuthenticationResult result, IStringCipher cipher, bool includeGroupSids)
        {
            if (result == null) throw new ArgumentNullException("result");
            if (cipher == null) throw new ArgumentNullException("cipher");

            UserInfo user = result.UserInfo ?? new UserInfo();
            return new DelegatedFormsResult
            {
                Status = result.AuthenticationStatus.ToString(),
                User = Encrypt(cipher, user.UserIdentity),
                Sid = Encrypt(cipher, user.UserSecurityIdentifier),
                Groups = includeGroupSids && user.Groups != null ? user.Groups.Select(group => cipher.Encrypt(group)).ToList() : null
            };
        }

        private static string Encrypt(IStringCipher cipher, string value)
        {
            return string.IsNullOrEmpty(value) ? null : cipher.Encrypt(value);
        }
    }
}
