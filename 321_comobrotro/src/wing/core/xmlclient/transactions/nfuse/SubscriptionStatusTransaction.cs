/*
 * Asks an NFuse service for the subscription status of applications and collects one
 * SubscriptionState per named entry in the reply. The caller sets AccessToken and, optionally,
 * InName, SubscriptionId and Locale before transacting. The request is built without validating
 * any of them. Results are appended to SubscriptionStates, which starts empty in the constructor
 * and is never cleared.
 */
namespace com.obrotro.wing.core.xmlclient.transactions.nfuse {
    using System.Collections.Generic;
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing.core.mpssource;
    using com.obrotro.wing.types;
    using NFuseProtocol;
    using System;
    using com.obrotro.wing.core.xmlclient.util;

    /// <summary>
    /// Holds one application's status and status message as returned by the service, and cannot be
    /// changed after construction.
    /// </summary>
    public class SubscriptionState {
        public SubscriptionState(string inName,
                                 string status,
                                 string statusMessage) {
            InName = inName;
            Status = status;
            StatusMessage = statusMessage;
        }

        public string InName { get; private set; }
        public string Status { get; private set; }
        public string StatusMessage { get; private set; }
    }

    public class SubscriptionStatusTransaction : NFuseProtocolTransaction {
        public SubscriptionStatusTransaction(IOConfig ioConfig, MPSService mpsService)
            : base(ioConfig, mpsService) {
            SubscriptionStates = new List<SubscriptionState>();
        }

        public AccessToken AccessToken { private get; set; }
        public String InName { private get; set; }
        public String SubscriptionId { private get; set; }
        public String Locale { private get; set; }

        public List<SubscriptionState> SubscriptionStates { get; private set; }

        public override void TransactImpl() {
            CheckIntegratedAuthCapability(AccessToken);
            TRequestSubscriptionStatus request = BuildRequest();
            TResponseSubscriptionStatus response = SendAndReceiveSingleNFuseMessage<TRequestSubscriptionStatus, TResponseSubscriptionStatus>(request, AccessToken);
            ParseResponse(response);
        }

        /// <summary>
        /// Unlike the event transaction, this performs no checks, so null inputs go into the
        /// request as they are.
        /// </summary>
        private TRequestSubscriptionStatus BuildRequest() {
            var req = new TRequestSubscriptionStatus {
                InName = InName,
                SubscriptionId = SubscriptionId,
                Credentials = BuildCredentials(AccessToken),
                Locale = Locale
            };
            return req;
        }

        private void ParseResponse(TResponseSubscriptionStatus response) {
            // Only ErrorId triggers error handling. If handleResponseError returns, the status
            // entries are still read.
            if (response.ErrorId != null) {
                handleResponseError(response);
            }

            if (response.Status != null) {
                foreach (var status in response.Status) {
                    var inName = status.InName;
                    // Entries with a null or empty InName are skipped, so the list can be shorter
                    // than the reply.
                    if (!String.IsNullOrEmpty(inName)) {
                        SubscriptionStates.Add(new SubscriptionState(inName, status.SubscriptionStatus, status.SubscriptionStatusMessage));
                    }                    
                }
            }
        }
    }
}
