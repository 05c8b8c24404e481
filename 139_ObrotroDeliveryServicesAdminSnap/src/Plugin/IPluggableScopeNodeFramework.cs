/*
 * Contract for a plugin's node in the MMC scope tree. Name, description, icon source and view are
 * settable, while the node, both modes and the child plugins are read-only. Plugins yields further
 * frameworks of the same type, so nodes can nest. InitializeScopeNode receives the console's mode,
 * InitializeScopeNodeData takes nothing, and OnRefresh receives an MMC AsyncStatus for
 * asynchronous progress.
 */
using System.Collections.Generic;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    public interface IPluggableScopeNodeFramework
    {
        #region Properties

        string PluginName
        {
            get;
            set;
        }

        string PluginDescription
        {
            get;
            set;
        }

        string PluginIconSource
        {
            get;
            set;
        }

        ScopeNode ScopeNode
        {
            get;
        }

        View View
        {
            get;
            set;
        }
        
        OperationMode AdminConsoleMode
        {
            get;
        }

        OperationMode Mode
        {
            get;
        }

        IEnumerable<IPluggableScopeNodeFramework> Plugins
        {
            get;
        }

        #endregion Properties

        #region Methods

        void InitializeScopeNode(OperationMode adminConsoleMode);
        void InitializeScopeNodeData();
        void OnRefresh(AsyncStatus status);

        #endregion Methods
    }
}
