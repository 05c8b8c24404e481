namespace Obrotro.DeliveryServices.Web.IISInterfaces
{
    /// <summary>
    /// Virtual directory mapped under an application.
    /// </summary>
    public interface IVirtualDirectory
    {
        string VirtualPath { get; }

        /// <summary>
        ///     COM interop friendly VirtualPath property.
        /// </summary>
        string AbsoluteVirtualPath { get; }

        string PhysicalPath { get; }
    }
}
