/*
 * String constants shared by the web receiver installer: the Windows event source name, the
 * clients folder name and its virtual sub-path, a path format for a clients folder, and a registry
 * location.
 */
namespace Obrotro.DeliveryServices.Features.WebReceiver.Installer
{
    public static class Constants
    {
        public const string WebReceiverEventSource = "Obrotro Receiver for Web";

        public const string CLIENTS_FOLDER_NAME = "clients";
        public const string CLIENTS_VIRTUAL_SUB_FOLDER = "/" + CLIENTS_FOLDER_NAME;

        public const string TARGET_CLIENTS_FOLDER_FORMATTER = @"{0}\Receiver Clients";
        
        public const string DS_REGISTRY_PATH = @"Software\Obrotro\DeliveryServices";
        public const string DS_INSTALL_DIR_KEY = "InstallDir";
    }
}
