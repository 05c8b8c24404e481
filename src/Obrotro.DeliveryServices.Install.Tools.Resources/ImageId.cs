// Stand-in for the setup tools' shared image resources (Obrotro.DeliveryServices.Install.Tools.Resources):
// the ids by which the setup screens pick a status image.
namespace Obrotro.DeliveryServices.Install.Tools.Resources.Images
{
    public enum ImageId
    {
        None,
        InstallableItemMissing,
        InstallableItemInstalling,
        InstallableItemInstallSuccess,
        InstallableItemInstallFailed,
        InstallableItemSkipped,
        RemovableItemMissing,
        RemovableItemUninstalling,
        RemovableItemUninstallSuccess,
        RemovableItemUninstallFailed
    }
}
