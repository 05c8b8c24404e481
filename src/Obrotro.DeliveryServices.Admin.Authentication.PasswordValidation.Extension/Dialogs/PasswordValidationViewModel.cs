// The password validation dialog's view model: the methods offered, the one chosen, its configuration (the
// dialog's extra button) and its check before the dialog closes.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Obrotro.DeliveryServices.Admin.Authentication.PasswordValidation.Extension.Dialogs
{
    public class PasswordValidationViewModel : CustomMessageBoxViewModel
    {
        private PasswordValidationMethodBase selectedMethod;

        public PasswordValidationViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
            ExtraText = "Configure...";
            ExtraCommand = new DelegateCommand<object>(o => SelectedMethod.Configure());
            ExtraButtonVisibility = Visibility.Visible;
        }

        public IList<PasswordValidationMethodBase> Methods { get; private set; }

        public PasswordValidationMethodBase SelectedMethod
        {
            get { return selectedMethod; }
            set
            {
                selectedMethod = value;
                ExtraButtonEnabled = value != null && value.IsConfigurable;
                InvokePropertyChanged("SelectedMethod");
            }
        }

        public void SetMethods(IList<PasswordValidationMethodBase> methods, PasswordValidationMethodBase selected)
        {
            Methods = methods;
            InvokePropertyChanged("Methods");
            SelectedMethod = selected ?? methods.FirstOrDefault();
        }

        protected override void ValidateInternal()
        {
            string reason = null;
            IsValid = SelectedMethod != null && SelectedMethod.IsValid(out reason);
            InvalidReason = reason;
        }
    }
}
