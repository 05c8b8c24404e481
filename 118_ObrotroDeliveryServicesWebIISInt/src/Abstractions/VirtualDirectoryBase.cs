/*
 * Settable implementation of IVirtualDirectory; all three properties are virtual, so subclasses
 * can override them.
 */
namespace Obrotro.DeliveryServices.Web.IISInterfaces.Abstractions
{
    public class VirtualDirectoryBase : IVirtualDirectory
    {

        public virtual string VirtualPath { get; set; }

        public virtual string AbsoluteVirtualPath { get; set; }

        public virtual string PhysicalPath { get; set; }
    }
}
