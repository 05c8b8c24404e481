/*
 * MachineControlDtd holds the machine-control error ids and the 1.0 version passed to the
 * marshaller. MachineControlProtocolTransaction is the base for machine-control transactions. Its
 * constructor takes every connection value from the MPSService's ConnectionConfig and gives the
 * base both a plain and an integrated extension path. It blocks the one-argument send overload, so
 * subclasses must send with an AccessToken. It also extends error info with the protocol's
 * ErrorValue element.
 */
using System;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.xml.rt;

namespace com.obrotro.wing.core.xmlclient.transactions.machinecontrol
{
    public class MachineControlDtd
    {
        /// <summary>
        /// Compared with a reply's ErrorId; MachinePowerOffTransaction checks timed_out and
        /// in_maintenance_mode to add message arguments.
        /// </summary>
        public const string ErrorId_access_denied = "access-denied";
        public const string ErrorId_in_maintenance_mode = "in-maintenance-mode";
        public const string ErrorId_no_machine = "no-machine";
        public const string ErrorId_not_found = "not-found";
        public const string ErrorId_not_permitted = "not-permitted";
        public const string ErrorId_not_supported = "not-supported";
        public const string ErrorId_operation_in_progress = "operation-in-progress";
        public const string ErrorId_timed_out = "timed-out";

        public static readonly int currentVersionMajor = 1;
        public static readonly int currentVersionMinor = 0;
    }
    public abstract class MachineControlProtocolTransaction : ParsedTransaction
    {
        protected static readonly string EXTENSION_NAME = "ctxmcp.dll";
        /// <summary>
        /// Resolves to "/scripts/ctxmcp.dll"; the integrated path below resolves to
        /// "/scripts/CtxIntegrated/ctxmcp.dll".
        /// </summary>
        public static readonly string EXTENSION_PATH = "/scripts/" + EXTENSION_NAME;
        protected static readonly string INTEGRATED_EXTENSION_PATH = "/scripts/CtxIntegrated/" + EXTENSION_NAME;

        /// <summary>
        /// Kept so subclasses can reuse the service after construction, for example for capability
        /// discovery in MachinePowerOffTransaction.
        /// </summary>
        protected MPSService MPSService {get;private set;}

        private const string ERROR_VALUE = "ErrorValue";

        protected MachineControlProtocolTransaction(
            IOConfig ioConfig,
            MPSService mpsService)
            : base(
                ioConfig,
                mpsService.ConnectionConfig.Transport.ToString(),
                mpsService.ConnectionConfig.Address.Host,
                mpsService.ConnectionConfig.Address.Port,
                EXTENSION_PATH,
                INTEGRATED_EXTENSION_PATH,

                mpsService.ConnectionConfig.Address.Host,
                mpsService.ConnectionConfig.SSLRelayPort,
                mpsService.ConnectionConfig.ScopeGuid,
                mpsService.ConnectionConfig.ServiceUrl,
                mpsService.ConnectionConfig.XMLValidationEnabled,
                mpsService.ConnectionConfig.XMLValidationSecret)
        {
            // Assigned only after the base constructor, which has already read mpsService and
            // would throw on null there.
            MPSService = mpsService;
        }

        protected override XmlMarshall getProtocolMarshaller()
        {
            return new MachineControlProtocol.MachineControlProtocolMarshaller(MachineControlDtd.currentVersionMajor, MachineControlDtd.currentVersionMinor);
        }

        /// <summary>
        /// Always throws, so any subclass call without a token fails at once.
        /// </summary>
        protected override XmlMessage[] sendAndReceiveXmlMessage(XmlMessage request)
        {
            throw new NotSupportedException(@"Machine Control Protocol transactions must use sendAndReceiveXmlMessage(XmlMessage, AccessToken) in order to support integrated authentication to the XML service.");
        }

        protected override XmlServiceErrorInfo createErrorInfoFromResponse(XmlMessage response)
        {
            XmlServiceErrorInfo errorInfo = base.createErrorInfoFromResponse((response));

            // ERROR_VALUE names the reply field; its type and value are copied only when it is a
            // TErrorValue, otherwise the base info is returned unchanged.
            var errorValue = response.getObjectField(ERROR_VALUE);
            if (errorValue is MachineControlProtocol.TErrorValue)
            {
                var errorField = (MachineControlProtocol.TErrorValue)errorValue;
                errorInfo.InternalErrorType = errorField.type;
                errorInfo.InternalErrorValue = errorField.ErrorValue;
            }
            return errorInfo;
        }
    }
}
