/*
 * Abstract base for framework-property cmdlets; it adds only a noun constant to DSCmdletBase.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Framework
{
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;

    public abstract class DSFrameworkPropertyBase : DSCmdletBase
    {
        protected const string FrameworkPropertyNoun = "DSFrameworkProperty";
    }
}
