using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
  /// <summary>
  /// Removes an application. When IIS no longer has the application but the site still exists, it
  /// removes its location paths and physical folders by virtual path instead.
  /// </summary>
  public class DestroyWebApplicationStep : DeploymentStep
  {
    protected long SiteId { get; set; }

    protected string VirtualPath { get; set; }

    protected IIISManager IISManager { get; set; }

    protected string InstallFolder { get; set; }

    public DestroyWebApplicationStep(long siteId, string virtualPath, IIISManager iisManager, string installFolder)
    {
      if (!virtualPath.IsWellFormedVirtualPath()) throw new ArgumentOutOfRangeException("virtualPath");
      if (iisManager == null) throw new ArgumentNullException("iisManager");
      // installFolder is needed only by the fallback cleanup, but it is required in every case.
      if (String.IsNullOrEmpty(installFolder)) throw new ArgumentOutOfRangeException("installFolder");

      SiteId = siteId;
      VirtualPath = virtualPath;

      IISManager = iisManager;
      InstallFolder = installFolder;
    }

    public override void Execute(IDictionary<string, object> notUsed)
    {
      Trace.WriteLine("DestroyWebApplicationStep starts");

      IWebApplication webApp = IISManager.FindApplication(SiteId, VirtualPath);
      // A missing application is not an error; the step falls back to cleanup by path.
      if (webApp == null)
      {
        Trace.WriteLine(string.Format("No web app at SiteId: {0}, VirtualPath: {1}", SiteId, VirtualPath));
        IWebSite webSite = IISManager.FindSite(SiteId);
        if (webSite != null)
        {
          //If the application does not exist, but the website does, we can't remove location paths by 
          //application name. Instead, we will remove all locations that match a specific virtual path.
          Trace.WriteLine(string.Format("Attempt to remove location paths using SiteId: {0}", SiteId));
          IISManager.RemoveLocationPathsForVirtualPath(webSite, VirtualPath);

          //If the application does not exist, but the website does, we can't remove physical folders by 
          //application name. Instead, we will remove physical folders that match a specific virtual path.
          Trace.WriteLine(string.Format("Attempt to remove physical folders using SiteId: {0}", SiteId));
          IISManager.RemovePhysicalFoldersForApplication(webSite, InstallFolder, VirtualPath);
        }
        else
        {
          // With neither application nor site there is nothing to clean, and the step still
          // succeeds.
          Trace.WriteLine(string.Format("No web site at SiteId: {0}", SiteId));
        }
      }
      else
      {
        Trace.WriteLine(string.Format("Destroying web app at SiteId: {0}, VirtualPath {1}", SiteId, VirtualPath));
        // When the application exists, only DestroyApplication is called; the two path-based
        // removals above are not run.
        IISManager.DestroyApplication(webApp);
      }

      Trace.WriteLine("DestroyWebApplicationStep ends");
    }

    public override void RollBack()
    {
      // Nothing to do, this workflow is going to be destroyed and can't be restored...
    }
  }
}
