// Strongly typed access to Resources.resx (written for the messages the IIS 8 manager throws).
namespace Obrotro.DeliveryServices.Web.IIS8.Properties
{
    using System.Globalization;
    using System.Resources;

    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get { return resourceMan ?? (resourceMan = new ResourceManager("Obrotro.DeliveryServices.Web.IIS8.Properties.Resources", typeof(Resources).Assembly)); }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string ExMsgAppNotFound => ResourceManager.GetString("ExMsgAppNotFound", Culture);

        internal static string ExMsgCannotDeleteApplication => ResourceManager.GetString("ExMsgCannotDeleteApplication", Culture);

        internal static string ExMsgIllFormedVirtualPath => ResourceManager.GetString("ExMsgIllFormedVirtualPath", Culture);

        internal static string ExMsgImproperApplication => ResourceManager.GetString("ExMsgImproperApplication", Culture);

        internal static string ExMsgInvalidAccountForAppPoolIdentity => ResourceManager.GetString("ExMsgInvalidAccountForAppPoolIdentity", Culture);

        internal static string ExMsgInvalidFilepath => ResourceManager.GetString("ExMsgInvalidFilepath", Culture);

        internal static string ExMsgInvalidPassword => ResourceManager.GetString("ExMsgInvalidPassword", Culture);

        internal static string ExMsgRootInUse => ResourceManager.GetString("ExMsgRootInUse", Culture);

        internal static string ExMsgSiteRootAppDeletion => ResourceManager.GetString("ExMsgSiteRootAppDeletion", Culture);

        internal static string ExMsgUnableToStopAppPool => ResourceManager.GetString("ExMsgUnableToStopAppPool", Culture);

        internal static string ExMsgUnavailableApplication => ResourceManager.GetString("ExMsgUnavailableApplication", Culture);

        internal static string ExMsgUnavailablePhysicalPath => ResourceManager.GetString("ExMsgUnavailablePhysicalPath", Culture);

        internal static string ExMsgUnspecifiedPoolName => ResourceManager.GetString("ExMsgUnspecifiedPoolName", Culture);

        internal static string ExMsgUnspecifiedUserAccount => ResourceManager.GetString("ExMsgUnspecifiedUserAccount", Culture);

        internal static string ExMsgVirtualPathMustBeSpecified => ResourceManager.GetString("ExMsgVirtualPathMustBeSpecified", Culture);

        internal static string ExMsgWebSiteIdGtZero => ResourceManager.GetString("ExMsgWebSiteIdGtZero", Culture);

        internal static string ExMsgWebSiteNotFound => ResourceManager.GetString("ExMsgWebSiteNotFound", Culture);
    }
}
