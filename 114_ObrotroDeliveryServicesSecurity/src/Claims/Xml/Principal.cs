/*
 * XML data contract for a claims principal: one identity element and a claims array under a fixed
 * namespace, serialized with XmlSerializer as UTF-8 without a byte order mark. The constructor
 * that takes an IClaimsPrincipal flattens a live principal into this shape, and Write emits it.
 * Read parses it back and validates it, and both Read and Write report serializer failures as
 * ClaimsPrincipalXmlException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using static Obrotro.DeliveryServices.Security.Diagnostics.Trace;
using Obrotro.DeliveryServices.Security.Properties;

namespace Obrotro.DeliveryServices.Security.Claims.Xml
{
    [XmlRoot(ElementName = RootElementName, Namespace = Namespace)]
    public class Principal
    {
        public const string Namespace = "http://obrotro.com/delivery-services/1-0/auth/claimsprincipal";
        public const string RootElementName = "claimsPrincipal";
        public const string IdentityElementName = "identity";
        public const string ClaimsElementName = "claims";
        public const string ClaimElementName = "claim";
        public const string ContentType = "application/vnd.obrotro.claimsidentity+xml";
        public static readonly Encoding ContentEncoding = new UTF8Encoding(false);

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to create instances during Read.
        /// </summary>
        public Principal()
        {
        }

        public Principal(IClaimsPrincipal claimsPrincipal)
        {
            if (claimsPrincipal == null)
            {
                throw new ArgumentNullException(RootElementName);
            }

            Identity = new Identity
                           {
                               AuthMethod = claimsPrincipal.AuthenticationType,
                               IsAuthenticated = claimsPrincipal.IsAuthenticated,
                               Name = claimsPrincipal.Name
                           };

            // The impersonation level is always stored as the first claim, ahead of copies of the
            // principal's own claims, because the XML has no separate element for it.
            List<Claim> claimList = new List<Claim>
                                        {
                                            new Claim(ImpersonationLevelClaim.CreateImpersonationLevelClaim(claimsPrincipal.ImpersonationLevel))
                                        };

            if ((claimsPrincipal.Claims != null) && (claimsPrincipal.Claims.Count > 0))
            {
                claimList.AddRange(claimsPrincipal.Claims.Select(thisClaim => new Claim(thisClaim)));
            }

            Claims = claimList;
        }

        [XmlElement(ElementName = (IdentityElementName), IsNullable = false)]
        public Identity Identity { get; set; }

        [XmlArray(ElementName = (ClaimsElementName), IsNullable = false)]
        [XmlArrayItem(ElementName = (ClaimElementName))]
        public List<Claim> Claims { get; set; }

        /// <summary>
        /// Validity depends only on the identity element; the claims are not checked.
        /// </summary>
        public bool IsValid()
        {
            return Identity.IsValid();
        }

        public static Principal Read(Stream stream)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Principal), Namespace);

                // Neither reader is disposed, so the caller's stream stays open.
                StreamReader streamReader = new StreamReader(stream, ContentEncoding);

                // Whitespace-only nodes are skipped and DTDs are prohibited, so a document that
                // contains a DOCTYPE fails to parse.
                XmlTextReader xmlReader = new XmlTextReader(streamReader)
                                              {
                                                  WhitespaceHandling = WhitespaceHandling.None,
                                                  ProhibitDtd = true
                                              };

                var principal = serializer.Deserialize(xmlReader) as Principal;

                if ((principal == null) || !principal.IsValid())
                {
                    throw new ClaimsPrincipalXmlException(Resources.InvalidPrincipal, null);
                }

                return principal;
            }
            catch (InvalidOperationException isError)
            {
                // Deserialize reports malformed or unexpected XML as InvalidOperationException,
                // which is traced here and rethrown as ClaimsPrincipalXmlException.
                Tracer.WriteError("ClaimsPrincipal.Read() Serialization Error: {0}", isError);
                throw new ClaimsPrincipalXmlException(Resources.XmlReadError, isError);
            }
        }

        public void Write(Stream stream)
        {
            // The validity check runs outside the try, so this exception is neither traced nor
            // rewrapped.
            if (!IsValid())
            {
                throw new ClaimsPrincipalXmlException(Resources.InvalidPrincipal, null);
            }

            try
            {
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the namespace makes it the default namespace, so
                // elements are written without a prefix.
                namespaces.Add(string.Empty, Namespace);

                XmlSerializer serializer = new XmlSerializer(typeof(Principal), Namespace);

                // The writer is never closed, so the stream stays open for the caller to rewind
                // and read.
                XmlTextWriter xmlWriter = new XmlTextWriter(stream, ContentEncoding);

                serializer.Serialize(xmlWriter, this, namespaces);
            }
            catch (Exception isError)
            {
                Tracer.WriteError("ClaimsPrincipal.Write() Serialization Error: {0}", isError);
                throw new ClaimsPrincipalXmlException(Resources.XmlReadError, isError);
            }
        }
    }
}
