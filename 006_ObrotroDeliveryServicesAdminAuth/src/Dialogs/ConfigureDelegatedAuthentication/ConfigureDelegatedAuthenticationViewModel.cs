/*
 * View model holding one choice: whether credential validation is fully delegated. On validation
 * it publishes that choice as a property-changing event through the shared event aggregator, so
 * any subscriber can veto it.
 */
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Dialogs.ConfigureDelegatedAuthentication
{
    public class ConfigureDelegatedAuthenticationViewModel: CustomMessageBoxViewModel
    {
        private readonly IEventAggregator eventAggregator;

        public ConfigureDelegatedAuthenticationViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            // The aggregator comes from the IoC container rather than the constructor, so it must
            // be registered before this dialog is created.
            eventAggregator = IoC.Resolve<IEventAggregator>();
        }

        public bool FullyDelegateCredentialValidation { get; set; }

        protected override void ValidateInternal()
        {
            var args = new PropertyChangingEventArgs("ConfigureDelegatedAuthentication", FullyDelegateCredentialValidation);
            eventAggregator.GetEvent<PropertyChangingEvent>().Publish(args);
            // The args object is read after Publish returns, so a subscriber that sets Cancel
            // leaves the dialog invalid.
            IsValid = !args.Cancel;
        }
    }
}
