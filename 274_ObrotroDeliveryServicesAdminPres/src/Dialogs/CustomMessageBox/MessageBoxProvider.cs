/*
 * Shows modal message boxes and progress dialogs for the admin console. Each Show overload fills
 * in defaults (empty title, empty OK or cancel label, null snap-in) and forwards until it reaches
 * the eight-argument Show. That overload builds an MMC dialog host around CustomMessageBoxControl,
 * fills its view model, and shows it either as a plain modal form or through the MMC console of
 * the given snap-in. The Windows Forms result is then reduced to OK, Cancel or None. ShowError and
 * ShowWarning log first and then take the same path, with the default dialog title and a single OK
 * button.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Obrotro.DeliveryServices.Admin.Exceptions;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Microsoft.ManagementConsole;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
    public class MessageBoxProvider : IMessageBoxProvider, ISimpleMessageBoxProvider
    {
        #region ISimpleMessageBoxProvider Members

        public void Show(string message)
        {
            Show(message, null);
        }

        /// <summary>
        /// Used for plain information: the title is left empty and the default dialog title goes in
        /// the window caption.
        /// </summary>
        public void Show(string message, NamespaceSnapInBase snapIn)
        {
            Logger.TraceInfo("Showing info message box: " + message);

            Show(string.Empty, message, Resources.DefaultDialogTitle, CustomMessageBoxButton.OK, string.Empty,
                 CustomMessageBoxIcon.Info, snapIn);
        }

        #endregion

        #region IMessageBoxProvider Members

        public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button,
                                           CustomMessageBoxIcon icon)
        {
            return Show(message, windowTitle, button, icon, null);
        }

        public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button,
                                           CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
        {
            // Forwards to the okText overload with an empty label, so the button set's default OK
            // text stays.
            return Show(message, windowTitle, button, string.Empty, icon, snapIn);
        }

        public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, string okText,
                                           CustomMessageBoxIcon icon)
        {
            return Show(string.Empty, message, windowTitle, button, okText, icon, null);
        }

        public CustomMessageBoxResult Show(string message, string windowTitle, CustomMessageBoxButton button, string okText,
                                           CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
        {
            return Show(string.Empty, message, windowTitle, button, okText, icon, snapIn);
        }

        public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button,
                                           CustomMessageBoxIcon icon)
        {
            return Show(title, message, windowTitle, button, string.Empty, icon, null);
        }

        public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button,
                                           CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
        {
            return Show(title, message, windowTitle, button, string.Empty, icon, snapIn);
        }

        public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button,
                                           string okText, CustomMessageBoxIcon icon)
        {
            return Show(title, message, windowTitle, button, okText, icon, null);
        }

        public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button,
                                           string okText, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
        {
            return Show(title, message, windowTitle, button, okText, string.Empty, icon, snapIn);
        }

        public CustomMessageBoxResult Show(string title, string message, string windowTitle, CustomMessageBoxButton button,
                                           string okText, string cancelText, CustomMessageBoxIcon icon, NamespaceSnapInBase snapIn)
        {
            // The host is disposed when the using block ends, after the modal call has returned,
            // so each call builds and tears down its own dialog.
            using (MMCDialogHost<CustomMessageBoxControl, CustomMessageBoxViewModel> confirmationBox = new MMCDialogHost<CustomMessageBoxControl, CustomMessageBoxViewModel>())
            {
                confirmationBox.ViewModel.Title = title;
                confirmationBox.ViewModel.Message = message;
                confirmationBox.ViewModel.WindowTitle = windowTitle;

                // Buttons are set before the custom labels below, because SetViewModelButtons
                // writes default texts that a non-empty okText or cancelText then replaces. For
                // example, YesNo with okText "Delete" shows Delete and the No resource.
                SetViewModelButtons(button, confirmationBox.ViewModel);

                if (!string.IsNullOrEmpty(okText))
                {
                    confirmationBox.ViewModel.OkText = okText;
                }
                if (!string.IsNullOrEmpty(cancelText))
                {
                    confirmationBox.ViewModel.CancelText = cancelText;
                }
                confirmationBox.ViewModel.Icon = icon;

                return ShowDialog(snapIn, confirmationBox);
            }
        }

        public void ShowError(string message, Exception exception)
        {
            ShowError(message, exception, null);
        }

        public void ShowError(string message, Exception exception, NamespaceSnapInBase snapIn)
        {
            // The full exception is logged with the caller's message before anything is shown,
            // whatever text the user ends up seeing.
            Logger.LogException(exception, message);

            string userMessage = GetUserMessage(message, exception);
            // Traces the text actually displayed, which may be the exception's message rather than
            // the caller's.
            Logger.TraceInfo("Showing error message box: " + userMessage);

            Show(string.Empty, userMessage, Resources.DefaultDialogTitle, CustomMessageBoxButton.OK, CustomMessageBoxIcon.Error, snapIn);
        }

        /// <summary>
        /// A DeliveryServicesAdminException supplies its own message to the user. For any other
        /// exception type, and for a null exception, the caller's message is shown instead.
        /// </summary>
        private static string GetUserMessage(string message, Exception e)
        {
            if (e is DeliveryServicesAdminException)
            {
                return e.Message;
            }
            return message;
        }

        public void ShowWarning(string message)
        {
            ShowWarning(message, null);
        }

        public void ShowWarning(string message, NamespaceSnapInBase snapIn)
        {
            Logger.TraceInfo("Showing warning message box: " + message);
            
            Show(string.Empty, message, Resources.DefaultDialogTitle, CustomMessageBoxButton.OK, CustomMessageBoxIcon.Warning, snapIn);
        }

        public void ShowProgressBar(string progressMessage, Action action)
        {
            ShowProgressBar(progressMessage, null, action);
        }

        public void ShowProgressBar(string progressMessage, NamespaceSnapInBase snapIn, Action action)
        {
            using (MMCDialogHost<SimpleProgressMessageBox, SimpleProgressMessageBoxViewModel> progressMsgBox = new MMCDialogHost<SimpleProgressMessageBox, SimpleProgressMessageBoxViewModel>())
            {
                progressMsgBox.ViewModel.Description = progressMessage;
                progressMsgBox.ViewModel.WindowTitle = Resources.DefaultDialogTitle;
                // The action is handed to the progress view model; the dialog's result is neither
                // inspected nor returned.
                progressMsgBox.ViewModel.Action = action;

                // Without a snap-in the host is shown as an ordinary modal form; with one, the MMC
                // console shows it, just as ShowDialog below does.
                if (snapIn == null)
                {
                    progressMsgBox.ShowDialog();
                }
                else
                {
                    snapIn.Console.ShowDialog(progressMsgBox);
                }
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// Chooses which buttons are visible and their default labels. OKCancel, YesNo and
        /// DisableCancel show two buttons with resource labels. Any other value, including OK,
        /// shows a single OK button that is also allowed to act as cancel, with the Cancel button
        /// collapsed.
        /// </summary>
        private void SetViewModelButtons(CustomMessageBoxButton button, CustomMessageBoxViewModel viewModel)
        {
            switch (button)
            {
                case CustomMessageBoxButton.OKCancel:
                    viewModel.OkButtonVisibility = Visibility.Visible;
                    viewModel.OkText = Resources.OkCancelViewModel_OkCancelViewModel_OK;
                    viewModel.CancelButtonVisibility = Visibility.Visible;
                    viewModel.CancelText = Resources.OkCancelViewModel_OkCancelViewModel_Cancel;
                    break;

                case CustomMessageBoxButton.YesNo:
                    viewModel.OkButtonVisibility = Visibility.Visible;
                    viewModel.OkText = Resources.OkCancelViewModel_OkCancelViewModel_Yes;
                    viewModel.CancelButtonVisibility = Visibility.Visible;
                    viewModel.CancelText = Resources.OkCancelViewModel_OkCancelViewModel_No;
                    break;

                case CustomMessageBoxButton.DisableCancel:
                    viewModel.OkButtonVisibility = Visibility.Visible;
                    viewModel.OkText = Resources.OkCancelViewModel_OkCancelViewModel_Disable;
                    viewModel.CancelButtonVisibility = Visibility.Visible;
                    viewModel.CancelText = Resources.OkCancelViewModel_OkCancelViewModel_Cancel;
                    break;

                default:
                    viewModel.OkButtonVisibility = Visibility.Visible;
                    viewModel.OkButtonAllowsCancel = true;
                    viewModel.OkText = Resources.OkCancelViewModel_OkCancelViewModel_OK;
                    viewModel.CancelButtonVisibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Takes the host as a Form so both display paths share one call; the null check picks
        /// between Form.ShowDialog and the console's ShowDialog.
        /// </summary>
        private static CustomMessageBoxResult ShowDialog(NamespaceSnapInBase snapIn, Form dialog)
        {
            DialogResult result;
            if (snapIn == null)
            {
                result = dialog.ShowDialog();
            }
            else
            {
                result = snapIn.Console.ShowDialog(dialog);
            }

            return CustomMessageBoxResultFromDialogResult(result);
        }

        /// <summary>
        /// Only OK and Cancel map across; any other DialogResult, such as Yes, No, Abort or None,
        /// becomes CustomMessageBoxResult.None.
        /// </summary>
        private static CustomMessageBoxResult CustomMessageBoxResultFromDialogResult(DialogResult result)
        {
            switch (result)
            {
                case DialogResult.OK:
                    return CustomMessageBoxResult.OK;
                case DialogResult.Cancel:
                    return CustomMessageBoxResult.Cancel;
                default:
                    return CustomMessageBoxResult.None;
            }
        }

        #endregion
    }
}
