/*
 * Keeps one flat Items list split into two sections, aggregated and not aggregated controllers.
 * Layout: the aggregated title at index 0, then the aggregated controllers or a "none"
 * placeholder, then the unaggregated title, then the unaggregated controllers or their
 * placeholder. The move methods shift ControllerItems between sections by removing them from one
 * side and inserting them on the other, flipping IsAggregated. They never touch the placeholders,
 * so after a move the caller uses the Hide and Ensure methods to remove or restore them.
 * IsIncluded on each placeholder tracks whether it is currently in Items.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Controls.UserFarmMapping
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Obrotro.DeliveryServices.Admin.Presentation.Controls;
    using Obrotro.DeliveryServices.Admin.Stores.Dialogs.UserMappings;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;
    using Obrotro.DeliveryServices.Admin.Wing.Common.Dialogs;

    public class ControllerChooserControlViewModel : ControlViewModelBase
    {
        /// <summary>
        /// Each section has its own placeholder instance, even though both use the same text, so
        /// each section's Hide and Ensure methods act on their own item.
        /// </summary>
        private readonly NoneItem aggregatedNoneItem = new NoneItem
                                                       {
                                                           Name = Resources.AggregateResourcesDialog_None_ItemText
                                                       };

        /// <summary>
        /// Always at index 0; EnsureAggregatedNoneItem relies on this position.
        /// </summary>
        private readonly TitleItem aggregatedTitleItem = new TitleItem
                                                         {
                                                             Name = Resources.AggregateResourcesDialog_Aggregated_Title
                                                         };

        private readonly NoneItem unaggregatedNoneItem = new NoneItem
                                                         {
                                                             Name = Resources.AggregateResourcesDialog_None_ItemText
                                                         };

        /// <summary>
        /// Marks the boundary between the sections: AddAggregatedControllers inserts just above it,
        /// and both Ensure methods read its index.
        /// </summary>
        private readonly TitleItem unaggregatedTitleItem = new TitleItem
                                                           {
                                                               Name =
                                                                   Resources.AggregateResourcesDialog_NotAggregated_Title
                                                           };


        public ControllerChooserControlViewModel(
            IList<FarmViewModel> controllers,
            bool isAllControllers,
            IEnumerable<string> aggregatedControllers)
        {
            // Rejects a null or empty list, and needs at least two controllers when
            // isAllControllers is set; for example, one controller with isAllControllers true
            // throws.
            if (controllers == null || controllers.Count == 0 || (isAllControllers && controllers.Count < 2))
                throw new ArgumentOutOfRangeException("controllers");
            // Names are matched case-insensitively, so "farm1" marks controller "FARM1" as
            // aggregated; names with no matching controller are ignored.
            if (aggregatedControllers == null)
                throw new ArgumentNullException("aggregatedControllers");


            // create the list of aggregated controllers 
            var list = new List<ListItemBase> {aggregatedTitleItem};

            // fill the aggregated controller with the aggregated controllers
            var aggregatedControllerItems = controllers.Where(fvm => { return aggregatedControllers.Contains(fvm.Name, StringComparer.OrdinalIgnoreCase); })
                .Select(fvm =>
                        new ControllerItem
                        {
                            Name = fvm.Name,
                            Description = fvm.Platform.Description,
                            IsAggregated = true
                        }).ToList();


            // With controllers A, B, C and aggregated {"b"}, Items becomes: aggregated title, B,
            // unaggregated title, A, C. An empty section gets the placeholder, marked included.
            if (aggregatedControllerItems.Count > 0)
                list.AddRange(aggregatedControllerItems);
            else
            {
                this.aggregatedNoneItem.IsIncluded = true;
                list.Add(this.aggregatedNoneItem);
            }

            //add the delimiter
            list.Add(this.unaggregatedTitleItem);


            //fill the unaggregated controller 
            var unaggregatedControllerItems = controllers.Where(fvm => { return !aggregatedControllers.Contains(fvm.Name, StringComparer.OrdinalIgnoreCase); })
                .Select(fvm =>
                        new ControllerItem
                        {
                            Name = fvm.Name,
                            Description = fvm.Platform.Description,
                            IsAggregated = false
                        }).ToList();

            // If every controller is aggregated, the unaggregated placeholder follows the
            // unaggregated title.
            if (unaggregatedControllerItems.Count > 0)
                list.AddRange(unaggregatedControllerItems);
            else
            {
                unaggregatedNoneItem.IsIncluded = true;
                list.Add(this.unaggregatedNoneItem);
            }

            Items = new ObservableCollection<ListItemBase>(list);
        }

        public ObservableCollection<ListItemBase> Items { get; private set; }

        public List<string> GetAggregatedControllerNames()
        {
            // Reads the IsAggregated flags, so it reflects earlier moves; the order follows Items.
            return Items.OfType<ControllerItem>().Where(ci => ci.IsAggregated).Select(ci => ci.Name).ToList();
        }

        public List<ControllerItem> GetSelectedItems()
        {
            // Only ControllerItem entries are considered, from both sections.
            return Items.OfType<ControllerItem>().Where(ci => ci.IsChecked).ToList();
        }

        public void HideAggregatedNoneItem()
        {
            if (aggregatedNoneItem.IsIncluded)
            {
                Items.Remove(aggregatedNoneItem);
                aggregatedNoneItem.IsIncluded = false;
            }
        }

        public void HideUnaggregatedNoneItem()
        {
            if (unaggregatedNoneItem.IsIncluded)
            {
                Items.Remove(unaggregatedNoneItem);
                unaggregatedNoneItem.IsIncluded = false;
            }
        }

        /// <summary>
        /// Removes only the unaggregated entries among selectedItems but unchecks all of them;
        /// IsAggregated stays unchanged, which AddAggregatedControllers needs to pick the items to
        /// move.
        /// </summary>
        public void RemoveUnaggregatedControllers(List<ControllerItem> selectedItems)
        {
            foreach (var item in selectedItems)
            {
                if (!item.IsAggregated)
                {
                    Items.Remove(item);
                }

                item.IsChecked = false;
            }
        }

        /// <summary>
        /// Mirror of RemoveUnaggregatedControllers: removes only aggregated entries, unchecks every
        /// item and leaves IsAggregated for AddUnaggregatedControllers to act on.
        /// </summary>
        public void RemoveAggregatedControllers(List<ControllerItem> selectedItems)
        {
            foreach (var item in selectedItems)
            {
                if (item.IsAggregated)
                {
                    Items.Remove(item);
                }

                item.IsChecked = false;
            }
        }

        /// <summary>
        /// Appends at the end of Items, after the unaggregated placeholder if it is still present;
        /// only items flagged aggregated are moved.
        /// </summary>
        public void AddUnaggregatedControllers(List<ControllerItem> controllerItems)
        {
            foreach (var item in controllerItems)
            {
                if (item.IsAggregated)
                {
                    Items.Add(item);
                    item.IsAggregated = false;
                }
            }
        }

        public void AddAggregatedControllers(List<ControllerItem> controllerItems)
        {
            // Inserting at the title's index and then incrementing keeps the moved items in order
            // just above the title. For example, with the title at 3, X goes to 3, Y to 4, and the
            // title ends at 5.
            var index = Items.IndexOf(unaggregatedTitleItem);

            foreach (var item in controllerItems)
            {
                if (!item.IsAggregated)
                {
                    Items.Insert(index++, item);
                    item.IsAggregated = true;
                }
            }
        }

        public void EnsureUnaggregatedNoneItem()
        {
            var index = Items.IndexOf(unaggregatedTitleItem);

            // The title being last means the unaggregated section is empty. If the placeholder is
            // present, the title is not last, so it is never added twice.
            if (index == (Items.Count - 1))
            {
                Items.Add(unaggregatedNoneItem);
                unaggregatedNoneItem.IsIncluded = true;
            }
        }

        public void EnsureAggregatedNoneItem()
        {
            var index = Items.IndexOf(unaggregatedTitleItem);

            // Index 1 means nothing lies between the two titles, so the placeholder goes right
            // after the aggregated title.
            if (index == 1)
            {
                Items.Insert(1, aggregatedNoneItem);
                aggregatedNoneItem.IsIncluded = true;
            }
        }
    }
}
