// The Dazzle resources module's log texts (Resources.resx beside it); its generated class was not delivered.
namespace Obrotro.DeliveryServices.DazzleResources.Web.Properties
{
    using System.Globalization;
    using System.Resources;

    internal static class Resources
    {
        private static readonly ResourceManager ResourceManager =
            new ResourceManager("Obrotro.DeliveryServices.DazzleResources.Web.Properties.Resources", typeof(Resources).Assembly);

        internal static string AutoProvisionedAppHasNotBeenSubscribed => Get(nameof(AutoProvisionedAppHasNotBeenSubscribed));
        internal static string AutoProvisionFailure => Get(nameof(AutoProvisionFailure));
        internal static string DataStoreFailure => Get(nameof(DataStoreFailure));
        internal static string FailedToGenerateUserString => Get(nameof(FailedToGenerateUserString));
        internal static string FailedToUpdateResourceImageCache => Get(nameof(FailedToUpdateResourceImageCache));
        internal static string NoUserSidClaimFound => Get(nameof(NoUserSidClaimFound));
        internal static string WorkflowAdaptorException => Get(nameof(WorkflowAdaptorException));
        internal static string WorkflowAdaptorUnavailable => Get(nameof(WorkflowAdaptorUnavailable));

        private static string Get(string name) => ResourceManager.GetString(name, CultureInfo.CurrentUICulture);
    }
}
