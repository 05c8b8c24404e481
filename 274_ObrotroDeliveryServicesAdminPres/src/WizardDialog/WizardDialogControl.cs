using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils;

namespace Obrotro.DeliveryServices.Admin.Presentation.WizardDialog
{
    /// <summary>
    /// The wizard's view: the current page above a row of Back, Next, Create, Finish and Cancel
    /// buttons. It shows the page the view model navigates to.
    /// </summary>
    public class WizardDialogControl : UserControl
    {
        private readonly ContentControl pageHost = new ContentControl();

        public WizardDialogControl()
        {
            ViewModel = new WizardDialogViewModel(IoC.Resolve<IMessageBoxProvider>());
            ViewModel.Navigate += OnNavigate;
            DataContext = ViewModel;

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (ICommand command in new ICommand[] { ViewModel.BackCommand, ViewModel.NextCommand, ViewModel.CreateCommand, ViewModel.FinishCommand, ViewModel.CancelCommand })
            {
                var button = new Button { Command = command, DataContext = command, MinWidth = 75, Margin = new Thickness(4) };
                button.SetBinding(ContentProperty, new Binding("Text"));
                button.SetBinding(VisibilityProperty, new Binding("Visibility"));
                buttons.Children.Add(button);
            }

            var layout = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            layout.Children.Add(buttons);
            layout.Children.Add(pageHost);
            Content = layout;
        }

        public WizardDialogViewModel ViewModel { get; private set; }

        public WizardPageBase CurrentPage
        {
            get { return pageHost.Content as WizardPageBase; }
        }

        public void AddPage(WizardPageBase page)
        {
            ViewModel.AddPage(page);
        }

        /// <summary>
        /// Shows the first visible page.
        /// </summary>
        public void Start()
        {
            pageHost.Content = ViewModel.GetNextVisiblePage();
        }

        private void OnNavigate(object sender, EventArgs e)
        {
            switch (((WizardNavigationEventArgs)e).NavigateTo)
            {
                case NavigateTo.Next:
                    pageHost.Content = ViewModel.GetNextVisiblePage();
                    break;
                case NavigateTo.Previous:
                    pageHost.Content = ViewModel.GetPreviousVisiblePage();
                    break;
                case NavigateTo.Summary:
                    pageHost.Content = ViewModel.GetSummaryPage();
                    break;
                case NavigateTo.Error:
                    pageHost.Content = ViewModel.GetErrorPage();
                    break;
            }
        }
    }
}
