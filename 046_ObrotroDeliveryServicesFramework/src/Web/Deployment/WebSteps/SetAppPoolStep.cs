/*
 * Deployment step that assigns an existing, named IIS application pool to an existing web
 * application. Execute first finds the pool and verifies its account when the pool runs under a
 * custom account. It then finds the application and links the two. A missing pool or application
 * stops the step with its own not-found exception before anything is changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Exceptions;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
  public class SetAppPoolStep : DeploymentStep
  {
    protected string AppPoolName { get; set; }
    protected IIISManager IIISManager { get; set; }
    protected long SiteId { get; set; }
    protected string VirtualPath { get; set; }

    public SetAppPoolStep(long siteId, string virtualPath, IIISManager manager, string appPoolName)
    {
      if (!virtualPath.IsWellFormedVirtualPath()) throw new ArgumentNullException("virtualPath");
      if (manager == null) throw new ArgumentNullException("manager");
      if (String.IsNullOrEmpty(appPoolName)) throw new ArgumentNullException("appPoolName");

      SiteId = siteId;
      VirtualPath = virtualPath;

      IIISManager = manager;
      AppPoolName = appPoolName;
    }

    public override void Execute(IDictionary<string, object> propertyBag)
    {
      Trace.WriteLine("SetAppPoolStep:Install starts");

      IAppPool importedPool = IIISManager.FindAppPool(AppPoolName);

      if (importedPool == null)
      {
        throw new AppPoolNotFoundException{AppPoolName = AppPoolName};
      }

      // Verification runs before the application lookup and the assignment, so if Verify throws,
      // no pool is assigned.
      if (importedPool.IsCustomAccount())
      {
        importedPool.Account.Verify();
      }

      IWebApplication createdWebApp = IIISManager.FindApplication(SiteId, VirtualPath);
      if (createdWebApp == null)
        throw new WebApplicationNotFoundException{SiteId = SiteId, VirtualPath = VirtualPath};

      IIISManager.SetApplicationPool(createdWebApp, importedPool);
      Trace.WriteLine("SetAppPoolStep:Install ends");
    }
  }
}
