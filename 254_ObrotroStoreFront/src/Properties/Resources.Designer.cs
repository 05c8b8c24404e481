namespace Obrotro.StoreFront.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.StoreFront.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string ClearDeploymentFailure
        {
            get
            {
                return ResourceManager.GetString("ClearDeploymentFailure", resourceCulture);
            }
        }

        internal static string ClusterJoinAuthorizerMessage
        {
            get
            {
                return ResourceManager.GetString("ClusterJoinAuthorizerMessage", resourceCulture);
            }
        }

        internal static string ClusterJoinAuthorizerWaitingMessage
        {
            get
            {
                return ResourceManager.GetString("ClusterJoinAuthorizerWaitingMessage", resourceCulture);
            }
        }

        internal static string ClusterJoinCompletingMessage
        {
            get
            {
                return ResourceManager.GetString("ClusterJoinCompletingMessage", resourceCulture);
            }
        }

        internal static string ClusterJoinJoinerWaitingMessage
        {
            get
            {
                return ResourceManager.GetString("ClusterJoinJoinerWaitingMessage", resourceCulture);
            }
        }

        internal static string ClusterJoinJoiningMessage
        {
            get
            {
                return ResourceManager.GetString("ClusterJoinJoiningMessage", resourceCulture);
            }
        }

        internal static string ClusterJoinMessage
        {
            get
            {
                return ResourceManager.GetString("ClusterJoinMessage", resourceCulture);
            }
        }

        internal static string ClusterMemberMinimumCount
        {
            get
            {
                return ResourceManager.GetString("ClusterMemberMinimumCount", resourceCulture);
            }
        }

        internal static string ClusterMemberRemovalNotificationFailure
        {
            get
            {
                return ResourceManager.GetString("ClusterMemberRemovalNotificationFailure", resourceCulture);
            }
        }

        internal static string ClusterMemberSelfRemoval
        {
            get
            {
                return ResourceManager.GetString("ClusterMemberSelfRemoval", resourceCulture);
            }
        }

        internal static string ClusterServiceBusy
        {
            get
            {
                return ResourceManager.GetString("ClusterServiceBusy", resourceCulture);
            }
        }

        internal static string ClusterServiceNotRunning
        {
            get
            {
                return ResourceManager.GetString("ClusterServiceNotRunning", resourceCulture);
            }
        }

        internal static string ConfigurationFileNotFound
        {
            get
            {
                return ResourceManager.GetString("ConfigurationFileNotFound", resourceCulture);
            }
        }

        internal static string DeploymentAlreadyExists
        {
            get
            {
                return ResourceManager.GetString("DeploymentAlreadyExists", resourceCulture);
            }
        }

        internal static string DeploymentDoesNotExist
        {
            get
            {
                return ResourceManager.GetString("DeploymentDoesNotExist", resourceCulture);
            }
        }

        internal static string DomainServiceNotFound
        {
            get
            {
                return ResourceManager.GetString("DomainServiceNotFound", resourceCulture);
            }
        }

        internal static string FeaturesError
        {
            get
            {
                return ResourceManager.GetString("FeaturesError", resourceCulture);
            }
        }

        internal static string GetPackagesError
        {
            get
            {
                return ResourceManager.GetString("GetPackagesError", resourceCulture);
            }
        }

        internal static string InstallFailure
        {
            get
            {
                return ResourceManager.GetString("InstallFailure", resourceCulture);
            }
        }

        internal static string NetTcpPortSharingRuleDescription
        {
            get
            {
                return ResourceManager.GetString("NetTcpPortSharingRuleDescription", resourceCulture);
            }
        }

        internal static string NewDeploymentConfigureProgressMsg
        {
            get
            {
                return ResourceManager.GetString("NewDeploymentConfigureProgressMsg", resourceCulture);
            }
        }

        internal static string NewDeploymentFailure
        {
            get
            {
                return ResourceManager.GetString("NewDeploymentFailure", resourceCulture);
            }
        }

        internal static string NewDeploymentInstallProgressMsg
        {
            get
            {
                return ResourceManager.GetString("NewDeploymentInstallProgressMsg", resourceCulture);
            }
        }

        internal static string NewDeploymentMsg
        {
            get
            {
                return ResourceManager.GetString("NewDeploymentMsg", resourceCulture);
            }
        }

        internal static string PeerResolutionServiceNotFound
        {
            get
            {
                return ResourceManager.GetString("PeerResolutionServiceNotFound", resourceCulture);
            }
        }

        internal static string PublishClusterConfigurationConfirmMessage
        {
            get
            {
                return ResourceManager.GetString("PublishClusterConfigurationConfirmMessage", resourceCulture);
            }
        }

        internal static string PublishClusterConfigurationMessage
        {
            get
            {
                return ResourceManager.GetString("PublishClusterConfigurationMessage", resourceCulture);
            }
        }

        internal static string PublishClusterConfigurationPublishingMessage
        {
            get
            {
                return ResourceManager.GetString("PublishClusterConfigurationPublishingMessage", resourceCulture);
            }
        }

        internal static string PublishClusterConfigurationWaitingMessage
        {
            get
            {
                return ResourceManager.GetString("PublishClusterConfigurationWaitingMessage", resourceCulture);
            }
        }

        internal static string SaveServiceError
        {
            get
            {
                return ResourceManager.GetString("SaveServiceError", resourceCulture);
            }
        }

        internal static string ServerGroupNotFound
        {
            get
            {
                return ResourceManager.GetString("ServerGroupNotFound", resourceCulture);
            }
        }

        internal static string ServerNotPartOfADomain
        {
            get
            {
                return ResourceManager.GetString("ServerNotPartOfADomain", resourceCulture);
            }
        }

        internal static string ServiceNotFound
        {
            get
            {
                return ResourceManager.GetString("ServiceNotFound", resourceCulture);
            }
        }

        internal static string SetDeploymentFailure
        {
            get
            {
                return ResourceManager.GetString("SetDeploymentFailure", resourceCulture);
            }
        }

        internal static string SetDiagnosticError
        {
            get
            {
                return ResourceManager.GetString("SetDiagnosticError", resourceCulture);
            }
        }

        internal static string StopActiveJoinMessage
        {
            get
            {
                return ResourceManager.GetString("StopActiveJoinMessage", resourceCulture);
            }
        }

        internal static string UninstallFailure
        {
            get
            {
                return ResourceManager.GetString("UninstallFailure", resourceCulture);
            }
        }

        internal static string WaitPublishClusterConfigurationMessage
        {
            get
            {
                return ResourceManager.GetString("WaitPublishClusterConfigurationMessage", resourceCulture);
            }
        }

        internal static string WaitPublishClusterConfigurationPublishingMessage
        {
            get
            {
                return ResourceManager.GetString("WaitPublishClusterConfigurationPublishingMessage", resourceCulture);
            }
        }

        internal static string WaitPublishClusterConfigurationWaitingMessage
        {
            get
            {
                return ResourceManager.GetString("WaitPublishClusterConfigurationWaitingMessage", resourceCulture);
            }
        }
    }
}
