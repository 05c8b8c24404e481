/*
 * Turns an issued token into a signed SAML 1.1 assertion and reads such assertions back into
 * tokens. CreateAssertion puts four custom attributes into the assertion: the relying party id,
 * the token template, and the two halves of a hybrid-encrypted copy of the claims principal. It
 * also adds audience and validity conditions, serialises the assertion with the framework SAML
 * classes and signs it with the relying party's certificate. On the way back, XmlFromToken undoes
 * the Base64 and compression that Token.Serialize applies. ParseSerializedToken then checks issuer
 * trust, signature, audience, validity window and relying party before it decrypts the principal.
 * The XPath constants and GetAttributeValue serve both the parse path and GetRelyingPartyId.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Saml11
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IdentityModel.Tokens;
    using System.IO;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Xml;

    using Obrotro.DeliveryServices.Framework.Settings;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Cryptography;
    using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;
    using Obrotro.DeliveryServices.Security.Cryptography.Signature;
    using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Saml11.Helpers;
    using Obrotro.DeliveryServices.Security.Tokens.Saml11.PerformanceCounters;

    /// <summary>
    /// SAML 1.1 Assertion creator class
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public static class Assertion
    {
        #region Private Members

        #region counters.....

        /// <summary>
        /// An instance of the Delivery Services Serialize performance counter class.
        /// </summary>
        private static readonly SerializePerformanceCounter
            SerializePerformanceCounter = new SerializePerformanceCounter();

        /// <summary>
        /// An instance of the Delivery Services Deserialize performance counter class.
        /// </summary>
        private static readonly DeserializePerformanceCounter
            DeserializePerformanceCounter = new DeserializePerformanceCounter();

        #endregion

        #region Paths

        /// <summary>
        /// SAML_PREFIX is a constant, so these static initialisers can use it even though it is
        /// declared further down. The leading slash makes the path absolute, so the Assertion
        /// element must be the document root.
        /// </summary>
        private static readonly string CONDITIONS_PATH = string.Format("/{0}:Assertion/{0}:Conditions", SAML_PREFIX);
        /// <summary>
        /// Evaluated relative to the Conditions element, and yields the first Audience inside an
        /// AudienceRestrictionCondition.
        /// </summary>
        private static readonly string AUDIENCE_RESTRICTION_PATH = string.Format("./{0}:AudienceRestrictionCondition/{0}:Audience", SAML_PREFIX);
        private static readonly string ASSERTION_PATH = string.Format("/{0}:Assertion", SAML_PREFIX);
        private static readonly string ATTRIBUTE_PATH = string.Format("/{0}:Assertion/{0}:AttributeStatement/{0}:Attribute", SAML_PREFIX);
        private static readonly string SPECIFIC_ATTRIBUTE_PATH_FORMAT = ATTRIBUTE_PATH + "[@AttributeName='{0}']";
        /// <summary>
        /// Evaluated relative to an Attribute element that has already been matched.
        /// </summary>
        private static readonly string ATTRIBUTE_VALUE_PATH = string.Format("./{0}:AttributeValue", SAML_PREFIX);
        #endregion

        #region DS Attributes

        private const int ExpectedNumberOfAssertions = 3;
        /// <summary>
        /// These four names are the AttributeName values CreateAssertion writes and
        /// GetAttributeValue looks up again, so renaming one stops assertions made under the old
        /// name from being read.
        /// </summary>
        private const string PrivateKeyAttributeName = "private-key";
        private const string PrivateDataAttributeName = "private-data";
        private const string RelyingPartyAttributeName = "relying-party";
        private const string RequiredTokenTemplateAttributeName = "token-template";

        /// <summary>
        /// Namespace given to all four custom attributes.
        /// </summary>
        private const string DeliveryServicesNamespace = "urn:obrotro:delivery-services";
        #endregion

        #region Element and Attribute Names

        private const string SAML_PREFIX = "saml";
        /// <summary>
        /// Bound to SAML_PREFIX in every namespace manager built here; XPath matches on this URI,
        /// not on whatever prefix the document itself uses.
        /// </summary>
        private const string SAML_NAMESPACE = "urn:oasis:names:tc:SAML:1.0:assertion";
        /// <summary>
        /// Attribute names read by GetConditions from the Conditions and Assertion elements.
        /// </summary>
        private const string VALID_START = "NotBefore";
        private const string VALID_END = "NotOnOrAfter";
        private const string ISSUER = "Issuer";
        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the assertion.
        /// </summary>
        /// <param name="token">The token to be converted to an assertion</param>
        /// <returns>The assertion</returns>
        public static string CreateAssertion( IToken token )
        {
            // The using block disposes the timer on every exit, including the exceptions thrown
            // below.
            using ( SerializePerformanceCounter.GetOperationTimer() )
            {
                // Each precondition is checked before any work starts, so nothing is encrypted or
                // signed for an incomplete token; a missing relying party is reported as a
                // configuration error rather than an argument error.
                if ( token == null )
                {
                    throw new ArgumentNullException( "token" );
                }

                if ( token.Principal == null )
                {
                    Saml11Tracer.Tracer.WriteError( "The specified token does not contain a claims principal.",
                                                   new object[0] );

                    throw new ArgumentException( Properties.Resources.TokenWithNoPrincipal, "token" );
                }

                if ( token.RelyingParty == null )
                {
                    Saml11Tracer.Tracer.WriteError( "The specified token is not associated with a relying party.",
                                                   new object[0] );

                    throw new ConfigurationErrorsException( Properties.Resources.TokenNoRelyingParty );
                }

                // ServiceUrl becomes the audience Uri below, so it must also be an absolute URI or
                // the Uri constructor throws.
                if ( string.IsNullOrEmpty( token.ServiceUrl ) )
                {
                    Saml11Tracer.Tracer.WriteError( "The specified token is not associated with an audience.",
                                                   new object[0] );

                    throw new ArgumentException( Properties.Resources.TokenNoAudience, "token" );
                }

                string result = null;

                // The subject carries only the principal's name; the full claims travel in the
                // encrypted private-data attribute.
                var subject = new SamlSubject( SamlConstants.UserNameNamespace, SamlConstants.UserName, token.Principal.Name );

                // Custom attributes
                var attrs = new List<SamlAttribute>( ExpectedNumberOfAssertions );

                // A one-element value array whose slot is set before each SamlAttribute is built.
                string[] data = new string[1];

                // RelyingPartyId
                data[0] = token.RelyingParty.Id;
                attrs.Add( new SamlAttribute( DeliveryServicesNamespace, RelyingPartyAttributeName, data ) );

                // ReqTokenTemplate
                data[0] = token.RequiredTokenTemplate;
                attrs.Add( new SamlAttribute( DeliveryServicesNamespace, RequiredTokenTemplateAttributeName, data ) );

                // Encrypt the ClaimsIdentity
                string keydata;
                string privateData;
                // Both outputs come back null if either encryption step returned an empty string.
                EncryptClaims( token, out privateData, out keydata );

                // PrivateKey
                data[0] = keydata;
                attrs.Add( new SamlAttribute( DeliveryServicesNamespace, PrivateKeyAttributeName, data ) );

                // PrivateData
                data[0] = privateData;
                attrs.Add( new SamlAttribute( DeliveryServicesNamespace, PrivateDataAttributeName, data ) );

                // One attribute statement holds the subject and all four custom attributes, which
                // ParseSerializedToken later finds by AttributeName.
                var statement = new SamlAttributeStatement( subject, attrs );
                var statements = new List<SamlStatement>() { statement };

                // This audience restriction is what GetConditions reads back as serviceUrl and
                // ParseSerializedToken passes to VerifyAudience.
                var conditions = new List<SamlCondition>() { new SamlAudienceRestrictionCondition( new List<Uri> { new Uri( token.ServiceUrl ) } ) };
                // token.Start and token.Expiry become NotBefore and NotOnOrAfter, the window
                // checked again on parse.
                var condition = new SamlConditions( token.Start, token.Expiry, conditions );

                // The id starts with an underscore because XML ID values may not begin with a
                // digit, and a Guid string can. token.Owner becomes the Issuer attribute that
                // GetConditions looks up among the trusted issuers.
                var assertion = new SamlAssertion( string.Format( "_{0}", Guid.NewGuid() ), token.Owner,
                                                  CoreUtilities.SystemTime.Now.ToUniversalTime(), condition,
                                                  new SamlAdvice(), statements );

                using ( var ms = new MemoryStream() )
                {
                    // The final false means the writer does not own the stream, so disposing it
                    // leaves ms open for the read that follows.
                    using ( var tw = XmlDictionaryWriter.CreateTextWriter( ms, Encoding.UTF8, false ) )
                    {
                        assertion.WriteXml( tw, new SamlSerializer(), null );
                        tw.Flush();
                    }

                    // Rewinds so the reader starts at the first byte written.
                    ms.Position = 0;
                    
                    using ( var tr = new StreamReader( ms ) )
                    {
                        var xml = tr.ReadToEnd();
                        // Reloading into an XmlDocument gives SignXml a DOM it can sign in place.
                        var doc = new XmlDocument();
                        doc.LoadXml( xml );

                        if ( doc.HasChildNodes )
                        {
                            // Signing comes after all content is final, and it uses the relying
                            // party's certificate and chosen algorithm.
                            SignXml.Sign( doc, token.RelyingParty.SigningCertificate, token.RelyingParty.XmlSignatureAlgorithm );

                            // The document's InnerXml is the full signed assertion; result stays
                            // null only when the document has no nodes.
                            result = doc.InnerXml;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Parses the specified token data.
        /// </summary>
        /// <param name="serializedToken">The serialized token.</param>
        /// <param name="tokenService">The token service.</param>
        /// <returns>An IToken instance.</returns>
        public static IToken ParseSerializedToken( string serializedToken, ITokenService tokenService )
        {
            using ( DeserializePerformanceCounter.GetOperationTimer() )
            {
                // Configuration is checked before the token is parsed, so a misconfigured service
                // fails with the same error whatever token it receives.
                if ( tokenService == null )
                {
                    throw new ArgumentNullException("tokenService");
                }

                if ( tokenService.TrustedIssuers == null ||
                     tokenService.TrustedIssuers.Count == 0 )
                {
                    Saml11Tracer.Tracer.WriteError( "Token Service {0} has no trusted issuers",
                                                   new object[]
                                                   {
                                                       tokenService.Id
                                                   } );

                    throw new ConfigurationErrorsException( Properties.Resources.TokenServiceNoTrustedIssuers );
                }

                if ( tokenService.ClaimsPrincipalFactory == null )
                {
                    Saml11Tracer.Tracer.WriteError( "Token Service {0} has no claims principal factory",
                                                   new object[]
                                                   {
                                                       tokenService.Id
                                                   } );

                    throw new ConfigurationErrorsException( Saml11Localiser.TokenServiceNoClaimsPrincipalFactory( tokenService.Id ) );
                }

                IToken result = null;

                // Throws for a null, empty, non-Base64 or non-XML token.
                var doc = XmlFromToken( serializedToken );

                // set up namespace manager
                var nsmgr = new XmlNamespaceManager( doc.NameTable );
                nsmgr.AddNamespace( SAML_PREFIX, SAML_NAMESPACE );

                DateTime start;
                DateTime end;
                ITrustedIssuer issuer;
                string serviceUrl;
                // False means the Conditions element or one of its dates was missing, or no
                // Assertion root was found; the method then returns null without throwing. A
                // missing or untrusted issuer throws inside GetConditions instead.
                if ( GetConditions( tokenService, doc, nsmgr, out issuer, out start, out end, out serviceUrl ) )
                {
                    // Verification uses the certificate of the issuer named in the token, which is
                    // why the issuer has to be resolved first.
                    if ( !SignXml.Verify( doc, issuer.VerifyCertificate, issuer.XmlSignatureAlgorithm ) )
                    {
                        Saml11Tracer.Tracer.WriteError( "Token signature not verified for issuer: {0}",
                                                       new object[]
                                                       {
                                                           issuer.Id
                                                       } );

                        throw new SignatureNotVerifiedException( Saml11Localiser.SignatureNotVerified( issuer.Id ) );
                    }

                    // The audience taken from the Conditions element is handed to the service to
                    // check against its own address.
                    tokenService.VerifyAudience( new Uri( serviceUrl ) );

                    // Example: NotBefore 10:00 and NotOnOrAfter 11:00 UTC accept a current time of
                    // 10:30, plus times just outside by up to the allowed skew; anything further
                    // out throws ExpiredException, including a token that is not yet valid.
                    if ( !CoreUtilities.SystemTime.Now.IsInRangeAllowingForClockSkew( start, end ) )
                    {
                        Saml11Tracer.Tracer.WriteInformation( "The token is not in its valid range {0} to {1}",
                                                             new object[]
                                                             {
                                                                 start, end
                                                             } );

                        throw new ExpiredException();
                    }

                    // Ordinal comparison is case-sensitive, so a token for "Service" is rejected
                    // by a service with id "service"; a missing attribute gives null, which fails
                    // for any non-null service id.
                    var relyingPartyId = GetAttributeValue( doc, nsmgr, RelyingPartyAttributeName );
                    if ( string.CompareOrdinal( tokenService.Id, relyingPartyId ) != 0 )
                    {
                        Saml11Tracer.Tracer.WriteError( "The token was issued for service {0} not {1}",
                                                       new object[]
                                                       {
                                                           relyingPartyId, tokenService.Id
                                                       } );

                        throw new NotForServiceException( Saml11Localiser.NotForService( relyingPartyId, tokenService.Id ) );
                    }

                    var privateKeyData = GetAttributeValue( doc, nsmgr, PrivateKeyAttributeName );
                    var privateData = GetAttributeValue( doc, nsmgr, PrivateDataAttributeName );
                    var requiredTokenTemplate = GetAttributeValue( doc, nsmgr, RequiredTokenTemplateAttributeName );

                    // Without both encrypted parts no principal can be rebuilt, and the method
                    // returns null instead of a token.
                    if ( !string.IsNullOrEmpty( privateKeyData ) && !string.IsNullOrEmpty( privateData ) )
                    {
                        // Uses the issuer's decipher certificate, which must undo the encryption
                        // EncryptClaims did with the relying party's encipher certificate.
                        var claimsPrincipal = Decrypt( privateData, privateKeyData, tokenService, issuer.DecipherCertificate );
                        if ( claimsPrincipal != null )
                        {
                            // An unknown relying party id still yields a token, with a null
                            // relying party.
                            var rp = tokenService.RelyingParties != null && tokenService.RelyingParties.ContainsKey(relyingPartyId)
                                        ? tokenService.RelyingParties[relyingPartyId]
                                        : null;

                            // tokenService.Id is passed as the owner, and start and end come from
                            // the token's conditions rather than the current time.
                            result = new Token( tokenService.Id,
                                               claimsPrincipal,
                                               start,
                                               end,
                                               serviceUrl,
                                               requiredTokenTemplate,
                                               rp,
                                               issuer );
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Returns an Xml document based on the supplied serialized token.
        /// </summary>
        /// <param name="serializedToken">The serialized token.</param>
        /// <returns>The parsed Xml document.</returns>
        public static XmlDocument XmlFromToken( string serializedToken )
        {
            // Steps are the reverse of Token.Serialize: Base64-decode, decompress, then parse as
            // XML.
            if ( string.IsNullOrEmpty( serializedToken ) )
            {
                throw new ArgumentNullException( "serializedToken" );
            }

            // Convert.FromBase64String throws FormatException for text that is not valid Base64.
            var xmlString = StringCompressor.Decompress( Convert.FromBase64String( serializedToken ) );
            if ( string.IsNullOrEmpty( xmlString ) )
            {
                Saml11Tracer.Tracer.WriteError( "The serialized token was empty", new object[0] );
                
                throw new InvalidDataException( Properties.Resources.SerializedTokenEmpty );
            }

            var doc = new XmlDocument();
            // LoadXml throws XmlException for malformed text, so the check below only catches a
            // document that parsed but has no nodes.
            doc.LoadXml( xmlString );

            if ( !doc.HasChildNodes )
            {
                Saml11Tracer.Tracer.WriteError( "The serialized token was not xml", new object[0] );

                throw new InvalidDataException( Properties.Resources.SerializedTokenNotXml );
            }

            return doc;
        }

        /// <summary>
        /// Returns the relying party Id contained in the token.
        /// </summary>
        /// <param name="doc">The doc.</param>
        /// <returns>The relying party Id</returns>
        public static string GetRelyingPartyId( XmlDocument doc )
        {
            if ( doc == null )
            {
                throw new ArgumentNullException("doc");
            }

            var nsmgr = new XmlNamespaceManager( doc.NameTable );
            nsmgr.AddNamespace( SAML_PREFIX, SAML_NAMESPACE );

            // Reads the relying-party attribute without checking issuer, signature or conditions;
            // returns null if the attribute is absent.
            return GetAttributeValue( doc, nsmgr, RelyingPartyAttributeName );
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Its null checks mirror CreateAssertion's, but a missing relying party raises
        /// ArgumentException here rather than ConfigurationErrorsException.
        /// </summary>
        private static void EncryptClaims( IToken token, out string encrypted, out string keyData )
        {
            if ( token == null )
            {
                throw new ArgumentNullException( "token" );
            }

            if ( token.Principal == null )
            {
                Saml11Tracer.Tracer.WriteError( "The token has no associated claims principal",
                                               new object[0] );

                throw new ArgumentException( Properties.Resources.TokenWithNoPrincipal );
            }

            if ( token.RelyingParty == null )
            {
                Saml11Tracer.Tracer.WriteError( "The token has no associated relying party",
                                               new object[0] );

                throw new ArgumentException( Properties.Resources.TokenNoRelyingParty );
            }

            // The encipher certificate protects the symmetric key, so without it nothing can be
            // encrypted.
            if ( token.RelyingParty.EncipherCertificate == null )
            {
                Saml11Tracer.Tracer.WriteError( "The relying party: {0} has no associated enciphering certificate",
                                               new object[]
                                               {
                                                   token.RelyingParty.Id
                                               } );

                throw new ConfigurationErrorsException( Saml11Localiser.RelyingPartyNoEncipherCert( token.RelyingParty.Id ) );
            }

            // Both outputs start as null and are set only when both encryptions produced text.
            encrypted = null;
            keyData = null;

            // Encrypt the claims principal
            var data = SymmetricCipher.GenerateNewKeyData();
            // A fresh symmetric key per token encrypts the principal's XML; that key is then
            // encrypted with the relying party's certificate and Base64-encoded, so only the
            // certificate's key holder can recover it.
            var encryptedString = SymmetricCipher.EncryptString( token.Principal.Xml, data, true );

            // and the symmetric key
            var encryptedKeyData =
                AsymmetricCipher.Encrypt( data, token.RelyingParty.EncipherCertificate ).GetBase64String();

            // If either result is empty, both outputs stay null, and the assertion is written with
            // empty private attributes that ParseSerializedToken turns into a null token.
            if ( !string.IsNullOrEmpty( encryptedString ) && !string.IsNullOrEmpty( encryptedKeyData ) )
            {
                encrypted = encryptedString;
                keyData = encryptedKeyData;
            }
        }

        /// <summary>
        /// Retrieves the decrypted claims principal from the supplied token
        /// </summary>
        /// <param name="encrypted">The encrypted.</param>
        /// <param name="encryptedKeyData">The encrypted key data.</param>
        /// <param name="service">The service.</param>
        /// <param name="decryptCert">The decrypt cert.</param>
        /// <returns>An IClaimsPrincipal instance</returns>
        public static IClaimsPrincipal Decrypt( string encrypted, string encryptedKeyData, ITokenService service, X509Certificate2 decryptCert )
        {
            // Every argument is checked before any decryption, so bad input surfaces as
            // ArgumentNullException or ConfigurationErrorsException rather than as a cipher error.
            if ( string.IsNullOrEmpty( encrypted ) )
            {
                throw new ArgumentNullException( "encrypted" );
            }

            if ( string.IsNullOrEmpty( encryptedKeyData ) )
            {
                throw new ArgumentNullException( "encryptedKeyData" );
            }

            if (decryptCert == null)
            {
                throw new ArgumentNullException("decryptCert");
            }

            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            if (service.ClaimsPrincipalFactory == null)
            {
                Saml11Tracer.Tracer.WriteError( "The token service: {0} has no claims principal factory", 
                                               new object[] 
                                               {
                                                   service.Id
                                               } );

                throw new ConfigurationErrorsException( Saml11Localiser.TokenServiceNoClaimsPrincipalFactory( service.Id ) );
            }

            // Reverses EncryptClaims: Base64-decode the key data, recover the symmetric key with
            // decryptCert, then decrypt the principal XML with that key.
            var data = SymmetricCipher.DecryptString( encrypted, AsymmetricCipher.Decrypt( encryptedKeyData.FromBase64String(), decryptCert ) );

            // Empty plaintext gives null, which ParseSerializedToken treats as no token; otherwise
            // the service's factory rebuilds the principal from the XML.
            return string.IsNullOrEmpty( data ) ? null : service.ClaimsPrincipalFactory.CreatePrincipal(data);
        }

        /// <summary>
        /// Returns the assertions conditions
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="doc">The doc.</param>
        /// <param name="nsmgr">The namespace manager to use.</param>
        /// <param name="issuer">The issuer.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="serviceUrl">The service URL.</param>
        /// <returns>true if successful</returns>
        private static bool GetConditions(ITokenService service, XmlNode doc, XmlNamespaceManager nsmgr, out ITrustedIssuer issuer, out DateTime start, out DateTime end, out string serviceUrl )
        {
            if ( service == null )
            {
                throw new ArgumentNullException( "service" );
            }

            if ( doc == null )
            {
                throw new ArgumentNullException( "doc" );
            }

            // Out values default to null and DateTime.MinValue, so callers see defined values when
            // false is returned.
            var result = false;

            issuer = null;
            start = new DateTime();
            end = new DateTime();
            serviceUrl = null;

            // Without a Conditions element everything stays at its default and the method returns
            // false.
            var conditionsElement = doc.SelectSingleNode( CONDITIONS_PATH, nsmgr ) as XmlElement;
            if ( conditionsElement != null )
            {
                DateTime time;
                var foundStart = false;
                var foundEnd = false;
                // The parsed time is normalised to UTC; a missing or unparseable attribute leaves
                // its found flag false.
                if ( DateTime.TryParse( conditionsElement.GetAttribute( VALID_START ), out time ) )
                {
                    start = time.ToUniversalTime();
                    foundStart = true;
                }

                if ( DateTime.TryParse( conditionsElement.GetAttribute( VALID_END ), out time ) )
                {
                    end = time.ToUniversalTime();
                    foundEnd = true;
                }

                // The issuer is checked only when both dates parsed; otherwise the method returns
                // false without consulting the trusted issuers.
                if ( foundStart && foundEnd )
                {
                    // Check the issuer
                    var assertion = doc.SelectSingleNode( ASSERTION_PATH, nsmgr ) as XmlElement;
                    if ( assertion != null )
                    {
                        var issuerId = assertion.GetAttribute( ISSUER );
                        // A missing Issuer attribute and an unknown one both throw
                        // IssuerNotTrustedException rather than returning false.
                        if ( !string.IsNullOrEmpty( issuerId ) && 
                            service.TrustedIssuers != null &&
                            service.TrustedIssuers.ContainsKey(issuerId) )
                        {
                            issuer = service.TrustedIssuers[issuerId];
                            result = true;
                        }
                        else
                        {
                            Saml11Tracer.Tracer.WriteError( "The token issuer: {0} is not trusted by token service: {1}",
                                                           new object[]
                                                           {
                                                               issuerId, service.Id
                                                           } );

                            throw new IssuerNotTrustedException( Saml11Localiser.TokenIssuerNotTrusted( issuerId, service.Id ) );
                        }
                    }
                }

                // The audience is read even when result is false; a missing Audience element
                // leaves serviceUrl null.
                var audienceElement = conditionsElement.SelectSingleNode( AUDIENCE_RESTRICTION_PATH, nsmgr ) as XmlElement;
                if ( audienceElement != null )
                {
                    serviceUrl = audienceElement.InnerText;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the value of the specified attribute
        /// </summary>
        /// <param name="doc">The doc.</param>
        /// <param name="nsmgr">The nsmgr.</param>
        /// <param name="attributeName">Name of the attribute.</param>
        /// <returns>The attribute value, or null if it is not present.</returns>
        private static string GetAttributeValue(XmlNode doc, XmlNamespaceManager nsmgr, string attributeName)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            if (nsmgr == null)
            {
                throw new ArgumentNullException("nsmgr");
            }

            if (string.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentNullException("attributeName");
            }

            string result = null;

            // Only the first matching Attribute and its first AttributeValue are used; later
            // duplicates are ignored.
            var element = doc.SelectSingleNode(string.Format(SPECIFIC_ATTRIBUTE_PATH_FORMAT, attributeName), nsmgr) as XmlElement;

            if (element != null)
            {
                var valueElement = element.SelectSingleNode(ATTRIBUTE_VALUE_PATH, nsmgr) as XmlElement;
                if (valueElement != null)
                {
                    // InnerText joins all text beneath the value element; a missing attribute or
                    // value element leaves the result null.
                    result = valueElement.InnerText;
                }

            }

            return result;
        }

        #endregion
    }
}
