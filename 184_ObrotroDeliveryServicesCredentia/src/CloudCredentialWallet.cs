using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.CredentialWallet.Contract;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.CloudServices.Ticketing.Api;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.CredentialWallet.Cloud
{
    /// <summary>
    /// Implementation of ICredentialWallet<code>Index</code> backed by calls to
    /// <see cref="ITicketingClient"/> API.
    /// </summary>
    public class CloudCredentialWallet : ICredentialWallet
    {
        /// <summary>
        /// Data item name for encrypted user password.
        /// </summary>
        public const string ItemName = "WalletItem";

        private ITicketingClient Client { get; }

        private string CustomerId { get; }

        /// <summary>
        /// Initializes new instance of the <see cref="CloudCredentialWallet"/>.
        /// </summary>
        /// <param name="settings">
        /// <see cref="ICloudCustomer"/> instance to obtain cloud credentials from.
        /// </param>
        public CloudCredentialWallet(ICloudCustomer settings, ITicketingClient ticketingClient)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // A blank customer id would address every ticket call to no customer, so it is
            // rejected up front rather than on first use.
            if (string.IsNullOrWhiteSpace(settings.ObrotroCloudCustomerId))
            {
                throw new ArgumentOutOfRangeException(nameof(settings), "ObrotroCloudCustomerId is empty");
            }

            // The client is not null-checked here; a null client surfaces only when Store, the
            // indexer or Delete first calls it, and is then wrapped like any other failure.
            this.Client = ticketingClient;
            this.CustomerId = settings.ObrotroCloudCustomerId;
        }

        /// <summary>
        /// Adds new entry in the wallet.
        /// </summary>
        /// <param name="encryptedPassword">
        /// Encrypted password to be stored in the wallet.
        /// </param>
        /// <param name="lifetime">
        /// The lifetime for entry with <code>encryptedPassword</code>. After the entry lifetime
        /// has elapsed, and entry is considered as expired, and subsequent attempt to retrieve
        /// the entry with <see cref="ICredentialWallet.this"/> are expected to throw<code>KeyNotFoundException</code>.
        /// </param>
        /// <returns>
        /// The record added to the wallet.
        /// </returns>
        public WalletRecord Store(byte[] encryptedPassword, TimeSpan lifetime)
        {
            try
            {
                // A fresh Index per call; its inner bytes, encoded as websafe base64, become the
                // ticket id, so the same encoding must be used again to read or delete it.
                var index = new Index();

                var cloudToken = AsyncHelper.RunSync(() =>
                    this.Client.AddTicketAsync(this.CustomerId, new AddTicketModel
                    {
                        Id = index.InnerIndex.ToWebsafeBase64(true),
                        Type = TicketType.Secret,
                        Lifetime = (int)lifetime.TotalSeconds,
                        DataItems = new[]
                        {
                            new TicketDataItemModel {Name = ItemName, Value = encryptedPassword.ToWebsafeBase64(true)}
                        }
                    }));

                CloudWalletTracer.Tracer.WriteVerbose(
                    "[CloudCredentialWallet.Store] Add: {0} with a value of {1} bytes that expires at: {2}",
                    cloudToken.Id, encryptedPassword?.Length ?? 0, cloudToken.ExpirationTime);

                // The expiry comes from the service's reply, not from now plus lifetime, so it
                // reflects the service's clock and rounding.
                return new WalletRecord(new Entry(cloudToken.ExpirationTime, encryptedPassword), index);
            }
            catch (AggregateException aex)
            {
                CloudWalletTracer.Tracer.WriteError(
                    "[CloudCredentialWallet.Store] Error adding item: {0}", aex);

                // Flatten unwraps nested AggregateExceptions so the message rethrown is the first
                // real cause rather than the generic aggregate text.
                var ex = aex.Flatten().InnerException;
                throw new Exception(ex.Message, ex);
            }
            catch (Exception ex)
            {
                CloudWalletTracer.Tracer.WriteError("[CloudCredentialWallet.Store] Error adding item: {0}", ex);
                // Callers always see a plain Exception from Store, with the original kept as
                // InnerException.
                throw new Exception(ex.InnerException?.Message ?? ex.Message, ex);
            }
        }

        /// <summary>
        /// Gets an <see cref="Entry"/> from the wallet.
        /// </summary>
        /// <param name="index">
        /// The index of the entry in the wallet.
        /// </param>
        /// <returns>
        /// An <see cref="Entry"/> object with the encrypted password.
        /// </returns>
        /// <exception cref="KeyNotFoundException">
        ///Thrown if the entry is not found or has timed out.
        /// </exception>
        public Entry this[Index index]
        {
            get
            {
                if (index == null)
                {
                    throw new ArgumentNullException(nameof(index));
                }

                try
                {
                    var cloudIndex = index.InnerIndex.ToWebsafeBase64(true);

                    CloudWalletTracer.Tracer.WriteVerbose("[CloudCredentialWallet.Get] Attempt to get item: {0}", cloudIndex);

                    var ticket = AsyncHelper.RunSync(() => this.Client.GetTicketAsync(this.CustomerId, cloudIndex));

                    // A missing ticket or one without data items is treated the same as an expired
                    // entry.
                    if (ticket?.DataItems == null)
                    {
                        CloudWalletTracer.Tracer.WriteError(
                            "[CloudCredentialWallet.Get] Failed to obtain item: {0}", cloudIndex);

                        throw new KeyNotFoundException();
                    }

                    // Match on the exact item name, case-sensitive; other data items on the ticket
                    // are ignored.
                    var dataItem = ticket.DataItems.FirstOrDefault(d => d.Name.Equals(ItemName));

                    // An empty or whitespace value counts as not found, so an empty encrypted
                    // password cannot be read back.
                    if (string.IsNullOrWhiteSpace(dataItem?.Value))
                    {
                        CloudWalletTracer.Tracer.WriteError(
                            "[CloudCredentialWallet.Get] Failed to obtain the value for item: {0}", cloudIndex);

                        throw new KeyNotFoundException();
                    }

                    byte[] value = dataItem.Value.FromWebsafeBase64();
                    CloudWalletTracer.Tracer.WriteVerbose(
                        "[CloudCredentialWallet.Get] Got: {0} with a value of {1} bytes that expires at: {2}",
                        cloudIndex, value?.Length ?? 0, ticket.ExpirationTime);
                    return new Entry(ticket.ExpirationTime, value);
                }
                catch (AggregateException aex)
                {
                    CloudWalletTracer.Tracer.WriteError(
                        "[CloudCredentialWallet] Error obtaining item: {0} was {1}",
                        index.InnerIndex.ToWebsafeBase64(true),
                        aex);

                    var ex = aex.Flatten().InnerException;
                    // Every failure from the indexer, including network errors, is reported as
                    // KeyNotFoundException, so callers cannot tell a missing entry from an
                    // unreachable service.
                    throw new KeyNotFoundException(ex.Message, ex);
                }
                catch (Exception ex)
                {
                    CloudWalletTracer.Tracer.WriteError(
                        "[CloudCredentialWallet] Error obtaining item: {0} was {1}",
                        index.InnerIndex.ToWebsafeBase64(true),
                        ex);

                    throw new KeyNotFoundException(ex.InnerException?.Message ?? ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Deletes an existing entry pointed out by index.
        /// </summary>
        /// <param name="index">
        /// The index of the entry to be deleted.
        /// </param>
        public void Delete(Index index)
        {
            // Deleting a null index is a logged no-op rather than an error.
            if (index == null)
            {
                CloudWalletTracer.Tracer.WriteVerbose(
                        "[CloudCredentialWallet] Attempted to delete a null item");
                return;
            }
            try
            {
                var cloudIndex = index.InnerIndex.ToWebsafeBase64(true);

                CloudWalletTracer.Tracer.WriteVerbose("[CloudCredentialWallet] Delete item: {0}", cloudIndex);

                AsyncHelper.RunSync(() => this.Client.RemoveTicketAsync(this.CustomerId, cloudIndex));
            }
            catch (Exception ex)
            {
                CloudWalletTracer.Tracer.WriteError(
                        "[CloudCredentialWallet] Error deleting item: {0} was {1}",
                        index.InnerIndex.ToWebsafeBase64(true),
                        ex);
            }
        }
    }
}
