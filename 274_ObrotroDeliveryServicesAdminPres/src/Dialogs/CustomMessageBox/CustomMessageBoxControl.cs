/*
 * Hosts a custom message box as an MMC OK/Cancel dialog. The constructor resolves a
 * CustomMessageBoxViewModel from the IoC container and binds it as DataContext, and callers then
 * fill it through SetParent and SetMessage. SetMessage stores the text and icon and lets
 * SetViewModelButtons choose button visibility and default labels. Only after that does it apply
 * any custom OK label, so a custom label replaces the default.
 */
using System.Windows;
using Obrotro.Console.CommonControls.DazzleResources;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
    public class CustomMessageBoxControl : MMCOkCancelDialog<CustomMessageBoxViewModel>
    {
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(CustomMessageBoxViewModel), typeof(CustomMessageBoxControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ParentProperty =
            DependencyProperty.Register("Parent", typeof(IMmcDialogView), typeof(CustomMessageBoxControl), new PropertyMetadata(null));

        static CustomMessageBoxControl()
        {
            // Points the default style key at this type, so WPF looks up the control template
            // keyed by CustomMessageBoxControl rather than the base dialog's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomMessageBoxControl), new FrameworkPropertyMetadata(typeof(CustomMessageBoxControl)));
        }

        public CustomMessageBoxControl()
        {
            // Each instance gets its own view model from the container, and DataContext is set
            // after it so bindings see that instance.
            ViewModel = IoC.Resolve<CustomMessageBoxViewModel>();

            DataContext = ViewModel;
        }

        public IMmcDialogView Parent
        {
            get { return (IMmcDialogView)GetValue(ParentProperty); }
            set { SetValue(ParentProperty, value); }
        }

        public void SetParent(IMmcDialogView parent)
        {
            // Hands the parent view to the view model rather than storing it in the Parent
            // dependency property.
            ViewModel.View = parent;
        }

        public void SetMessage(string title, string message, string okText, CustomMessageBoxButton button,
            CustomMessageBoxIcon icon)
        {
            ViewModel.Title = title;
            ViewModel.Message = message;
            ViewModel.Icon = icon;

            SetViewModelButtons(button);

            // Runs after SetViewModelButtons, which writes a default OK label. A null or empty
            // okText keeps that default, so YesNo stays labelled with the Yes resource.
            if (!string.IsNullOrEmpty(okText))
            {
                ViewModel.OkText = okText;
            }
        }

        private void SetViewModelButtons(CustomMessageBoxButton button)
        {
            switch (button)
            {
                case CustomMessageBoxButton.OKCancel:
                    ViewModel.OkButtonVisibility = Visibility.Visible;
                    ViewModel.OkText = Properties.Resources.OkCancelViewModel_OkCancelViewModel_OK;
                    ViewModel.CancelButtonVisibility = Visibility.Visible;
                    ViewModel.CancelText = Properties.Resources.OkCancelViewModel_OkCancelViewModel_Cancel;
                    break;

                case CustomMessageBoxButton.YesNo:
                    ViewModel.OkButtonVisibility = Visibility.Visible;
                    ViewModel.OkText = Properties.Resources.OkCancelViewModel_OkCancelViewModel_Yes;
                    ViewModel.CancelButtonVisibility = Visibility.Visible;
                    ViewModel.CancelText = Properties.Resources.OkCancelViewModel_OkCancelViewModel_No;
                    break;

                // Covers OK and any other value: one visible button that is also allowed to act as
                // cancel, with the Cancel button collapsed.
                default:
                    ViewModel.OkButtonVisibility = Visibility.Visible;
                    ViewModel.OkButtonAllowsCancel = true;
                    ViewModel.OkText = Properties.Resources.OkCancelViewModel_OkCancelViewModel_OK;
                    ViewModel.CancelButtonVisibility = Visibility.Collapsed;
                    break;
            }
        }
    }
}
