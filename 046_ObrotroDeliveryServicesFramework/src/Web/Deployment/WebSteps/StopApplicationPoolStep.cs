/*
 * Deployment step that stops the IIS application pool of the web application described by a
 * WebApplicationDeployer. It throws WebApplicationNotFoundException when no application exists at
 * the deployer's site and virtual path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
  public class StopApplicationPoolStep : DeploymentStep
  {
    protected WebApplicationDeployer Deployer { get; set; }

    public StopApplicationPoolStep(WebApplicationDeployer deployer)
    {
      if (deployer == null) throw new ArgumentNullException("deployer");
      Deployer = deployer;
    }

    public override void Execute(IDictionary<string, object> propertyBag)
    {
      // The IIS manager, site id and virtual path are read from the deployer at execution time, so
      // changes made to it after construction are used.
      var webApplication = Deployer.IisManager.FindApplication(Deployer.SiteId, Deployer.VirtualPath);
      if (webApplication == null)
      {
        Trace.WriteLine(String.Format("[StopApplicationPoolStep] Could not find application at site: {0} and virtual path: {1}",
          Deployer.SiteId, Deployer.VirtualPath));
        throw new WebApplicationNotFoundException
        {
          SiteId = Deployer.SiteId,
          VirtualPath = Deployer.VirtualPath
        };
      }
      Deployer.IisManager.StopApplicationPool(webApplication.AppPool);
    }
  }
}
