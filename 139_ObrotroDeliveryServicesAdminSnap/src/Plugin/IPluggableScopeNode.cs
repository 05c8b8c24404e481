namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    /// <summary>
    /// A plug-in's scope node as the console sees it: its framework side (name, modes, child
    /// plug-ins) and its runtime side (data, views, actions, extensions).
    /// </summary>
    public interface IPluggableScopeNode : IPluggableScopeNodeFramework, IPluggableScopeNodeOperation
    {
    }
}
