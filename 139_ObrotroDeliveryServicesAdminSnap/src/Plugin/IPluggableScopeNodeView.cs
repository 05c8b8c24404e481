/*
 * A scope node view that also exposes a read-only Context and the pluggable scope node it belongs
 * to.
 */
namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    public interface IPluggableScopeNodeView : IScopeNodeView
    {
        #region Properties

        object Context
        {
            get;
        }

        IPluggableScopeNode PluggableScopeNode
        {
            get;
        }

        #endregion Properties
    }
}
