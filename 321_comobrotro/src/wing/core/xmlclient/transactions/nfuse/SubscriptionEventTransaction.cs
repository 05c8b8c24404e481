/*
 * Sends one subscription action for a single application, named by InName, and exposes the
 * service's reply through read-only properties. The caller must set AccessToken, InName and a
 * SubscriptionAction that the parser can format. Locale and UserQuestionResponse are optional.
 * Only the synchronous transact method is overridden here. The reply holds the subscription ID and
 * status, and may also return a workflow question and its URL for the caller to show.
 */
namespace com.obrotro.wing.core.xmlclient.transactions.nfuse {
    using com.obrotro.authentication.tokens;
    using com.obrotro.wing.core.mpssource;
    using com.obrotro.wing.types;
    using NFuseProtocol;
    using System;
    using com.obrotro.wing.core.xmlclient.types;
    using com.obrotro.wing.core.xmlclient.util;

    public class SubscriptionEventTransaction : NFuseProtocolTransaction {
        public SubscriptionEventTransaction(IOConfig ioConfig, MPSService mpsService)
            : base(ioConfig, mpsService) {
        }

        public AccessToken AccessToken { private get; set; }
        public String InName { private get; set; }
        public SubscriptionAction SubscriptionAction { private get; set; }
        public String UserQuestionResponse { private get; set; }
        public String Locale { private get; set; }

        public String SubscriptionId { get; private set; }
        public String SubscriptionStatus { get; private set; }
        public String SubscriptionStatusMessage { get; private set; }
        public String WorkflowQuestion { get; private set; }
        public String WorkflowQuestionUrl { get; private set; }

        public override void TransactImpl() {
            // The integrated-auth check runs before BuildRequest's validation, so it sees the
            // token even when the token is null.
            CheckIntegratedAuthCapability(AccessToken);
            TRequestSubscriptionEvent request = BuildRequest();
            TResponseSubscriptionEvent response = SendAndReceiveSingleNFuseMessage<TRequestSubscriptionEvent, TResponseSubscriptionEvent>(request, AccessToken);
            ParseResponse(response);
        }

        private TRequestSubscriptionEvent BuildRequest() {
            // Each missing input throws the same InternalException before anything is sent.
            if (AccessToken == null) {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }

            if (String.IsNullOrEmpty(InName)) {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }

            var subscriptionActionParser = new SubscriptionActionParser();
            // A null or empty formatted action means the enum value has no protocol string, and it
            // is rejected.
            String subscriptionAction = subscriptionActionParser.Format(SubscriptionAction);
            if (String.IsNullOrEmpty(subscriptionAction)) {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }

            var req = new TRequestSubscriptionEvent {
                InName = InName,
                Locale = Locale,
                SubscribeAction = subscriptionAction,
                UserQuestionResponse = UserQuestionResponse,
                Credentials = BuildCredentials(AccessToken)
            };
            return req;
        }

        private void ParseResponse(TResponseSubscriptionEvent response) {
            // Only ErrorId is checked here; MPSError is not. If handleResponseError returns, the
            // reply fields are still copied.
            if (response.ErrorId != null) {
                handleResponseError(response);
            }

            SubscriptionId = response.SubscriptionId;
            SubscriptionStatus = response.SubscriptionStatus;
            SubscriptionStatusMessage = response.SubscriptionStatusMessage;
            WorkflowQuestion = response.WorkflowQuestion;
            WorkflowQuestionUrl = response.WorkflowQuestionURL;
        }
    }
}
