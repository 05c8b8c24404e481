/*
 * Base view model for a plugin view that tracks loading and refresh errors. The constructor
 * subscribes to the refresh-started and refresh-failed events, and subclasses filter those events
 * through IsForMe. IsLoading starts true, and it is cleared by OnRefreshComplete or by assigning
 * an error model. Property changes are raised through INotifyPropertyChanged so bound views
 * update.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.ContextMenu;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions
{
    public abstract class PluggableScopeNodeViewModelBase : IScopeNodeView, INotifyPropertyChanged
    {
        protected PluggableScopeNodeViewModelBase()
        {
            EventAggregator = IoC.Resolve<IEventAggregator>();
            EventAggregator.GetEvent<ServiceRefreshStartedEvent>().Subscribe(OnRefreshStarted);
            EventAggregator.GetEvent<ServiceRefreshFailedEvent>().Subscribe(OnRefreshError);
            ContextMenuItems = new ObservableCollection<MenuItem>();
        }

        protected IEventAggregator EventAggregator { get; private set; }

        public ObservableCollection<MenuItem> ContextMenuItems { get; protected set; }

        private RefreshErrorViewModel refreshErrorViewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        FormView view;

        public FormView View
        {
            get { return view; }

            set
            {
                // Also stores the view on its scope node's View property. The value must not be
                // null, and its ScopeNode must implement IPluggableScopeNode.
                view = value;
                ((IPluggableScopeNode)view.ScopeNode).View = view;
            }
        }

        protected void RaisePropertyChanged([Localizable(false)] string propertyName)
        {
            // Copies the handler first, so it cannot become null between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected abstract bool IsForMe(ServiceEventArgs eventArgs);

        protected void OnRefreshError(ServiceRefreshEventArgs eventArgs)
        {
            if (IsForMe(eventArgs))
            {
                // A new model is assigned for each matching failure. ErrorDescription is filled
                // only when the payload is an Exception.
                var errorModel = new RefreshErrorViewModel();
                var exception = eventArgs.Payload as Exception;
                if (exception != null)
                {
                    errorModel.ErrorDescription = exception.Message;
                }

                RefreshErrorViewModel = errorModel;
            }
        }

        protected void OnRefreshStarted(ServiceRefreshEventArgs eventArgs)
        {
            if (IsForMe(eventArgs))
            {
                IsLoading = true;
            }
        }

        /// <summary>
        /// Applies no IsForMe filter and does nothing but clear IsLoading.
        /// </summary>
        protected void OnRefreshComplete(EventArgs args)
        {
            IsLoading = false;

        }

        public RefreshErrorViewModel RefreshErrorViewModel
        {
            get { return refreshErrorViewModel; }
            protected set
            {
                // Clears loading on every assignment, even when the same model is set again.
                IsLoading = false;
                if (refreshErrorViewModel != value)
                {
                    refreshErrorViewModel = value;
                    RaisePropertyChanged("RefreshErrorViewModel");
                }
            }
        }

        /// <summary>
        /// Starts true, so the view shows as loading until a refresh completes or fails.
        /// </summary>
        private bool isLoading = true;

        public bool IsLoading
        {
            get { return isLoading; }
            protected set
            {
                if (isLoading != value)
                {
                    isLoading = value;
                    RaisePropertyChanged("IsLoading");
                }
            }
        }
    }
}
