/*
 * Carries the data of an issued token: its owner, principal, validity window, service URL,
 * required token template, and the relying party and issuer it concerns. The constructor checks
 * the two required arguments, stores everything, then caps the expiry to the relying party's
 * MaxTokenLifetime. Validation and serialization must come from a derived type.
 */
using System;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Diagnostics;


namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    public class TokenBase : IToken
    {

        /// <summary>
        /// owner must be non-empty and principal non-null. relyingParty, issuer and the remaining
        /// strings may be null, and a null relying party skips the lifetime cap.
        /// </summary>
        public TokenBase(string owner, IClaimsPrincipal principal, DateTime start, DateTime expiry, string serviceUrl, string reqTokenTemplate, IRelyingParty relyingParty, ITrustedIssuer issuer)
        {
            if (String.IsNullOrEmpty(owner))
            {
                throw new ArgumentNullException("owner");
            }

            if (null == principal)
            {
                throw new ArgumentNullException("principal");
            }

            Owner = owner;
            Principal = principal;
            Expiry = expiry;
            Start = start;
            RelyingParty = relyingParty;
            Issuer = issuer;
            ServiceUrl = serviceUrl;
            RequiredTokenTemplate = reqTokenTemplate;


            if (null != RelyingParty)
            {
                // a token's lifetime can't be longer than the relying party allows.
                TimeSpan lifeTime = expiry - start;
                // Example: start 10:00, expiry 14:00 and a one-hour maximum give a four-hour
                // lifetime, so Expiry becomes 11:00. A lifetime at or under the maximum, or a
                // negative one where expiry precedes start, is kept as given.
                if (lifeTime > RelyingParty.MaxTokenLifetime)
                {
                    Expiry = start + RelyingParty.MaxTokenLifetime;   
                }
            }
        }

        public string Owner 
        {
            get; protected set;
        } 

        public IRelyingParty RelyingParty 
        {
            get; protected set;
        }

        public ITrustedIssuer Issuer 
        {
            get; protected set;
        }

        public  DateTime Expiry 
        {
            get; protected set;
        }

        public DateTime Start 
        {
            get; protected set;
        }

        /// <summary>
        /// Calling this on a TokenBase itself throws NotSupportedException. A derived token type
        /// has to override it and Serialize to be usable.
        /// </summary>
        public virtual bool IsValid()
        {
            throw new NotSupportedException();
        }

        public virtual string Serialize()
        {
            throw new NotSupportedException();
        }

        public IClaimsPrincipal Principal
        {
            get; protected set;
        }

        public string ServiceUrl { get; protected set; }
        public string RequiredTokenTemplate { get; protected set; }
    }
}
