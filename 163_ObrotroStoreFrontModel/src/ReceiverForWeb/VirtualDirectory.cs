using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// A virtual directory described by its relative path, its absolute path and the physical
    /// folder it maps to.
    /// </summary>
    public class VirtualDirectory : IConfigObject
    {
        /// <summary>
        /// The virtual path under the WebReceiver folder.
        /// For example: "wc" for the Receiver.
        /// </summary>
        public string VirtualPath { get; set; }

        /// <summary>
        /// The absolute virtual path under the default website.
        /// For example: "/Obrotro/StoreWeb/wi" for the Web Interface and "/Obrotro/Storefront/wc" for the WebReceiver
        /// Defaults to null if undefined.
        /// </summary>
        public string AbsoluteVirtualPath { get; set; }

        /// <summary>
        /// The full physical path where this URL maps to.
        /// Defaults to null if undefined.
        /// </summary>
        public string PhysicalPath { get; set; }

        /// <summary>
        /// All three paths are strings, so copying them gives an independent copy; null paths stay
        /// null.
        /// </summary>
        public VirtualDirectory Clone()
        {
            return new VirtualDirectory
            {
                VirtualPath = VirtualPath,
                AbsoluteVirtualPath = AbsoluteVirtualPath,
                PhysicalPath = PhysicalPath
            };
        }
    }
}
