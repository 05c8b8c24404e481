/*
 * Deployment step that has the IIS manager install the ASP.NET wildcard handler mapping on an
 * existing web application, looked up by site id and virtual path. The application must already
 * exist when Execute runs; otherwise it throws WebApplicationNotFoundException with the site and
 * path attached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
  public class SetASPNetWildcardMappingStep : DeploymentStep
  {
    protected long SiteId { get; set; }

    protected string VirtualPath { get; set; }

    protected IIISManager IIISManager { get; set; }

    public SetASPNetWildcardMappingStep(
        long siteId,
        string virtualPath,
        IIISManager manager)
    {
      if (!virtualPath.IsWellFormedVirtualPath()) throw new ArgumentNullException("virtualPath");
      if (manager == null) throw new ArgumentNullException("manager");

      SiteId = siteId;
      VirtualPath = virtualPath;

      IIISManager = manager;
    }

    public override void Execute(IDictionary<string, object> propertyBag)
    {
      Trace.WriteLine("SetASPNetWildcardMappingStep:Execute starts");
      Trace.WriteLine("Setting ASP.Net ISAPI wild card handler.");

      // The lookup happens in Execute rather than in the constructor, so an application created by
      // an earlier step in the same run is found.
      IWebApplication createdWebApp = IIISManager.FindApplication(SiteId, VirtualPath);
      if (createdWebApp == null)
        throw new WebApplicationNotFoundException{SiteId = SiteId, VirtualPath = VirtualPath};

      IIISManager.SetAspNetWildcardMapping(createdWebApp);

      Trace.WriteLine("SetASPNetWildcardMappingStep:Install ends");
    }
  }
}
