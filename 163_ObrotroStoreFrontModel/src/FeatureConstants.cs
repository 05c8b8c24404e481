using System;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.StoreFront.Model
{
    /// <summary>
    /// These fields are static and not readonly, so any code can reassign them at run time and
    /// change the value every other reader sees. Each feature kind is identified by one of these
    /// Guid values.
    /// </summary>
    public struct FeatureConstants
    {
        /// <summary>
        /// Type for web application feature instances.
        /// </summary>
        public static Guid WebApplicationFeatureType = new Guid ("1a6f66d6-1128-4c79-ad96-a7a0589f2d58");

        /// <summary>
        /// Type for authentication methods feature instances.
        /// </summary>
        public static Guid AuthenticationFeatureType = new Guid ("f6187c57-9ed1-4169-9c81-bfd94c9b1123");

        /// <summary>
        /// Type for stores feature instances.
        /// </summary>
        public static Guid StoreFeatureType = new Guid ("5af80ac4-488f-43bb-a162-3cfef90ea5ff");

        /// <summary>
        /// Type for roaming feature instances.
        /// </summary>
        public static Guid RoamingFeatureType = new Guid ("0807e4e3-dbf1-448b-8ae8-70b12913f7db");
        
        /// <summary>
        /// Type for cluster management feature instances.
        /// </summary>
        public static Guid ClusterManagementFeatureType = new Guid ("4a9f261e-db72-4980-a8ca-09e81927a766");

        /// <summary>
        /// Type for peer name resolution feature instances.
        /// </summary>
        public static Guid PeerNameResoultionFeatureType = new Guid ("030de786-4c97-4dd1-a03a-dcef2bb58e8c");

        /// <summary>
        /// Type for subscription store feature instances.
        /// </summary>
        public static Guid SubscriptionStoreFeatureType = new Guid("43102b74-c9d6-428c-af31-9a0af4c14073");

        /// <summary>
        /// Type for Receiver for Web feature instances.
        /// </summary>
        public static Guid ReceiverForWebFeatureType = new Guid ("d1f86b08-6a5e-4552-b773-ff7a84edd904");

        /// <summary>
        /// Type for Desktop Appliance web site feature instances
        /// </summary>
        public static Guid DesktopApplianceFeatureType = new Guid("b21f23a2-82a3-4767-ba58-3ceda2b9fe0e");

        /// <summary>
        /// Type for Configuration replication feature
        /// </summary>
        public static Guid ConfigurationReplicationType = new Guid("E6BB3590-D9BD-4e76-8D4D-A340A8635413");

        /// <summary>
        /// Type for Windows ClusterService Feature.
        /// </summary>
        public static Guid ClusterServiceFeatureType = new Guid("26195210-67DA-430A-AD9B-BFBE07BC1789");

        /// <summary>
        /// Type for Credential Wallet Feature.
        /// </summary>
        public static Guid CredentialWalletFeatureType = new Guid("dc573003-ee17-4775-a175-39b894536d35");

        /// <summary>
        /// Type for Domain Services Feature.
        /// </summary>
        public static Guid DomainServicesFeatureType = new Guid("88E61A71-F70A-47B7-85C5-F6CA6F108410");

        /// <summary>
        /// Type for  Protocol Transition Feature.
        /// </summary>
        public static Guid ProtocolTransitionFeatureType = new Guid("D2AC8C84-AC1E-4C45-9CBA-BD0A71E4DCB9");

        /// <summary>
        /// Type for Subscription Synchronization
        /// </summary>
        public static Guid SubscriptionSyncFeatureType = new Guid("216AEC1F-1E06-4A20-96CF-B16BAD5F6A1D");

        /// <summary>
        /// Type for AGServices Authentication Feature.
        /// </summary>
        public static Guid AGServicesFeatureType = new Guid("F604ACD2-DBA2-4EA9-9F30-B12A5FDFAD32");

        /// <summary>
        /// Type for WING Feature.
        /// </summary>
        public static Guid WINGFeatureType = new Guid("3d831010-9cd6-4353-b8a2-789af29586c6");

        /// <summary>
        /// Type for BaseAppResourcesWithWorkflow Feature.
        /// </summary>
        public static Guid ResourcesCommonFeatureType = new Guid("879ab142-f796-4d9c-9523-a46848299025");

        /// <summary>
        /// Type for DazzleResourcesWithWorkflow Feature.
        /// </summary>
        public static Guid DazzleResourcesFeatureType = new Guid("5af80ac4-488f-43bb-a162-3cfef90ea5ff");

        /// <summary>
        /// Type for OnlineIntegration Feature.
        /// </summary>
        public static Guid OnlineIntegrationFeatureType = new Guid("42792e19-9570-41e8-8efa-03593b2929ec");

        /// <summary>
        /// Type for WorkflowIntegration Feature.
        /// </summary>
        public static Guid WorkflowIntegrationFeatureType = new Guid("71ae07a3-5ec3-4ee4-9d12-1610266a9f41");

        /// <summary>
        /// Type for NfuseWorkflow Feature.
        /// </summary>
        public static Guid NfuseWorkflowFeatureType = new Guid("aad74b4f-5a24-4c03-b6f4-3ee957a988f2");

        /// <summary>
        /// Type for Service Record Feature.
        /// </summary>
        public static Guid ServiceRecordFeatureType = new Guid("F5A32A8A-A40D-46FC-8F95-022DAE3331B9");

        /// <summary>
        /// Type for Anonymous Store.
        /// </summary>
        public static Guid AnonymousStoreFeature = new Guid("3722c484-d4a6-4bc1-84a6-270d74f9704a");

        /// <summary>
        /// Type for Base Resources for PNA.
        /// </summary>
        public static Guid PnaResourcesFeature = new Guid("810a7f59-fa90-47e5-9a3f-4b5f7360de09");

        /// <summary>
        /// Type for Base Authentication  for PNA.
        /// </summary>
        public static Guid PnaAuthenticationFeature = new Guid("f1f55e0e-d9d5-480d-ad12-076a6caec658");

        /// <summary>
        /// Type for explicit Common Feature Type.
        /// </summary>
        public static Guid ExplicitCommonFeatureType = new Guid("1420ef00-af55-48d3-85b9-80f2ba52403c");

        /// <summary>
        /// Type for Pna protocol Redirect.
        /// </summary>
        public static Guid PnaProtocolRedirectFeatureType = new Guid("483c9336-09b4-4274-92a0-b7daf22a5890");

        /// <summary>
        /// Type for HTML5 Client feature.
        /// </summary>
        public static Guid Html5ClientFeatureType = new Guid("3BC06601-C8F5-4230-AF39-962EDC8071E5");

        /// <summary>
        /// Type for IIS HTML5 Client folder.
        /// </summary>
        public static Guid Html5IISVirtualFolderFeatureType = new Guid("ef567b77-2252-4827-951b-50b88325b02f");

        /// <summary>
        /// Type for Service Monitor feature.
        /// </summary>
        public static Guid ServiceMonitorFeatureType = new Guid("1D0E3648-AF99-489B-B728-8447CBA70BEE");
        
        /// <summary>
        /// Type for XmlAuthentication feature.
        /// </summary>
        public static Guid XmlAuthenticationFeatureType = new Guid("96192BDB-50CA-403C-9916-547BD8109C64");

        /// <summary>
        /// Type for PasswordManager feature.
        /// </summary>
        public static Guid PasswordManagerFeatureType = new Guid("81B6089A-B586-4170-AB2D-3B1EEF333F50");

        /// <summary>
        /// Type for Configuration API feature.
        /// </summary>
        public static Guid ConfigurationApiFeatureType = new Guid("8501a7e0-7212-46f8-b1d9-91e14372170b");

        /// <summary>
        /// Type for Cloud Services feature.
        /// </summary>
        public static Guid CloudServicesFeatureType = new Guid("886156F5-DE2C-4641-BFD3-1EE0F8435A5F");

        /// <summary>
        /// Type for Cloud Admin Feature.
        /// </summary>
        public static Guid CloudAdminFeatureType = new Guid("43e08f19-deb7-4993-9d13-57795bad0d42");

        /// <summary>
        /// Type for Cloud Authentication methods feature instances.
        /// </summary>
        public static Guid CloudAuthenticationFeatureType = new Guid("8B0D49C5-B461-4F9A-AD78-5E229BEB7618");

        /// <summary>
        /// Type for CloudServiceAuthorization feature.
        /// </summary>
        public static Guid CloudServiceAuthorizationFeatureType = new Guid("58D8317A-1BD0-48CD-9514-0A23C0FE171B");

        /// <summary>
        /// Type for CloudStoreAuthenticator feature.
        /// </summary>
        public static Guid CloudStoreAuthenticatorFeatureType = new Guid("141E572E-0985-4439-8394-E9B75A2CB1DE");
    }
}
