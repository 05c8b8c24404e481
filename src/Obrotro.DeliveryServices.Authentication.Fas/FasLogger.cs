// The suite's own FAS client helpers: writes failed calls to a FAS server to the delivery services log.
using System;
using System.ServiceModel;
using Obrotro.Authentication.UserCredentialServices;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.Authentication.Fas
{
    public static class FasLogger
    {
        public static void LogFederatedAuthenticationServerFault(string operation, FederatedAuthenticationServer server, FaultException<FederatedAuthenticationServerFault> fault)
        {
            Logger.DefaultLogMessage(string.Format("The Federated Authentication Service {0} failed the {1} call: {2}", server, operation, fault.Detail), MessageType.Error);
        }

        public static void LogGeneralException(string operation, FederatedAuthenticationServer server, Exception exception)
        {
            Logger.DefaultLogMessage(string.Format("An error occurred calling {1} on the Federated Authentication Service {0}: {2}", server, operation, exception), MessageType.Error);
        }
    }
}
