namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CheckBoxListMessageBox
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// The view for a message box that shows a list of items with checkboxes.
    /// </summary>
    public partial class CheckBoxListMessageBox : MMCCheckBoxListMessageBoxDialog
    {
        //The MMC wraps our dialog, thus we don't have explicit-access to the ViewModel
        private CheckBoxListMessageBoxViewModel viewModel;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckBoxListMessageBox"/> class.
        /// </summary>
        public CheckBoxListMessageBox()
        {
            this.InitializeComponent();
            this.InitializeViewModel();
        }

        /// <summary>
        /// Handles the <see cref="FrameworkElement.DataContextChanged"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        /// <remarks>
        /// This handler updates the columns that are displayed from the <see cref="CheckBoxListMessageBoxViewModel.ColumnHeaders"/> collection.
        /// </remarks>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detach from the previous view model so a replaced DataContext no longer rebuilds the
            // columns from it.
            if (this.viewModel != null)
            {
                this.viewModel.PropertyChanged -= this.OnViewModelPropertyChanged;
            }

            this.viewModel = this.DataContext as CheckBoxListMessageBoxViewModel;

            if (this.viewModel != null)
            {
                // Initial population of the view so that the columns are set up correctly
                this.PopulateView();
                this.viewModel.Dispatcher = this.Dispatcher;

                // Make sure that if the Items change, all the columns are updated
                this.viewModel.PropertyChanged += this.OnViewModelPropertyChanged;
            }
        }

        private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only "Items" triggers a rebuild. The Items setter raises ColumnHeaders and
            // DisplayItems before Items, so both lists are already filled when this runs.
            if (e.PropertyName == ("Items"))
            {
                this.PopulateView();
            }
        }

        /// <summary>
        /// Populates the view.
        /// </summary>
        private void PopulateView()
        {
            // Columns are cleared before the checks, so a missing view model or one without
            // headers leaves an empty grid rather than stale columns.
            this.ItemsView.Columns.Clear();

            var viewModel = this.DataContext as CheckBoxListMessageBoxViewModel;
            if (viewModel == null)
            {
                return;
            }
            
            if (viewModel.ColumnHeaders.Count == 0)
            {
                return;
            }

            // The first header gets the checkbox column bound to value 0, the middle headers get
            // text columns bound by index, and the last header uses LastPropertyValue. With 4
            // headers: 0 is the checkbox, 1 and 2 are text, 3 is the last column. With one header,
            // the first and last columns both show value 0.
            this.ItemsView.Columns.Add(new GridViewColumn() { Header = viewModel.ColumnHeaders[0], CellTemplate = this.Resources["CheckBoxTemplate"] as DataTemplate });

            int index = 1;
            // Stops before the last header, because that header is added below with its own
            // template.
            while (index < viewModel.ColumnHeaders.Count - 1)
            {
                this.ItemsView.Columns.Add(new GridViewColumn()
                                               {
                                                   Header = viewModel.ColumnHeaders[index],
                                                   DisplayMemberBinding = new Binding(string.Format("DisplayPropertyValues[{0}]", index))
                                               });
                index++;
            }

            this.ItemsView.Columns.Add(new GridViewColumn() { Header = viewModel.ColumnHeaders[viewModel.ColumnHeaders.Count - 1], CellTemplate = this.Resources["LastColumnTemplate"] as DataTemplate });
        }
    }
}
