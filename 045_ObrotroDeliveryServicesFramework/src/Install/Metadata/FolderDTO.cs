/*
 * XML-serializable descriptions of an install's folder tree and files, plus groups and name-value
 * properties. FolderDTO nests files and child folders recursively. Its two walks build full paths
 * by joining each folder's Name onto the path handed down from its parent, and they visit a
 * folder's files before descending into its child folders.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Obrotro.DeliveryServices.Framework.Install.Exceptions;

namespace Obrotro.DeliveryServices.Framework.Install.Metadata
{
    [Serializable()]
    public class FolderDTO
    {
        public FolderDTO()
        {
            Name = "";
            // Folders default AuthFlags to -1 whereas FileDTO defaults it to 0, so an omitted
            // attribute deserializes to different values for the two.
            AuthFlags = -1;
        }

        [System.Xml.Serialization.XmlAttribute("name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttribute("authFlags")]
        public long AuthFlags { get; set; }

        [System.Xml.Serialization.XmlAttribute("replicate")]
        public bool Replicate { get; set; }

        [System.Xml.Serialization.XmlAttribute("powerShellSdk")]
        public bool PowerShellSdk { get; set; }

        /// <summary>
        /// Null when the files element is absent; both walks below check for null before iterating.
        /// </summary>
        [System.Xml.Serialization.XmlArray("files")]
        [System.Xml.Serialization.XmlArrayItem("file")]
        public FileDTO[] Files { get; set; }

        [System.Xml.Serialization.XmlArray("folders")]
        [System.Xml.Serialization.XmlArrayItem("folder")]
        public FolderDTO[] Folders { get; set; }

        /// <summary>
        /// Adds to the given list the files of this FolderDTO object and any child FolderDTO objects
        /// that are already loaded as assemblies into the current AppDomain.
        /// </summary>
        public void FindLoadedAssemblies(string path, IList<string> loadedAssemblies)
        {
            // Only the top-level path can fail this check, because child paths come from
            // Path.Combine on a non-empty path and so are never empty.
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            if (loadedAssemblies == null)
                throw new ArgumentNullException("loadedAssemblies");

            if (Files != null)
            {
                foreach (var file in Files)
                {
                    string full = Path.Combine(path, file.Name);
                    // The full path of each file for which IsAssemblyLoaded returns true is
                    // appended; the caller's list is never cleared, so results accumulate across
                    // calls and duplicates are kept.
                    if (CodeLibraryUtilities.IsAssemblyLoaded(full))
                        loadedAssemblies.Add(full);
                }
            }

            if (Folders != null)
            {
                foreach (var folder in Folders)
                {
                    string subPath = Path.Combine(path, folder.Name);
                    // The recursion passes the same list down, so one list gathers matches from
                    // the whole subtree.
                    folder.FindLoadedAssemblies(subPath, loadedAssemblies);
                }
            }
        }

        /// <summary>
        /// Example: fromPath C:\a, a file x.dll and a child folder bin holding y.dll give
        /// C:\a\x.dll then C:\a\bin\y.dll; a folder's own files always come before those of its
        /// subfolders.
        /// </summary>
        public List<string> GetFullFileList(string fromPath)
        {
            if (string.IsNullOrEmpty(fromPath))
                throw new ArgumentNullException("fromPath");

            List<string> files = new List<string>();
            GetFileList(fromPath, files);
            return files;
        }

        private void GetFileList(string fromPath, List<string> files)
        {
            if (string.IsNullOrEmpty(fromPath))
                throw new ArgumentNullException("fromPath");

            if (Files != null)
            {
                foreach (FileDTO file in Files)
                {
                    files.Add(Path.Combine(fromPath, file.Name));
                }
            }

            if (Folders != null)
            {
                foreach (FolderDTO childFolder in Folders)
                {
                    // A child whose Name is empty combines to the parent path, so its files are
                    // listed as if they sat in the parent.
                    childFolder.GetFileList(Path.Combine(fromPath, childFolder.Name), files);
                }
            }
        }
    }

    [Serializable()]
    public class FileDTO
    {
        public FileDTO()
        {
            Name = "";
            AuthFlags = 0;
            Replicate = false;
            PowerShellSdkFile = false;
        }

        [System.Xml.Serialization.XmlAttribute("name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttribute("authFlags")]
        public long AuthFlags { get; set; }

        [System.Xml.Serialization.XmlAttribute("replicate")]
        public bool Replicate { get; set; }

        [System.Xml.Serialization.XmlAttribute("powerShellSdkFile")]
        public bool PowerShellSdkFile { get; set; }
    }

    [Serializable()]
    public class GroupDTO
    {
        public GroupDTO()
        {
            // Empty-string defaults instead of null make XmlSerializer write these attributes, as
            // empty values, even when they were never set.
            Name = string.Empty;
            Description = string.Empty;
        }

        [System.Xml.Serialization.XmlAttribute("name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttribute("description")]
        public string Description { get; set; }
    }

    /// <summary>
    /// Represents a key-value pair for a name-value pair list.
    /// </summary>
    [Serializable()]
    public class Property
    {
        public Property()
        {
            Name = string.Empty;
            Value = string.Empty;
        }

        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType = "string", AttributeName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of the property.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(DataType = "string", AttributeName = "value")]
        public string Value { get; set; }
    }
}
