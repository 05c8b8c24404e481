/*
 * Builds STA ticket requests for a cloud ticketing service and leaves the actual sending to
 * subclasses. Each instance is bound at creation to one zone, user, optional product and
 * restricted PoPs value and an optional lifetime. GetTicket merges per-launch STATicketData with
 * those values into an AddTicketModel with a random hex id and passes it to GetTicketInternal. It
 * then formats the returned id into the ticket string handed back to the caller.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.CloudGatewayService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Obrotro.CloudServices.Ticketing.Api;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.GatewayIdentification;
    using static Obrotro.DeliveryServices.Security.Cryptography.Algorithms;

    using com.obrotro.wing.config;
    using com.obrotro.wing.core;
    using com.obrotro.wing.types;

    public abstract class CloudStaClient : IStaClient
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// Names of the data items stored with each ticket.
        /// </summary>
        private const string ValuenameIcaAddress = "ICAAddress";
        private const string ValuenameCgpAddress = "CGPAddress";
        private const string ValuenameSslrelayAddress = "SSLRelayAddress";
        private const string ValuenameRefreshable = "Refreshable";
        private const string ValuenameZone = "Zone";
        private const string ValuenameUser = "User";
        private const string ValuenameRendezvousEnabled = "RendezvousEnabled";
        private const string ValuenameProduct = "Product";
        private const string ValuenameRestrictPoPs = "RestrictPOPs";
        private const string StaTicketTagVersion4 = "CtxSta-v4";
        private const string StaName = "CWSSTA";
        
        /// <summary>
        /// Protected so subclasses send requests through the same client and customer id.
        /// </summary>
        protected readonly ITicketingClient client;
        protected readonly string customerId;

        private readonly STAGroup staGroup;
        private readonly string zoneId;
        private readonly string user;
        private readonly TimeSpan? ticketLifetime;
        private readonly string product;
        private readonly string restrictPoPs;

        protected abstract AddTicketResultModel GetTicketInternal(AddTicketModel addTicketModel);

        /// <summary>
        /// Product and restrictPoPs stay null with this constructor, so their ticket items are left
        /// out.
        /// </summary>
        protected CloudStaClient(
            STAGroup staGroup,
            ITicketingClient client,
            string customerId,
            string zoneId,
            string user,
            TimeSpan? ticketLifetime = null)
        {
            this.STAGroup = staGroup;
            this.client = client;
            this.customerId = customerId;
            this.zoneId = zoneId;
            this.user = user;
            this.ticketLifetime = ticketLifetime;
        }

        protected CloudStaClient(
            STAGroup staGroup,
            ITicketingClient client,
            string customerId,
            string zoneId,
            string user,
            string product,
            string restrictPoPs,
            TimeSpan? ticketLifetime = null)
            : this(staGroup, client, customerId, zoneId, user, ticketLifetime)
        {
            this.product = product;
            this.restrictPoPs = restrictPoPs;
        }

        /// <summary>
        /// Set only in the constructor; CloudGatewayServiceAdaptor.UsesCwcSta inspects its URLs.
        /// </summary>
        public STAGroup STAGroup { get; private set; }
        
        public ServiceAddressTicket GetTicket(STATicketData ticketData)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("[NGCS] Get STA Ticket zone:{0}", this.zoneId);
            }

            var addTicketModel = this.CreateTicketParameters(ticketData);
            AddTicketResultModel result;
            try
            {
                // Failures are traced and rethrown unchanged, so callers see the original
                // exception.
                result = this.GetTicketInternal(addTicketModel);
            }
            catch (Exception e)
            {
                Tracer.WriteError("[NGCS] Failed to create ticket in cloud STA service: {0}", e);
                throw;
            }

            // Ticket string is a fixed prefix and StaName followed by the id the service returned.
            string staTicket = $";40;{StaName};{result.Id}";
            Tracer.WriteVerbose("[NGCS] Successfully created ticket: {0}", staTicket);
            return new ServiceAddressTicket(staTicket);
        }

        /// <summary>
        /// ICAAddress and Refreshable are always present, so ticketData.IcaServerAddress must not
        /// be null; every other item is added only when its input is present.
        /// </summary>
        private AddTicketModel CreateTicketParameters(STATicketData ticketData)
        {
            Dictionary<string, string> dataItems = new Dictionary<string, string>
            {
                { ValuenameIcaAddress, ticketData.IcaServerAddress.Address },
                { ValuenameRefreshable, "false" },
            };
            
            if (ticketData.CgpServerAddress != null && ticketData.CgpIcaServerAddress != null)
            {
                // Both addresses are joined with a colon; for example, addresses a and b give a:b.
                dataItems[ValuenameCgpAddress] = ticketData.CgpServerAddress.Address + ":" + ticketData.CgpIcaServerAddress.Address;
            }

            if (ticketData.SslRelayAddress != null)
            {
                dataItems[ValuenameSslrelayAddress] = ticketData.SslRelayAddress.Address;
            }

            // Zone needs only to be non-null, so an empty zone is still sent, while User below
            // requires a non-empty value.
            if (this.zoneId != null)
            {
                dataItems[ValuenameZone] = this.zoneId;
            }

            if (ticketData.RendezvousEnabled.HasValue)
            {
                // The nullable bool's ToString gives True or False.
                dataItems[ValuenameRendezvousEnabled] = ticketData.RendezvousEnabled.ToString();
            }

            if (!string.IsNullOrEmpty(this.user))
            {
                dataItems[ValuenameUser] = this.user;
            }

            if (this.product != null)
            {
                dataItems[ValuenameProduct] = this.product;
            }

            if (this.restrictPoPs != null)
            {
                dataItems[ValuenameRestrictPoPs] = this.restrictPoPs;
            }

            var model = new AddTicketModel
            {
                Id = this.ToHex(RandomNumberGenerator.GetRandomBytes(16, false)),
                Tag = StaTicketTagVersion4,
                DataItems = dataItems.Select(
                    entry => new TicketDataItemModel
                    {
                        Name = entry.Key,
                        Value = entry.Value,
                    }).ToList(),
                IsRefreshable = false,
                Type = TicketType.Sta,
            };

            if (this.ticketLifetime != null)
            {
                // The cast drops fractional seconds; for example, 90.7 seconds becomes 90.
                model.Lifetime = (int)this.ticketLifetime.Value.TotalSeconds;
            }

            return model;
        }

        /// <summary>
        /// Two uppercase hex digits per byte, for example 10 becomes 0A; null input returns null.
        /// </summary>
        private string ToHex(byte[] data)
        {
            if (data == null)
            {
                return null;
            }

            var builder = new StringBuilder(data.Length * 2);
            foreach (var item in data)
            {
                builder.Append(item.ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
            }

            return builder.ToString();
        }
    }
}
