/*
 * Holds the endpoint Id values that Discovery looks for in the auth and store endpoints lists to
 * pick out service URLs. The Id comparison ignores case, so only the spelling of these values
 * matters.
 */
using System;

   

namespace Obrotro.Web.DeliveryServicesProxy.Config
{
public class AuthEndPointsConstants
	{
		public const String TOKEN_SERVICE = "TokenService";
		public const String TOKEN_VALIDATION_SERVICE = "TokenValidationService";
	}
	
	public class EndPointsConstants
	{
		public const String LIST_RESOURCES = "ListResources";
        /// <summary>
        /// Discovery takes the resources service URL from this entry.
        /// </summary>
        public const String LIST_RESOURCES_WITH_AUTO_PROVISION = "ListResourcesWithAutoProvision";
        public const String LIST_SESSIONS = "ListSessions";
        public const String DISCONNECT_SESSIONS = "DisconnectSessions";
        public const String LOGOFF_SESSIONS = "LogOffSessions";
        public const String DATA_STORE_CREATE = "DataStoreCreate";
        public const String DATA_STORE_RETRIEVE = "DataStoreRetrieve";
        public const String DATA_STORE_UPDATE = "DataStoreUpdate";
	}	
} 
