using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.Admin.Presentation.Commands.AddEditRemoveList
{
    /// <summary>
    /// A view model holding an add/edit/remove list: the item selected in it is the one an edit
    /// starts from.
    /// </summary>
    public interface IAddEditRemoveListViewModel<T>
    {
        T SelectedItem { get; set; }

        bool HasSelectedItem { get; }

        Collection<T> Items { get; }
    }
}
