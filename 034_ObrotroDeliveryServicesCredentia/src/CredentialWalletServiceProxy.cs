/*
 * Forwards each credential wallet call unchanged to the WCF channel that ClientBase builds for
 * ICredentialWalletService and returns the service's reply, so every call is a remote round trip.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Obrotro.DeliveryServices.CredentialWallet.Contract;

namespace Obrotro.DeliveryServices.CredentialWallet.ClientProxy
{
    public class CredentialWalletServiceProxy : ClientBase<ICredentialWalletService>, ICredentialWalletService
    {
        /// <summary>
        /// With no arguments, ClientBase reads the endpoint and binding from application
        /// configuration.
        /// </summary>
        public CredentialWalletServiceProxy()
        {
        }

        public CredentialWalletServiceProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        /// <summary>
        /// The bytes and lifetime pass through untouched; this proxy does no encryption itself.
        /// </summary>
        public virtual WalletRecord Store(byte[] encryptedPassword, TimeSpan suggestedLifetime)
        {
            return Channel.Store(encryptedPassword, suggestedLifetime);
        }

        public virtual WalletRecord Retrieve(byte[] index)
        {
            return Channel.Retrieve(index);
        }

        public virtual void Delete(byte[] index)
        {
            Channel.Delete(index);
        }

        public virtual long NumberOfEntries()
        {
            return Channel.NumberOfEntries();
        }
    }
}
