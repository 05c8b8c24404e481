namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;

    using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;

    /// <summary>
    /// The property dialog's view: the visible pages listed on the left, the current page beside
    /// them, and OK, Cancel and Apply below.
    /// </summary>
    public class PropertyDialog : UserControl
    {
        private readonly ContentControl pageHost = new ContentControl();

        public PropertyDialog()
        {
            ViewModel = new PropertyDialogViewModel();
            ViewModel.PageChanged += (sender, e) => pageHost.Content = ViewModel.CurrentPage;
            DataContext = ViewModel;

            var pageList = new ListBox { DisplayMemberPath = "DisplayName", MinWidth = 120 };
            pageList.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("WizardPageList"));
            pageList.SetBinding(Selector.SelectedItemProperty, new Binding("CurrentPageViewModel") { Mode = BindingMode.OneWay });
            pageList.SelectionChanged += (sender, e) =>
                {
                    var page = pageList.SelectedItem as WizardPageViewModelBase;
                    if (page != null && page != ViewModel.CurrentPageViewModel)
                    {
                        page.ChangePageCommand.Execute(null);
                    }
                };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            foreach (ICommand command in new ICommand[] { ViewModel.OkCommand, ViewModel.CancelCommand, ViewModel.ApplyCommand })
            {
                var button = new Button { Command = command, DataContext = command, MinWidth = 75, Margin = new Thickness(4) };
                button.SetBinding(ContentProperty, new Binding("Text"));
                button.SetBinding(VisibilityProperty, new Binding("Visibility"));
                buttons.Children.Add(button);
            }

            var layout = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel.SetDock(pageList, Dock.Left);
            layout.Children.Add(buttons);
            layout.Children.Add(pageList);
            layout.Children.Add(pageHost);
            Content = layout;
        }

        public PropertyDialogViewModel ViewModel { get; private set; }
    }
}
