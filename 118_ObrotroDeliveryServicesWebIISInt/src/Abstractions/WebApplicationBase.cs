/*
 * Abstract web application record. The identity properties are plain settable values, while the
 * four auth and default-document operations are abstract, so each concrete IIS manager decides how
 * they reach the server. Only SetFolderAuthFlags takes optional per-flag metadata, which defaults
 * to null.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions
{
    public abstract class WebApplicationBase : IWebApplication
    {
        public IWebSite WebSite { get; set; }

        public string VirtualPath { get; set; }

        public string Name { get; set; }

        public string AppPool { get; set; }

        public string Folder { get; set; }

        public IList<IVirtualDirectory> VirtualDirectories { get; set; }

        public abstract void SetFolderAuthFlags(string path, AuthFlags flags,
            Dictionary<AuthFlags, Dictionary<string, string>> authenticationMetadata = null);

        public abstract void SetFileAuthFlags(string path, AuthFlags flags);

        public abstract void SetVirtualFolderAuthFlags(string path, AuthFlags flags);

        public abstract void SetDefaultDocuments(string path, IEnumerable<string> defaultDocuments);
    }
}
