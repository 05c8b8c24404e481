/*
 * The result of one explicit-login step. As a struct it is copied by value, so callers that
 * replace it (ret = ProcessFormResponse(...)) set the AM storage value on the new copy afterwards.
 */
using Obrotro.DeliveryServices.Security.Messages;
using System.Xml;

namespace Obrotro.DeliveryServicesClients.Authentication.Explicit
{
    using Obrotro.DeliveryServices.Security.Messages.Extensions;
    using Obrotro.DeliveryServicesClients.Utilities;

    public struct LoginRet
    {
        public ExplicitState State { get; set; }
        public RequestTokenResponse TokenResponse { get; set; }
        public XmlDocument FormsResponse { get; set; }
        /// <summary>
        /// Set only by the change-credentials helpers when the service answers with a challenge.
        /// </summary>
        public ObneZoChallenge Challenge { get; set; }

        public string FormsResponseType { get; set; }
        public string PostBackUrl { get; set; }
        public string CancelPostBackUrl { get; set; }
        public string AMStorageHeaderValue { get; set; }
    }
}
