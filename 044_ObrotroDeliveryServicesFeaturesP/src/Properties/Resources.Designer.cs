// The part's string resources (not delivered): the keys its snap-in and cmdlets read, over Resources.resx.
namespace Obrotro.DeliveryServices.Features.PeerResolutionService.Installer.Properties {
    using System.Globalization;
    using System.Resources;

    public class Resources {
        private static ResourceManager resourceMan;

        internal Resources() {
        }

        public static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new ResourceManager("Obrotro.DeliveryServices.Features.PeerResolutionService.Installer.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string DescriptionResource {
            get { return ResourceManager.GetString("DescriptionResource", Culture); }
        }

        public static string BothEventSourceOptions {
            get { return ResourceManager.GetString("BothEventSourceOptions", Culture); }
        }

        public static string MissingEventSourceOptions {
            get { return ResourceManager.GetString("MissingEventSourceOptions", Culture); }
        }

        public static string CouldNotShutDownServiceInTimePeriod {
            get { return ResourceManager.GetString("CouldNotShutDownServiceInTimePeriod", Culture); }
        }
    }
}
