// The admin web site model's option values: the site experience, HTML5 use, where a client
// installer comes from, and which views the client shows.
namespace Obrotro.DeliveryServices.Admin.WebReceiver.Model
{
    public enum ReceiverExperience
    {
        Modern,
        Classic
    }

    public enum HTML5Settings
    {
        Off,
        Preferred,
        Full
    }

    public enum InstallerSourceType
    {
        ExternalUrlLocation,
        LocalFileSystem,
        GoogleDrive
    }

    public enum ViewOption
    {
        All,
        Apps,
        Desktops
    }

    public enum DefaultView
    {
        Auto,
        Apps,
        Desktops
    }
}
