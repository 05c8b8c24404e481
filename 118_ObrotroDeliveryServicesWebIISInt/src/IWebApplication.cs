using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    /// <summary>
    /// An application within a site, with its pool name and folder.
    /// </summary>
    public interface IWebApplication
    {
        IWebSite WebSite { get; }
        string VirtualPath { get; }
        string Name { get; }
        string AppPool { get; }
        string Folder { get; }
        IList<IVirtualDirectory> VirtualDirectories { get; }

        /// <param name="authenticationMetadata">Dictionary with keys as AuthFlags like {AuthFlags.AuthAnonymous, AuthFlags.AuthBasic} 
        /// and value as Dictionary of string key-value pairs to be set for the corresponding Auth Option.
        /// Sample Values,
        /// key="AuthFlags.AuthMD5", Value={key="realm", value="My Configured Realm"}
        /// key="AuthFlags.AuthBasic", Value={key="realm", value="My Configured Realm"}
        /// key="AuthFlags.AuthNTLM", Value={key="useKerberos", value=true}, Value={key="enable128BitCredential", value=true}
        /// </param>
        void SetFolderAuthFlags(string path, AuthFlags flags, Dictionary<AuthFlags, Dictionary<string, string>> authenticationMetadata = null);

        /// <summary>
        /// Same flags as for folders, applied to a single file path.
        /// </summary>
        void SetFileAuthFlags(string path, AuthFlags flags);

        void SetVirtualFolderAuthFlags(string path, AuthFlags flags);

        void SetDefaultDocuments(string path, IEnumerable<string> defaultDocuments);
    }
}
