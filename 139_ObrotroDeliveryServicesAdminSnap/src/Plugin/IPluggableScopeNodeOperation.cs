/*
 * Operations on a plugin scope node: setup and data loading, refresh with an MMC AsyncStatus,
 * building a WPF UserControl for a FormView, and supplying action-pane items. It also holds a
 * settable Context object and exposes the node's extensions as a mutable List.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Extensions;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin
{
    public interface IPluggableScopeNodeOperation
    {
        #region Properties        

        object Context
        {
            get;
            set;
        }

        #endregion Properties

        #region Methods

        void Initialize();
        void InitializeData();
        void Refresh(AsyncStatus status);
        UserControl GetViewControl(FormView view, string requestingPluginName);
        IList<ActionsPaneItemWrapper> GetActions();
        void RefreshActions();

        #endregion Methods

        #region Properties

        List<AdminConsoleExtensionBase> Extensions
        {
            get;
        }

        #endregion Properties
    }
}
