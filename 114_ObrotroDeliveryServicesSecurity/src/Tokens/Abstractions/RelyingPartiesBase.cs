/*
 * Holds a token service's relying parties keyed by id, together with the certificate used to sign
 * for them and the default and maximum token lifetimes for the whole collection. The class is
 * itself a dictionary. Entries are either copied in by the overloads that take an existing
 * dictionary or added later with Add, as TokenServiceFactoryBase does. The two pairs of
 * constructors differ only in whether they store one signing certificate or a list of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    public class RelyingPartiesBase : Dictionary<string, IRelyingParty>, IRelyingParties
    {

        /// <summary>
        /// Sets only SigningCertificate. SigningCertificates stays null, because a get-only
        /// property can be assigned only in a constructor.
        /// </summary>
        public RelyingPartiesBase(X509Certificate2 signing, TimeSpan defaultLifetime, TimeSpan maxLifetime) 
        {
            SigningCertificate = signing;
            DefaultTokenLifetime = defaultLifetime;
            MaxTokenLifetime = maxLifetime;
        }

        public RelyingPartiesBase(IDictionary<string, IRelyingParty> relyingParties, X509Certificate2 signing, TimeSpan defaultLifetime, TimeSpan maxLifetime) : base(relyingParties)
        {
            SigningCertificate = signing;
            DefaultTokenLifetime = defaultLifetime;
            MaxTokenLifetime = maxLifetime;
        }

        /// <summary>
        /// Stores the caller's list reference in SigningCertificates and leaves SigningCertificate
        /// null, so later changes the caller makes to that list show through here.
        /// </summary>
        public RelyingPartiesBase(TimeSpan defaultLifetime, TimeSpan maxLifetime, List<X509Certificate2> signing)
        {
            SigningCertificates = signing;
            DefaultTokenLifetime = defaultLifetime;
            MaxTokenLifetime = maxLifetime;
        }

        public RelyingPartiesBase(IDictionary<string, IRelyingParty> relyingParties, TimeSpan defaultLifetime, TimeSpan maxLifetime, List<X509Certificate2> signing) : base(relyingParties)
        {
            SigningCertificates = signing;
            DefaultTokenLifetime = defaultLifetime;
            MaxTokenLifetime = maxLifetime;
        }

        public X509Certificate2 SigningCertificate { get; protected set; }

        public List<X509Certificate2> SigningCertificates { get; } 

        public TimeSpan DefaultTokenLifetime { get; protected set; }

        public TimeSpan MaxTokenLifetime { get; protected set; }
    }
}
