/*
 * Base class for list-style detail tabs. It passes the header and node to the shared tab base and
 * exposes an Items collection, which stays null until a derived class assigns it.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs
{
    using System.Collections.ObjectModel;

    using Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs.ViewModels;

    public abstract class ListViewTabControlViewModelBase<TNode, TItem> : DetailsTabBaseViewModel<TNode> where TNode : class
    {
        protected ListViewTabControlViewModelBase(string header, TNode selectedNodeItem)
            : base(header, selectedNodeItem)
        {
        }

        public ObservableCollection<TItem> Items { get; protected set; }
    }
}
