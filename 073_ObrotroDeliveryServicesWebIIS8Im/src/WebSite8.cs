/*
 * Maps a virtual path in an IIS site to a physical folder and tells whether that virtual path is
 * already taken. CheckIfVirtualPathIsFree calls GetDefaultFolderStructure, which strips trailing
 * segments off the path until some prefix is found by GetAssociatedFolderPath. That prefix is
 * either an application's path or a virtual directory's absolute path. The folder of the owning
 * application is then extended by the stripped segments. The free check then compares the full
 * path against every application and virtual directory of the site.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using Obrotro.DeliveryServices.Web.IIS8.Properties;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions;
using Obrotro.DeliveryServices.Web.IISInterfaces.Diagnostics;
using Obrotro.DeliveryServices.Web.IISInterfaces.Properties;
using Microsoft.Web.Administration;
using Application = Microsoft.Web.Administration.Application;
using Resources = Obrotro.DeliveryServices.Web.IIS8.Properties.Resources;

namespace Obrotro.DeliveryServices.Web.IIS8.Impl
{
    /// <summary>
    /// Holds the site's physical path and default pool name as settable properties; the path
    /// helpers below are static and work only through the IWebSite they are given.
    /// </summary>
    public class WebSite8 : WebSiteBase
    {
        public string PhysicalPath { get; set; }
        public string DefaultApplPoolName { get; set; }

        public static IWebApplication FindWebApplicationAtVirtualPath(IWebSite site, string virtualPath)
        {
            // Matches case-insensitively and returns null when no application sits at exactly this
            // path.
            return site.Applications.FirstOrDefault(application => application.VirtualPath.Equals(virtualPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the folder of the application that owns virtualPath, or an empty string when
        /// nothing matches; the out values are only filled on a match.
        /// </summary>
        private static string GetAssociatedFolderPath(IWebSite site, string virtualPath,
            out string parentVirtualPath, out string parentPhysicalPath, out bool isVirtualDirPath, out string virtualDirPath)
        {
            parentPhysicalPath = String.Empty;
            parentVirtualPath = String.Empty;
            isVirtualDirPath = false;
            virtualDirPath = String.Empty;

            if (String.IsNullOrEmpty(virtualPath))
            {
                // A null or empty prefix stands for the site root, so the last step of the
                // caller's walk looks up the root application.
                virtualPath = "/";
            }
            foreach (IWebApplication webApplication in site.Applications)
            {
                if (webApplication.VirtualPath.Equals(virtualPath, StringComparison.OrdinalIgnoreCase))
                {
                    parentPhysicalPath = webApplication.Folder;
                    parentVirtualPath = webApplication.VirtualPath;
                    return webApplication.Folder;
                }
                // When the path is a virtual directory, the application's folder is still what
                // gets returned; virtualDirPath carries the directory's own path so the caller can
                // append it.
                IVirtualDirectory virtualDirectory = webApplication.VirtualDirectories.Where(vd => vd.AbsoluteVirtualPath.Equals(virtualPath, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (virtualDirectory != null)
                {
                    parentPhysicalPath = webApplication.Folder;
                    parentVirtualPath = webApplication.VirtualPath;
                    isVirtualDirPath = true;
                    virtualDirPath = virtualDirectory.VirtualPath;
                    return webApplication.Folder;
                }
            }
            return String.Empty;
        }

        public static String GetDefaultFolderStructure(IWebSite site, string virtualPath,
                                                       out List<string> foldersToCreate,
                                                       out string parentVirtualPath, out string parentPhysicalPath)
        {
            if (site == null) throw new ArgumentNullException("site");

            if (!virtualPath.IsWellFormedVirtualPath())
            {
                throw new ArgumentOutOfRangeException("virtualPath", string.Format(Resources.ExMsgIllFormedVirtualPath, virtualPath));
            }

            foldersToCreate = new List<string>();
            string folderPath;
            // A leading slash yields an empty first element, e.g. "/a/b/c" splits into "", "a",
            // "b", "c".
            string[] directories = virtualPath.Split(new[] { '/' });
            StringBuilder sb = new StringBuilder();
            int count = 0;
            do
            {
                sb.Remove(0, sb.Length);
                count += 1;
                // Builds the first Length - count + 1 elements into a prefix: for "/a/b/c" count 1
                // gives "/a/b/c", count 2 gives "/a/b", count 3 gives "/a", count 4 gives "" (the
                // root).
                for (int i = directories.Length - count; i >= 0; i--)
                {
                    if (!string.IsNullOrEmpty(directories[directories.Length - i - count]))
                        sb.AppendFormat("/{0}", directories[directories.Length - i - count]);
                }
                bool isVirtualDirPath;
                string virtualDirPath;
                folderPath = GetAssociatedFolderPath(site, sb.ToString(), out parentVirtualPath, out parentPhysicalPath, out isVirtualDirPath, out virtualDirPath);
                // The loop ends only once some prefix maps to an application or virtual directory,
                // with the root as the last candidate.
                if (!String.IsNullOrEmpty(folderPath))
                {
                    StringBuilder sb1 = new StringBuilder();
                    StringBuilder sb2 = new StringBuilder();

                    if (isVirtualDirPath)
                    {
                        sb1.AppendFormat(virtualDirPath.Replace("/", "\\"));
                        sb2.Append(virtualDirPath);
                    }
                    // Re-adds the count - 1 stripped segments: if "/a" matched for "/a/b/c", sb1
                    // becomes "\b\c" and foldersToCreate gets "/b" then "/b/c", relative to the
                    // matched node.
                    for (int i = count; i > 1; i--)
                    {
                        sb1.AppendFormat("\\{0}", directories[directories.Length - i + 1]);
                        sb2.AppendFormat("/{0}", directories[directories.Length - i + 1]);
                        foldersToCreate.Add(sb2.ToString());
                    }

                    // Drops any entry equal to the virtual directory's own path so only folders
                    // below it are listed.
                    foldersToCreate.Remove(virtualDirPath);
                    // The result is the owning application's folder plus the relative part, with
                    // any environment variables in the folder expanded.
                    folderPath = Environment.ExpandEnvironmentVariables(string.Format("{0}{1}", folderPath, sb1));
                }
            }
            while (String.IsNullOrEmpty(folderPath));

            IisTracer.Tracer.WriteVerbose(string.Format("[IIS8.WebSite8.GetDefaultFolderStructure] The Default file path for '{0}' under website '{1}' is '{2}'.", virtualPath, site.Name, folderPath));

            return folderPath;
        }

        /// <summary>
        /// Checks to see if the virtual path is used in the web site.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public static bool CheckIfVirtualPathIsFree(IWebSite webSite, string virtualPath)
        {
            // The caller only needs the yes/no answer, so the extra results land in locals that
            // are discarded.
            List<string> nodes = new List<string>();
            string parentphysicalpath = string.Empty;
            string parentphysicalapptVirtualPath = string.Empty;
            string applicationPath = string.Empty;
            
            return CheckIfVirtualPathIsFree(webSite, virtualPath, ref nodes, ref parentphysicalpath, ref parentphysicalapptVirtualPath, ref applicationPath);
        }

        /// <summary>
        /// Checks to see if the virtual path is used, and also returns the default folder structure for the path
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public static bool CheckIfVirtualPathIsFree(IWebSite webSite, string virtualPath, ref List<string> virtualPathsInNode, ref string parentPhysicalPath, ref string parentVirtualpath, ref string applicationFilePath)
        {
            if (webSite == null)
            {
                IisTracer.Tracer.WriteError("[IIS8.WebSite8.CheckIfVirtualPathIsFree] The web site was not specified.");
                throw new ArgumentNullException("webSite");
            }

            IisTracer.Tracer.WriteVerbose(string.Format("[IIS8.WebSite8.CheckIfVirtualPathIsFree] SiteId: {0} virtualPath: '{1}'",
                                               webSite.Id, virtualPath));

            // This comparison is exact and case-sensitive and runs before any site lookup.
            if (virtualPath.Equals("/"))
            {
                // root virtual path is always in use.
                IisTracer.Tracer.WriteVerbose(
                    string.Format("[IIS8.WebSite8.CheckIfVirtualPathIsFree] The virtual path '{0}' is the root so is considered to be in use.", virtualPath));
                
                return false;
            }
            try
            {
                // Fills every ref output as a side effect; it throws for an ill-formed path, and
                // the catch below logs that and rethrows it.
                applicationFilePath = GetDefaultFolderStructure(webSite, virtualPath, out virtualPathsInNode, out parentVirtualpath, out parentPhysicalPath);
                // parentVirtualpath is the application path found by the walk, or the owning
                // application's path when a virtual directory matched.
                IWebApplication parentapplication = FindWebApplicationAtVirtualPath(webSite, parentVirtualpath);
                if (parentapplication != null)
                {
                    foreach (IVirtualDirectory virtualDir in parentapplication.VirtualDirectories)
                    {
                        // Relative paths that are already virtual directories of the parent
                        // application are not folders to create, so they are taken out of the
                        // list.
                        virtualPathsInNode.Remove(virtualDir.VirtualPath);
                    }
                }
         
                foreach (IWebApplication application in webSite.Applications)
                {
                    // make sure application matches path
                    if (virtualPath.Equals(application.VirtualPath, StringComparison.OrdinalIgnoreCase))
                    {
                        IisTracer.Tracer.WriteVerbose(
                            string.Format("[IIS8.WebSite8.CheckIfVirtualPathIsFree] The virtual path '{0}' is in use and not available.", virtualPath));
                        return false;
                    }

                    // make sure virtual dir is available
                    if (application.VirtualDirectories.Any(vd => virtualPath.Equals(vd.VirtualPath, StringComparison.OrdinalIgnoreCase)))
                    {
                        IisTracer.Tracer.WriteVerbose(
                            string.Format("[IIS8.WebSite8.CheckIfVirtualPathIsFree] The virtual path '{0}' is in use and not available.", virtualPath));
                        return false;
                    }
                }
                // Reaching here means no application or virtual directory of the site has this
                // path, while the ref outputs still describe where its folder would go.
                return true;
            }
            catch (Exception ex)
            {
                // Logs the site id, the path and the exception, then rethrows it unchanged so the
                // caller still sees the failure.
                IisTracer.Tracer.WriteError(string.Format("[IIS8.WebSite8.CheckIfVirtualPathIsFree] Exception for siteId {0} and virtual path '{1}' was: {2}", webSite.Id, virtualPath, ex));
                throw;
            }
        }
    }
}
