/*
 * Accepts a RADE protocol request as an XML string, checks it, sends it to an XML service in the
 * farm named by its routing field, and returns the reply or an error reply as UTF-8 marshalled
 * XML. At construction each farm configuration becomes a ServicePool keyed by farm name, and one
 * IOConfig is shared by all transactions until Dispose. parseRadeRequests chooses the response
 * type from the request type and runs the mandatory-field checks and the injected validator. It
 * then uses ServiceContext to resolve the farm and doGenericRadeTransaction to try services until
 * one answers. Failures are reported by setting ErrorId on the chosen response object.
 */
using static com.obrotro.sslsdk.dotnet.ConnectionModel;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient.transactions.rade;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.xml.rt;
using com.obrotro.wing.core.xmlclient;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.rade;
using com.obrotro.wing.util.serviceselector;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.obrotro.wing.core.xmlclient.util;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using RadeProtocol;
using Private.Logging;


namespace com.obrotro.wing.radeimpl
{
    public class RadeServiceImpl : RadeService, IDisposable
    {
        private static readonly Encoding utf8Encoding = new UTF8Encoding(false);//specify not to emit BOM when writing out a stream

        /// <summary>
        /// These lists name the fields that must be non-null for each request type. Request types
        /// without a list have every declared field checked instead.
        /// </summary>
        private static readonly string[] MANDATORY_REQUESTAPPSTARTFAILED_ELEMENTS = { ELEMENT_ROUTING, ELEMENT_SESSIONID,
        ELEMENT_CLIENTID, ELEMENT_CLIENTNAME, ELEMENT_REASON };

        private static readonly string[] MANDATORY_REQUESTPRELAUNCHERROR_ELEMENTS = { ELEMENT_ROUTING, ELEMENT_CLIENTNAME,
        ELEMENT_REASON };

        private static readonly string[] MANDATORY_REQUESTRESETSESSION_ELEMENTS = { ELEMENT_ROUTING,
        ELEMENT_SESSIONID, ELEMENT_CLIENTID, ELEMENT_CLIENTNAME, ELEMENT_APPINFO, ELEMENT_LICENSETYPE };

        /// <summary>
        /// Applied to the nested AppInfo and UserId messages, and only once the outer fields have
        /// passed.
        /// </summary>
        private static readonly string[] MANDATORY_APPINFO_ELEMENTS = { ELEMENT_INNAME, ELEMENT_FNAME, ELEMENT_SERVERADDRESS };
        private static readonly string[] MANDATORY_USERID_ELEMENTS = { ELEMENT_USERNAME };

        /// <summary>
        /// Contexts for recognizing RADE Error Codes.
        /// Errors that do not fall in these categories are considered XML service fault.
        /// </summary>
        private const string NO_ROUTE_ERROR = "no-route", //wrong routing parameters
       PARSE_ERROR = "parse-error", //malformed XML input message
       SERVICE_UNAVAILABLE_ERROR = "service-unavailable"; //specific case related to IMA operations

        /// <summary>
        /// A routing entry whose text before the first colon equals this value names the target
        /// farm; see getFarmNameToConnect.
        /// </summary>
        private const string WI_FARM_NAME = "WIFarm";

        /// <summary>
        ///  Constants variable names
        /// </summary>

        private const string ELEMENT_ROUTING = "Routing";
        private const string ELEMENT_TICKET = "Ticket";
        private const string ELEMENT_SESSIONID = "SessionId";
        private const string ELEMENT_CLIENTID = "ClientId";
        private const string ELEMENT_CLIENTNAME = "ClientName";
        private const string ELEMENT_APPINFO = "AppInfo";
        private const string ELEMENT_USERID = "UserId";
        private const string ELEMENT_REASON = "Reason";
        private const string ELEMENT_INNAME = "InName";
        private const string ELEMENT_FNAME = "FName";
        private const string ELEMENT_SERVERADDRESS = "ServerAddress";
        private const string ELEMENT_USERNAME = "UserName";
        private const string ELEMENT_LICENSETYPE = "LicenseType";

        /// <summary>
        /// Shared by every transaction this instance runs; Dispose releases it and sets it to null.
        /// </summary>
        private IOConfig ioConfig;
        // Validator for messages and values.
        private readonly XmlMessageValidator extraValidator;

        /// <summary>
        /// The null-conditional access means a null config reaches the main constructor as a null
        /// globalConfig and is reported by its ArgumentNullException.
        /// </summary>
        public RadeServiceImpl(StaticEnvironmentAdaptor env, Configuration config,
            XmlMessageValidator messageValidator) : this(env, config?.GlobalConfig, config?.MPSFarmConfigs, messageValidator)
        {
        }

        /// <summary>
        /// Maps farm name to its pool of XML services. It is filled only in the constructor and
        /// read on each request. A later farm with the same name replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<string, ServicePool<MPSService>> servicePoolTable = new Dictionary<string, ServicePool<MPSService>>();

        public RadeServiceImpl(StaticEnvironmentAdaptor env, GlobalConfiguration globalConfig, List<MPSFarmConfig> farmConfigs,
            XmlMessageValidator messageValidator)
        {
            if (env == null)
            {
                throw new ArgumentNullException("env");
            }
            if (globalConfig == null)
            {
                throw new ArgumentNullException("globalConfig");
            }
            if (farmConfigs == null)
            {
                throw new ArgumentNullException("farmConfigs");
            }
            // The message validator.
            if (messageValidator == null)
            {
                throw new ArgumentNullException("messageValidator");
            }
            // An empty farm list is treated as a configuration error, since no request could be
            // routed anywhere.
            if (farmConfigs.Count == 0)
            {
                throw new com.obrotro.wi.config.ConfigurationException(RadeLocaliser.GetNoFarmsConfiguredMessage());
            }
            ioConfig = new IOConfig(globalConfig, env);
            foreach (var mpsFarmConfig in farmConfigs)
            {
                generateServicePoolTable(mpsFarmConfig);
            }

            extraValidator = messageValidator;
        }

        /// <summary>
        /// Builds one MPSServiceImpl per connection and wraps them in a pool that uses the farm's
        /// two bypass durations for failed servers. A farm with null Connections gets no entry, so
        /// requests routed to it get the no-route error. An ArgumentException raised while the pool
        /// is built becomes a ConfigurationException naming the farm.
        /// </summary>
        private void generateServicePoolTable(MPSFarmConfig mpsFarmConfig)
        {
            try
            {
                if (mpsFarmConfig.Connections != null)
                {
                    IEnumerable<MPSService> services = mpsFarmConfig.Connections.Select((c) =>
                    {
                        return new MPSServiceImpl(c);
                    }).Cast<MPSService>();
                    // UseLoadBalancing selects the LoadBalancer selector; otherwise the Failover
                    // selector is used.
                    ServiceSelectorType loadBalancingType = mpsFarmConfig.UseLoadBalancing ? ServiceSelectorType.LoadBalancer : ServiceSelectorType.Failover;
                    var servicePool = new ServicePool<MPSService>(loadBalancingType, services,
                        mpsFarmConfig.FailedServerBypassDuration, mpsFarmConfig.AllFailedBypassDuration);
                    servicePoolTable[mpsFarmConfig.Name] = servicePool;
                }
            }
            catch (ArgumentException)
            {
                throw new com.obrotro.wi.config.ConfigurationException(RadeLocaliser.GetInvalidFarmConfigMessage(mpsFarmConfig.Name));
            }
        }

        /// <summary>
        /// Every outcome handled here returns XML. Unknown request types, missing fields and
        /// validator rejections all give a parse-error reply. A bad or unknown farm gives no-route,
        /// and exhausted or failing services give service-unavailable. Exceptions other than
        /// RadeException, including those thrown while parsing the input, reach the caller.
        /// </summary>
        public String parseRadeRequests(String xml)
        {
            var message = unmarshallRadeProtocol(xml);
            XmlMessage responseMessage = null;
            string validError = null;
            // Each branch pairs the request with its matching response type, so an error reply
            // always has the type that answers the request.
            if (message is TRequestAppClosed)
            {
                // Type TResponseAppClosed is same with type TRequestAppClosed
                responseMessage = new TResponseAppClosed();
                validError = validateFieldsAvailable(message);
            }
            else if (message is TRequestAppStarted)
            {
                // Type TResponseAppStarted is same with type TRequestAppStarted
                responseMessage = new TResponseAppStarted();
                validError = validateFieldsAvailable(message);
            }
            else if (message is TRequestAppStartFailed)
            {
                // Type TResponseAppStartFailed is same with type TRequestAppStartFailed
                responseMessage = new TResponseAppStartFailed();
                // The ?? runs the nested AppInfo check only when all the listed outer fields are
                // present.
                validError = validateFieldsAvailable(message, MANDATORY_REQUESTAPPSTARTFAILED_ELEMENTS) ?? partValidateAppId(message);
            }
            else if (message is TRequestPreLaunchError)
            {
                // Type TRequestPreLaunchErrorResponse is same with type TRequestPreLaunchError
                responseMessage = new TResponsePreLaunchError();
                validError = validateFieldsAvailable(message, MANDATORY_REQUESTPRELAUNCHERROR_ELEMENTS) ?? partValidateAppId(message);
            }
            else if (message is TRequestLicense)
            {
                responseMessage = new TResponseLicense();
                validError = validateFieldsAvailable(message);
            }
            else if (message is TRequestNewHost)
            {
                responseMessage = new TResponseNewHost();
                validError = validateFieldsAvailable(message);
            }
            else if (message is TRequestKeepAlive)
            {
                responseMessage = new TResponseKeepAlive();
                validError = validateFieldsAvailable(message);
            }
            else if (message is TRequestRenewLicense)
            {
                responseMessage = new TResponseRenewLicense();
                validError = validateFieldsAvailable(message);
            }
            else if (message is TRequestResetSession)
            {
                responseMessage = new TResponseResetSession();
                validError = validateFieldsAvailable(message, MANDATORY_REQUESTRESETSESSION_ELEMENTS) ?? partValidateUserId(message);
            }
            else
            {
                // An unrecognised message gets a generic error response without any validation or
                // routing.
                responseMessage = new TResponseError();
                return generateSpecificResponseError(responseMessage, PARSE_ERROR);
            }

            // Check for mandatory elements.
            if (validError != null)
            {
                return generateSpecificResponseError(responseMessage, PARSE_ERROR);
            }

            // Check contents.
            if (!extraValidator.isValid(message))
            {
                return generateSpecificResponseError(responseMessage, PARSE_ERROR);
            }

            /* find out the routing element so that we know which farm the RADE request needs to route to */
            try
            {
                // Built inside the try because a missing or non-string Routing field surfaces as a
                // RadeException carrying parse-error.
                ServiceContext serviceContext = new ServiceContext(message);
                responseMessage = doGenericRadeTransaction(message, serviceContext);
            }
            catch (RadeException radeEx)
            {
                // responseMessage still holds the type chosen above, because the transaction did
                // not return, so the error reply matches the request type.
                return generateSpecificResponseError(responseMessage, radeEx.getErrorId());
            }
            return generateResponseContent(responseMessage);
        }

        /// <summary>
        /// Returns "AppInfo" when the nested element is absent, otherwise the path of the first
        /// null field inside it, or null when everything is present.
        /// </summary>
        private string partValidateAppId(XmlMessage message)
        {
            var appInfo = (XmlMessage)message.getObjectField(ELEMENT_APPINFO);
            var validError = (appInfo == null) ? ELEMENT_APPINFO : validateFieldsAvailable(appInfo, MANDATORY_APPINFO_ELEMENTS);
            return validError;
        }

        private string partValidateUserId(XmlMessage message)
        {
            var userId = (XmlMessage)message.getObjectField(ELEMENT_USERID);
            var validError = (userId == null) ? ELEMENT_USERID : validateFieldsAvailable(userId, MANDATORY_USERID_ELEMENTS);
            return validError;
        }

        /// <summary>
        /// Loops until one service completes a transaction whose reply is not a service-unavailable
        /// error. A WireException, including the one handleError raises for such a reply, marks the
        /// current service failed and tries the next one. When getService returns null, the request
        /// ends with service-unavailable. A TransactionStatusException ends the loop at once.
        /// </summary>
        private XmlMessage doGenericRadeTransaction(XmlMessage radeRequest, ServiceContext serviceContext)
        {
            GenericRadeTransaction radeTransaction = null;
            XmlMessage responseMessage = null;
            var serviceSelector = getServiceSelector(serviceContext);

            bool mpsTransactionSucceeded = false;
            MPSService mpsService = null;

            do
            {
                try
                {
                    mpsService = serviceSelector.getService(true);
                    if (mpsService != null)
                    {
                        radeTransaction = new GenericRadeTransaction(ioConfig, mpsService, radeRequest);
                        radeTransaction.Transact();

                        responseMessage = radeTransaction.getResponseMessage();

                        // A service-unavailable reply is turned into a WireException here, so it
                        // goes down the retry path below instead of being returned to the client.
                        handleError(responseMessage);
                        mpsTransactionSucceeded = true;
                    }
                    else
                    {
                        WingPrivateLogger.LogRadeAllXmlServicesFailed(serviceContext.FarmName);
                        throw new RadeException(SERVICE_UNAVAILABLE_ERROR, "No XML services available");
                    }
                }
                catch (WireException wireException)
                {
                    wireException.RequestClass = radeRequest.GetType().ToString();
                    WingTraceHelper.LaunchTracer.WriteError("WireException: {0}", wireException.Message);
                    // We mark is failed and try with the next service.
                    serviceSelector.markFailed(mpsService);
                    wireException.logException(radeTransaction, RadeLocaliser.GetXmlServiceFailedMessage());
                }
                catch (TransactionStatusException transactionStatusException)
                {
                    transactionStatusException.RequestClass = radeRequest.GetType().ToString();
                    WingTraceHelper.LaunchTracer.WriteError("TransactionStatusException: {0}", transactionStatusException.Message);
                    // This case is not retried: it ends the request with a service-unavailable
                    // reply.
                    throw new RadeException(SERVICE_UNAVAILABLE_ERROR, "Unexpected TransactionStatusException raised");
                }
            } while (!mpsTransactionSucceeded);

            return responseMessage;
        }

        /// <summary>
        /// Every reply is written with the current RADE major and minor version numbers.
        /// </summary>
        private static string generateResponseContent(XmlMessage radeResponse)
        {
            XmlMarshall marshaller = new RadeProtocolMarshaller(RadeDtd.currentRadeVersionMajor, RadeDtd.currentRadeVersionMinor);

            // Write the response to a string.
            return marshaller.MarshallMessageUTF8(radeResponse, null);
        }

        /// <summary>
        /// If reading ErrorId throws ArgumentException or yields a non-string value, the reply is
        /// treated as having no error.
        /// </summary>
        private static void handleError(XmlMessage responseMessage)
        {
            string errorId = null;
            try
            {
                errorId = (string)responseMessage.getObjectField("ErrorId");
            }
            catch (InvalidCastException)
            {
            }
            catch (ArgumentException)
            {
            }
            // Only service-unavailable triggers a retry. Any other error id passes through to the
            // client inside the reply.
            if (errorId == SERVICE_UNAVAILABLE_ERROR)
            {
                throw new WireException("CharlotteErrorServiceUnavailable") { XmlErrorId = errorId };
            }
        }

        /// <summary>
        /// xml must not be null. The trace line tolerates null, but Encoding.GetBytes throws
        /// ArgumentNullException for it. The text is encoded as UTF-8 without a BOM before parsing.
        /// </summary>
        private static XmlMessage unmarshallRadeProtocol(string xml)
        {
            WingTraceHelper.LaunchTracer.WriteInformation("unmarshallRadeProtocol: xml length=" + (xml == null ? 0 : xml.Length));
            RadeProtocolMarshaller radeMarshaller = new RadeProtocolMarshaller();
            byte[] bytes = utf8Encoding.GetBytes(xml);
            XmlMessage radeRequest = radeMarshaller.ParseXmlBytes(bytes, null);
            return radeRequest;
        }

        /// <summary>
        /// A null farm name, meaning no WIFarm entry in the routing field, and a name with no
        /// configured pool both produce the no-route error.
        /// </summary>
        private ServiceSelector<MPSService> getServiceSelector(ServiceContext context)
        {
            if (context == null || context.FarmName == null)
            {
                throw new RadeException(NO_ROUTE_ERROR, "Invalid farm name");
            }

            var servicePool = DictionaryExtensions.GetOrDefault(servicePoolTable, context.FarmName);
            if (servicePool == null)
            {
                throw new RadeException(NO_ROUTE_ERROR, "Invalid farm name");
            }

            return servicePool.getServiceSelector();
        }

        /// <summary>
        /// Sets ErrorId on the given response and marshals it. If setField rejects the field with
        /// an ArgumentException, a new ArgumentException is thrown instead of returning an XML
        /// reply.
        /// </summary>
        private static string generateSpecificResponseError(XmlMessage responseMessage, string errorId)
        {
            try
            {
                responseMessage.setField("ErrorId", errorId);
            }
            catch (ArgumentException)
            {
                throw new ArgumentException("Unexpected response type");
            }
            return generateResponseContent(responseMessage);
        }


        /// <summary>
        /// This class deals with the protocol info portion for packet routing.
        /// </summary>
        private class ServiceContext
        {
            /// <summary>
            /// Null when no routing entry names a farm; getServiceSelector then reports no-route.
            /// </summary>
            public string FarmName { get; private set; }
            /// <summary>
            /// This constructor expects the XML string to be well-formed i.e Java XML converted from C#.
            /// </summary>
            public ServiceContext(XmlMessage request)
            {
                try
                {
                    // A non-string Routing value fails the cast, and any exception here becomes a
                    // parse-error. A null routing value is scanned as "" and yields no farm.
                    String routing = (string)request.getObjectField(ELEMENT_ROUTING);
                    FarmName = getFarmNameToConnect(routing ?? "");
                }
                catch (Exception)
                {
                    throw new RadeException(PARSE_ERROR, "Routing field not found in request");
                }
            }

            /// <summary>
            /// Scans comma-separated entries and returns the text after the first colon of the
            /// first entry whose trimmed prefix is WIFarm. For example, "IMAHostId:h1,WIFarm:Sales"
            /// gives "Sales". Only the second colon-separated part is returned, untrimmed, so
            /// "WIFarm:a:b" yields "a". The prefix comparison is case-sensitive.
            /// </summary>
            private static string getFarmNameToConnect(string routing)
            {
                foreach (String addresses in routing.Split(',')) /* these are the XML URL addresses */
                { /* assume the farm name isn't specified first, or at least, not in a location that would be problematic */
                    String[] address = addresses.Split(':');
                    string addressFarmName = address[0].Trim();
                    // first param is set to WIFarm
                    if ((addressFarmName.Equals(WI_FARM_NAME)) && (address.Length > 1))
                    {
                        return address[1];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Releases the shared IOConfig once; repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (ioConfig != null)
            {
                ioConfig.dispose();
                ioConfig = null;
            }
        }

        /// <summary>
        /// Checks every declared field of the message by its XML tag, recursing into nested
        /// messages and arrays.
        /// </summary>
        private string validateFieldsAvailable(XmlMessage message)
        {
            return validateFieldsAvailable(message, message.Fields.Select(field => field.XmlTag));
        }

        /// <summary>
        /// Returns the field name plus any nested path for the first failing field, for example
        /// "AppInfo.FName" or "Items[2]"; null means every field passed. An empty suffix from
        /// validateObject means the named field itself is null.
        /// </summary>
        private string validateFieldsAvailable(XmlMessage message, IEnumerable<string> fieldNames)
        {
            foreach (string fieldName in fieldNames)
            {
                object field = message.getObjectField(fieldName);

                string result = validateObject(field);
                if (result != null)
                {
                    return fieldName + result;
                }
            }

            return null;
        }

        /// <summary>
        /// Null is the only failing value. Non-null strings pass even when empty. Arrays are
        /// checked element by element with an index prefix, and nested messages with a "." prefix.
        /// </summary>
        private string validateObject(object obj)
        {
            if (obj == null)
            {
                return "";
            }

            if (obj.GetType().IsArray)
            {
                var array = (object[])obj;
                for (var i = 0; i < array.Length; ++i)
                {
                    var result = validateObject(array[i]);
                    if (result != null)
                    {
                        return "[" + i + "]" + result;
                    }
                }
            }
            if (obj is XmlMessage)
            {
                var result = validateFieldsAvailable((XmlMessage)obj);
                if (result != null)
                {
                    return "." + result;
                }
            }

            return null;
        }
    }
}
