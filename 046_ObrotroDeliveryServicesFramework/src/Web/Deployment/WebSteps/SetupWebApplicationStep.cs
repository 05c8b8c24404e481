/*
 * Deployment step that creates a web application at a virtual path on an existing IIS site and
 * sets its default documents. CheckPrerequisites rejects the step when an application already
 * exists at that path or the site is missing. Execute relies on that check, since it uses the site
 * without testing for null. The created application is kept in CreatedWebApplication so RollBack
 * can destroy it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
  public class SetupWebApplicationStep : DeploymentStep
  {
    /// <summary>
    /// Stays null until CreateApplication returns, which is how RollBack tells whether there is
    /// anything to undo.
    /// </summary>
    protected IWebApplication CreatedWebApplication { get; set; }
    protected IIISManager IISManager { get; set; }
    /// <summary>
    /// Passed to CreateApplication as given, null included; the constructor does not check it.
    /// </summary>
    protected string OptionalInstallFolder { get; set; }
    protected long SiteId { get; set; }
    protected string VirtualPath { get; set; }
    protected IEnumerable<String> DefaultDocuments { get; set; }

    public SetupWebApplicationStep(
      long siteId,
      string virtualPath,
      IIISManager iisManager,
      string optionalInstallFolder,
      IEnumerable<String> defaultDocuments)
    {
      if (!virtualPath.IsWellFormedVirtualPath()) throw new ArgumentOutOfRangeException("virtualPath");
      if (iisManager == null) throw new ArgumentNullException("iisManager");

      SiteId = siteId;
      VirtualPath = virtualPath;

      IISManager = iisManager;
      OptionalInstallFolder = optionalInstallFolder;
      DefaultDocuments = defaultDocuments;
    }

    public override void CheckPrerequisites()
    {
      base.CheckPrerequisites();

      IWebApplication existingApp = IISManager.FindApplication(SiteId, VirtualPath);
      if (existingApp != null)
      {
        Trace.WriteLine("There is already a web app at " + SiteId + " " + VirtualPath);
        throw new WebApplicationAlreadyExists
        {
          SiteId = SiteId,
          VirtualPath = VirtualPath
        };
      }

      IWebSite importedSite = IISManager.FindSite(SiteId);
      if (importedSite == null)
      {
        Trace.WriteLine("There is no web site at site id: " + SiteId);
        throw new WebSiteNotFoundException
        {
          SiteId = SiteId
        };
      }
    }

    public override void Execute(IDictionary<string, object> propertyBag)
    {
      Trace.WriteLine("SetupWebApplicationStep:Install starts");
      IWebSite webSite = IISManager.FindSite(SiteId);
      CreatedWebApplication = IISManager.CreateApplication(webSite, VirtualPath, OptionalInstallFolder);
      // If setting default documents throws, CreatedWebApplication is already assigned, so a later
      // RollBack still removes the half-configured application.
      CreatedWebApplication.SetDefaultDocuments("/", DefaultDocuments);

      Trace.WriteLine("WebApplication is created at site " + SiteId + " VirtualPath: " + VirtualPath + " and has directory: " + CreatedWebApplication.Folder);
    }

    public override void RollBack()
    {
      Trace.WriteLine("SetupWebApplicationStep:RollBack starts");
      try
      {
        if (CreatedWebApplication != null)
        {
          Trace.WriteLine("Trying to destroy the previously created web application: " + CreatedWebApplication.WebSite.Id + " " + CreatedWebApplication.VirtualPath);
          IISManager.DestroyApplication(CreatedWebApplication);
        }
      }
      catch (Exception destroyException)
      {
        // Rollback failures are only traced, not rethrown, so a failed destroy leaves the
        // application in place without an exception reaching the caller.
        Trace.WriteLine("Web application creation rollback step failed due to exception: " + destroyException);
      }
      Trace.WriteLine("SetupWebApplicationStep:RollBack ends");
    }
  }
}
