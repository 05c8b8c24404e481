/*
 * Describes a web application by virtual path, name, app pool and folder, with its owning site and
 * virtual directories. Clone makes a deep copy of it.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    public class WebApplication : IConfigObject
    {
        public string VirtualPath { get; set; }

        public string Name { get; set; }

        public string AppPool { get; set; }

        public string Folder { get; set; }

        public IISSite WebSite { get; set; }

        public List<VirtualDirectory> VirtualDirectories { get; set; }

        public WebApplication Clone()
        {
            // A null directory list stays null in the copy rather than becoming an empty list.
            // Otherwise each directory is cloned into a new list.
            var virDir = VirtualDirectories != null ? VirtualDirectories.Select(directory => directory.Clone()).ToList() : null;

            // The owning site is cloned too, so the copy does not point at this application's site
            // object.
            var clone = new WebApplication
                            {
                                Name = Name,
                                VirtualPath = VirtualPath,
                                AppPool = AppPool,
                                Folder = Folder,
                                VirtualDirectories = virDir,
                                WebSite = WebSite.Clone()
                            };
            return clone;
        }
    }
}
