/*
 * Deployment step that applies IIS authentication flags from a feature's template file tree to the
 * folders and files of an existing web application. Execute handles the template root at "/",
 * SetFilePermissions covers each folder's files, and RecurseSetPermissions walks child folders
 * depth-first, building paths relative to the application. A folder's flags may carry extra Basic
 * authentication data from GetAuthenticationMetadata, which formats a realm from a feature
 * property and the tenant id. Negative flag values mean the entry is left untouched, and RollBack
 * undoes nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Deployment;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Web.Deployment.Exceptions;
using Obrotro.DeliveryServices.Web.IISInterfaces;

namespace Obrotro.DeliveryServices.Framework.Web.Deployment.WebSteps
{
  public class SetIISAuthFlagsStep : DeploymentStep
  {
    #region Properties

    private const string httpBasicRealmKey = "realm";
    private const string HttpBasicRealmStringPackageKey = "httpBasicRealmString";
    /// <summary>
    /// Fed into the realm format string; Guid.Empty turns realm data off entirely.
    /// </summary>
    private readonly Guid tennantId; 

    protected FeatureClass FeatureClass { get; set; }
    protected IIISManager IIISManager { get; set; }
    protected long SiteId { get; set; }
    protected string VirtualPath { get; set; }

    #endregion

    #region CTORs

    public SetIISAuthFlagsStep(long siteId, string virtualPath, IIISManager iisManager, FeatureClass featureClass, Guid tennantId)
    {

      if (!virtualPath.IsWellFormedVirtualPath()) throw new ArgumentNullException("virtualPath");
      if (iisManager == null) throw new ArgumentNullException("iisManager");
      if (featureClass == null) throw new ArgumentNullException("featureClass");

      SiteId = siteId;
      VirtualPath = virtualPath;

      IIISManager = iisManager;
      FeatureClass = featureClass;
      this.tennantId = tennantId;
    }

    #endregion

    #region DeploymentStep Implementation

    public override void Execute(IDictionary<string, object> propertyBag)
    {
      IWebApplication webApp = IIISManager.FindApplication(SiteId, VirtualPath);

      if (webApp == null)
      {
        Trace.WriteLine(string.Format("Failed to find the required web application at {0} {1}", SiteId, VirtualPath));
        throw new WebApplicationNotFoundException { SiteId = SiteId, VirtualPath = VirtualPath };
      }

      try
      {
        FolderDTO templateFolder = FeatureClass.TemplateFiles;
        // Negative AuthFlags on the root leave the application root as is, but its files and child
        // folders are still processed.
        if (templateFolder.AuthFlags >= 0)
        {
          Dictionary<AuthFlags, Dictionary<string, string>> authData = GetAuthenticationMetadata(templateFolder);
          //Really not entirely sure why this doesn't need to recurse. The call doesn't seem to
          //recurse via the UI.
          webApp.SetFolderAuthFlags("/", SafeConvertAuthFlags(templateFolder.AuthFlags), authData);
        }

        // Root-level files are addressed with an empty parent, so a file named "default.aspx"
        // becomes "/default.aspx".
        SetFilePermissions(webApp, "", templateFolder.Files);

        foreach (FolderDTO childTemplateFolder in templateFolder.Folders)
        {
          RecurseSetPermissions(webApp, "", childTemplateFolder);
        }
      }
      catch (Exception ex)
      {
        Trace.WriteLine("Exception in SetIISAuthFlagsStep::Install " + ex);
        throw;
      }
    }

    private void RecurseSetPermissions(IWebApplication application, string parentVirtualPath, FolderDTO folder)
    {
      // With parentVirtualPath "/bin" and folder "sub", this yields "/bin/sub"; a top-level folder
      // "bin" gets "/bin" from the empty root parent.
      string folderVirtualPath = parentVirtualPath + "/" + folder.Name;

      if (folder.AuthFlags >= 0)
      {
        Dictionary<AuthFlags, Dictionary<string, string>> authData = GetAuthenticationMetadata(folder);
        application.SetFolderAuthFlags(folderVirtualPath, SafeConvertAuthFlags(folder.AuthFlags), authData);
      }

      SetFilePermissions(application, folderVirtualPath, folder.Files);

      foreach (FolderDTO childFolder in folder.Folders)
      {
        RecurseSetPermissions(application, folderVirtualPath, childFolder);
      }
    }

    /// <summary>
    /// If Basic Authentication for this folder, then
    /// return a specific Realm Key otherwise empty dictionary
    /// </summary>
    private Dictionary<AuthFlags, Dictionary<string, string>> GetAuthenticationMetadata(FolderDTO folder)
    {
      Dictionary<AuthFlags, Dictionary<string, string>> authData = new Dictionary<AuthFlags, Dictionary<string, string>>();
      AuthFlags flags = SafeConvertAuthFlags(folder.AuthFlags);

      // The first feature property whose Name matches exactly, case included, supplies the realm
      // format string.
      Property HttpBasicRealmStringPackageProperty = FeatureClass.Properties.FirstOrDefault(prop => prop.Name.Equals(HttpBasicRealmStringPackageKey));
      
      // All three conditions are needed: Basic enabled in this folder's flags, a non-empty tenant
      // id, and the property present. Otherwise the dictionary stays empty and only the flags are
      // applied. For example, a property value of "Tenant {0}" gives a realm of "Tenant " followed
      // by the tenant Guid in its default format.
      if (flags.IsBasicEnabled() && tennantId != Guid.Empty && HttpBasicRealmStringPackageProperty != null)
      {
        authData.Add(AuthFlags.AuthBasic, new Dictionary<string, string>
        {
          { httpBasicRealmKey , string.Format(HttpBasicRealmStringPackageProperty.Value, tennantId)}
        });
      }
      
      return authData;
    }

    private static void SetFilePermissions(IWebApplication application, string folderVirtualPath, IEnumerable<FileDTO> files)
    {
      foreach (var file in files)
      {
        if (file.AuthFlags < 0) continue;

        string filePath = folderVirtualPath + "/" + file.Name;
        application.SetFileAuthFlags(filePath, SafeConvertAuthFlags(file.AuthFlags));
      }
    }

    /// <summary>
    /// Any exception from the conversion, whatever its type, is replaced by
    /// InvalidAuthFlagsException carrying the raw value, so callers deal with one exception type
    /// for bad data.
    /// </summary>
    public static AuthFlags SafeConvertAuthFlags(long longFlags)
    {
      try
      {
        return AuthFlagsExtensions.FromLong(longFlags);
      }
      catch
      {
        Trace.WriteLine(string.Format("Invalid authflags representation: {0}", longFlags));
        throw new InvalidAuthFlagsException(longFlags);
      }
    }

    public override void RollBack()
    {
      // We can't restore these in any intelligent way, so just let them go
      Trace.WriteLine("SetIISAuthFlagsStep::RollBack starts and ends. (Nothing to do)");
    }

    #endregion
  }
}
