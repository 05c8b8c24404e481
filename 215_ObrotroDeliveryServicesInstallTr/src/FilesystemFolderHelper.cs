namespace Obrotro.DeliveryServices.Install.Trolley.Tasks
{
    using System;
    using Obrotro.DeliveryServices.InstallController.Controls;

    /// <summary>
    /// The default folder helper: the given folders and their subfolders that are in use, found as the
    /// install controller finds the product's own (DetectLockedResources).
    /// </summary>
    public class FilesystemFolderHelper : IFileystemFolderHelper
    {
        public string[] GetLockedFolders(Action<string> tracer, params string[] paths)
        {
            return DetectLockedResources.FindFoldersInUse(tracer, FilesystemFolder.GetAllFolders(tracer, paths));
        }
    }
}
