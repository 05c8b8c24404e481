namespace Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList
{
    /// <summary>
    /// Adds an item to the list; the derived command shows the dialog that makes it.
    /// </summary>
    public abstract class AddCommandBase<T> : CommandBase<IAddEditRemoveListViewModel<T>>
    {
        protected AddCommandBase(IAddEditRemoveListViewModel<T> viewModel)
            : base(viewModel) { }
    }

    /// <summary>
    /// Edits the selected item; the derived command shows the dialog.
    /// </summary>
    public abstract class EditCommandBase<T> : CommandBase<IAddEditRemoveListViewModel<T>>
    {
        protected EditCommandBase(IAddEditRemoveListViewModel<T> viewModel)
            : base(viewModel) { }

        public override bool CanExecute(object parameter)
        {
            return ViewModel.HasSelectedItem;
        }
    }

    /// <summary>
    /// Removes the selected item and selects the one that took its place (or the new last one).
    /// </summary>
    public class RemoveCommand<T> : CommandBase<IAddEditRemoveListViewModel<T>>
    {
        public RemoveCommand(IAddEditRemoveListViewModel<T> viewModel)
            : base(viewModel) { }

        public override bool CanExecute(object parameter)
        {
            return ViewModel.HasSelectedItem;
        }

        public override void Execute(object parameter)
        {
            var items = ViewModel.Items;
            int index = items.IndexOf(ViewModel.SelectedItem);
            items.RemoveAt(index);
            ViewModel.SelectedItem = items.Count == 0 ? default(T) : items[System.Math.Min(index, items.Count - 1)];
        }
    }

    /// <summary>
    /// Moves the selected item one place earlier, keeping it selected.
    /// </summary>
    public class MoveUpCommand<T> : CommandBase<IAddEditRemoveListViewModel<T>>
    {
        public MoveUpCommand(IAddEditRemoveListViewModel<T> viewModel)
            : base(viewModel) { }

        public override bool CanExecute(object parameter)
        {
            return ViewModel.HasSelectedItem && ViewModel.Items.IndexOf(ViewModel.SelectedItem) > 0;
        }

        public override void Execute(object parameter)
        {
            Move(ViewModel, -1);
        }

        internal static void Move(IAddEditRemoveListViewModel<T> viewModel, int offset)
        {
            T selected = viewModel.SelectedItem;
            int index = viewModel.Items.IndexOf(selected);
            viewModel.Items.RemoveAt(index);
            viewModel.Items.Insert(index + offset, selected);
            viewModel.SelectedItem = selected;
        }
    }

    /// <summary>
    /// Moves the selected item one place later, keeping it selected.
    /// </summary>
    public class MoveDownCommand<T> : CommandBase<IAddEditRemoveListViewModel<T>>
    {
        public MoveDownCommand(IAddEditRemoveListViewModel<T> viewModel)
            : base(viewModel) { }

        public override bool CanExecute(object parameter)
        {
            if (!ViewModel.HasSelectedItem)
            {
                return false;
            }
            int index = ViewModel.Items.IndexOf(ViewModel.SelectedItem);
            return index >= 0 && index < ViewModel.Items.Count - 1;
        }

        public override void Execute(object parameter)
        {
            MoveUpCommand<T>.Move(ViewModel, 1);
        }
    }
}
