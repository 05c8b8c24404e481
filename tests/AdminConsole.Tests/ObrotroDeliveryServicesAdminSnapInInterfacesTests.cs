using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Presentation;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Xunit;

namespace AdminConsole.Tests.SnapIn
{
    /// <summary>IoC is static, so these run in the same non-parallel collection as the other IoC tests.</summary>
    [Collection("AdminUtil statics")]
    public class PluggableScopeNodeViewTests : IDisposable
    {
        private readonly EventAggregator events = new EventAggregator();
        private readonly Navigator navigator = new Navigator();

        public PluggableScopeNodeViewTests()
        {
            Logger.SetLogger(new NullLogger());
            IoC.SetContainer(new UnityContainer());
            IoC.RegisterInstance<IEventAggregator>(events);
            IoC.RegisterInstance<INavigator>(navigator);
            IoC.RegisterType<IMessageBoxProvider, MessageBoxProvider>();
        }

        public void Dispose() { IoC.SetContainer(null); }

        [Fact]
        public void ViewBuildsSelectionActionsAndBecomesTheSelectedViewWhenShown()
        {
            var view = new View();
            var changes = 0;
            view.ContextChanged += () => changes++;

            view.Context = "store1";
            view.Show();
            view.Show();

            Assert.Equal(new[] { "Remove" }, view.SelectionData.ActionsPaneItems.Cast<SyncAction>().Select(a => a.DisplayName));
            Assert.Equal(1, changes);
            Assert.Equal(1, view.Initialized);
            Assert.Same(view, navigator.SelectedView);
        }

        [Fact]
        public void ViewModelFollowsRefreshEventsOfItsOwnService()
        {
            var model = new ViewModel();

            events.GetEvent<ServiceRefreshFailedEvent>().Publish(new ServiceRefreshEventArgs("Stores", new Exception("down")));
            Assert.True(model.IsLoading);
            Assert.Null(model.RefreshErrorViewModel);

            events.GetEvent<ServiceRefreshFailedEvent>().Publish(new ServiceRefreshEventArgs("Roaming", new Exception("down")));
            Assert.False(model.IsLoading);
            Assert.Equal("down", model.RefreshErrorViewModel.ErrorDescription);

            events.GetEvent<ServiceRefreshStartedEvent>().Publish(new ServiceRefreshEventArgs("Roaming"));
            Assert.True(model.IsLoading);
        }

        private class View : PluggableScopeNodeViewBase
        {
            public int Initialized;

            public void Show() { OnShow(); }
            protected override void InitializeView() { Initialized++; }

            protected override IList<ActionsPaneItemWrapper> GetViewActions()
            {
                return new[] { ScopeNodeActionHelper.CreateAction("remove", "Remove", "", null) };
            }
        }

        private class ViewModel : PluggableScopeNodeViewModelBase
        {
            protected override bool IsForMe(ServiceEventArgs eventArgs) { return eventArgs.IsForRoaming(); }
        }

        private class Navigator : INavigator
        {
            public void Register(IPluggableScopeNode scopeNode) { }
            public void Clear() { }
            public void ShowNode(string pluginName) { }
            public void ShowRootNode() { }
            public IPluggableScopeNodeView SelectedView { get; set; }
        }
    }

    public class PropertyChangingEventArgsTests
    {
        [Fact]
        public void CancelMessagesAccumulateTrimmedAndDistinct()
        {
            var args = new PropertyChangingEventArgs("Mode", OperationMode.Full);
            Assert.Equal(string.Empty, args.CancelMessage);

            args.CancelMessage = " In use. ";
            args.CancelMessage = "In use.";
            args.CancelMessage = "  ";
            args.CancelMessage = "Locked.";

            Assert.Equal("In use." + Environment.NewLine + Environment.NewLine + "Locked.", args.CancelMessage);
        }
    }
}
