/*
 * Deployment step that removes the IIS location path entries that a feature's template files map
 * to under one site. Execute builds the list of paths by walking the feature's template folder
 * tree from the step's virtual path, then hands the whole list to the IIS manager in one call. A
 * missing site ends the step quietly, and RollBack restores nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
  public class RemoveIISLocationPathsStep : DeploymentStep
  {
    #region Properties

    protected FeatureClass FeatureClass { get; set; }
    protected IIISManager IISManager { get; set; }
    protected long SiteId { get; set; }
    protected string VirtualPath { get; set; }

    #endregion

    #region CTORs

    public RemoveIISLocationPathsStep(long siteId, string virtualPath, IIISManager iisManager, FeatureClass featureClass)
    {
      if (!virtualPath.IsWellFormedVirtualPath()) throw new ArgumentNullException("virtualPath");
      if (iisManager == null) throw new ArgumentNullException("iisManager");
      if (featureClass == null) throw new ArgumentNullException("featureClass");

      SiteId = siteId;
      VirtualPath = virtualPath;

      IISManager = iisManager;
      FeatureClass = featureClass;
    }

    #endregion

    #region DeploymentStep Implementation

    public override void Execute(IDictionary<string, object> propertyBag)
    {
      IWebSite webSite = IISManager.FindSite(SiteId);
      // A missing site is not treated as an error, so the step can still run when the site has
      // already been removed.
      if (webSite == null)
      {
        Trace.WriteLine(string.Format("No web site at SiteId: {0}", SiteId));
        return;
      }

      try
      {
        FolderDTO templateFolder = FeatureClass.TemplateFiles;
        IList<string> locationPathsToRemove = GetLocationPathsToRemove(VirtualPath, templateFolder);

        IISManager.RemoveLocationPaths(webSite, locationPathsToRemove);
      }
      catch (Exception ex)
      {
        // The exception is logged with its full text and rethrown unchanged, so the caller still
        // sees the original failure.
        Trace.WriteLine(string.Format("Exception in RemoveIISLocationPathsStep::Execute {0}", ex));
        throw;
      }
    }

    /// <summary>
    /// Recurses depth-first: this folder's files first, then each child folder with its name
    /// appended to the path. For folderPath "/app", child folder "bin" and file "a.dll", the result
    /// includes "/app/bin/a.dll". Folder entries themselves are never added, only file paths.
    /// </summary>
    private static IList<string> GetLocationPathsToRemove(string folderPath, FolderDTO templateFolder)
    {
      List<string> locationPathsToRemove = new List<string>();

      locationPathsToRemove.AddRange(GetFileLocationPathsToRemove(folderPath, templateFolder.Files));

      foreach (FolderDTO childTemplateFolder in templateFolder.Folders)
      {
        locationPathsToRemove.AddRange(GetLocationPathsToRemove(String.Format("{0}/{1}", folderPath, childTemplateFolder.Name), childTemplateFolder));
      }

      return locationPathsToRemove;
    }

    private static IEnumerable<string> GetFileLocationPathsToRemove(string folderPath, IEnumerable<FileDTO> files)
    {
      List<string> locationPathsToRemove = new List<string>();

      foreach (var file in files)
      {
        // Same rule as SetIISAuthFlagsStep.SetFilePermissions: a negative AuthFlags value excludes
        // the file, so only files that step would configure are listed here.
        if (file.AuthFlags < 0) continue;

        string locationPath = String.Format("{0}/{1}", folderPath, file.Name);
        locationPathsToRemove.Add(locationPath);
      }

      return locationPathsToRemove;
    }

    public override void RollBack()
    {
      // We (currently) can't restore these in any intelligent way, and they aren't "user" data, so just
      // let them go, since they will never get looked at by anyone let alone our install
      Trace.WriteLine("RemoveIISLocationPathsStep::RollBack starts and ends. (Nothing to do)");
    }

    #endregion
  }
}
