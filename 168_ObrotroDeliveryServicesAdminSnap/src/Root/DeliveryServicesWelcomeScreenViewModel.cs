/*
 * Holds the welcome screen's state, which changes only through aggregator events: a loading flag,
 * a refresh-error model and a console-disabled model. Each property raises PropertyChanged only
 * when its value actually changes. Assigning a new error or disabled model, including null, also
 * clears the loading flag, so any of these events ends the loading display.
 */
using System;
using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Microsoft.ManagementConsole;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Root
{
    public class DeliveryServicesWelcomeScreenViewModel : IScopeNodeView, INotifyPropertyChanged
    {
        private RefreshErrorViewModel refreshErrorViewModel;
        private ConsoleDisabledViewModel consoleDisabledViewModel;
        /// <summary>
        /// Starts as true so the screen shows as loading until an event sets a state.
        /// </summary>
        private bool isLoading = true;

        /// <summary>
        /// Every new instance subscribes to the same three events.
        /// </summary>
        public DeliveryServicesWelcomeScreenViewModel()
        {
            this.EventAggregator = IoC.Resolve<IEventAggregator>();
            this.EventAggregator.GetEvent<WelcomeScreenLoadingEvent>().Subscribe(
                (b) =>
                {
                    this.IsLoading = b;
                });

            this.EventAggregator.GetEvent<WelcomeScreenErrorEvent>().Subscribe(
                (model) =>
                {
                    // A published null clears the error model. If the error model was previously
                    // set, the setter also turns loading off.
                    this.RefreshErrorViewModel = model;
                });

            this.EventAggregator.GetEvent<ConsolePropertyChangedEvent>().Subscribe(this.OnConsolePropertyChanged);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public FormView View
        {
            get;
            set;
        }

        public RefreshErrorViewModel RefreshErrorViewModel
        {
            get
            {
                return this.refreshErrorViewModel;
            }

            set
            {
                // This is a reference comparison. Publishing the same instance again does nothing,
                // and it does not clear IsLoading either.
                if (this.refreshErrorViewModel != value)
                {
                    this.refreshErrorViewModel = value;
                    this.RaisePropertyChanged("RefreshErrorViewModel");
                    this.IsLoading = false;
                }
            }
        }

        private void OnConsolePropertyChanged(ConsolePropertyChangedEventArgs args)
        {
            // Changes to other console properties are ignored.
            if (args.Property != ConsoleProperty.IsEnabled)
            {
                return;
            }

            // A boxed bool converts directly. A null NewValue converts to false, so it counts as
            // disabled.
            var enabled = Convert.ToBoolean(args.NewValue);
            if (enabled)
            {
                this.ConsoleDisabledViewModel = null;
            }
            else
            {
                // The console's disabled state is shown by having a non-null model here, and the
                // enabled state by null.
                this.ConsoleDisabledViewModel = IoC.Resolve<ConsoleDisabledViewModel>();
            }
        }

        public ConsoleDisabledViewModel ConsoleDisabledViewModel
        {
            get
            {
                return this.consoleDisabledViewModel;
            }

            set
            {
                if (this.consoleDisabledViewModel != value)
                {
                    this.consoleDisabledViewModel = value;
                    this.RaisePropertyChanged("ConsoleDisabledViewModel");
                    // Runs for any change, including clearing to null, so reporting either enabled
                    // or disabled ends loading.
                    this.IsLoading = false;
                }
            }
        }

        public bool IsLoading
        {
            get
            {
                return this.isLoading;
            }

            set
            {
                if (this.isLoading != value)
                {
                    this.isLoading = value;
                    this.RaisePropertyChanged("IsLoading");
                }
            }
        }

        private IEventAggregator EventAggregator
        {
            get;
            set;
        }

        private void RaisePropertyChanged([Localizable(false)] string propertyName)
        {
            // When there are no subscribers, the notification is simply skipped.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
