using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrotro.Console.CommonControls.TreeViewSupport;
using Obrotro.DeliveryServices.Admin.Presentation.TreeViewSupport;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Example
{
    /// <summary>
    /// Example treeview page view model.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class ExampleTreeviewPageViewModel : WizardPageViewModelBase
    {
        private readonly ScopeableObjectTreeViewModel objectTreeViewModel;

        /// <summary>
        /// Initializes a new instance of the ExampleTreeviewPageViewModel class.
        /// </summary>
        public ExampleTreeviewPageViewModel()
        {
            // The tree is filled in the constructor, so Objects and FirstItem have content before
            // the page is first shown.
            objectTreeViewModel = new ScopeableObjectTreeViewModel();
            AddSampleDataToTreeview();
        }

        #region Overrides

        /// <summary>
        /// The name of the property page.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return "Example Treeview Page";
            }
        }

        /// <summary>
        /// The title to display for the page.
        /// </summary>
        public override string TitleText
        {
            get
            {
                return "Example Treeview Page Title";
            }
        }

        /// <summary>
        /// The descriptive text to display for the page.
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                return "Example Treeview Page description.";
            }
        }

        /// <summary>
        /// Call when the page becomes active. Will load or reload data as required for the page.
        /// </summary>
        public override void OnShow()
        {
            // Nothing is reloaded on show; the sample tree is built once per view model.
            Logger.TraceInfo("ExampleTreeviewPageViewModel.OnShow");
        }

        /// <summary>
        /// Determines if the IsValid property should be true or false. IsValid is used to
        /// determine if the pages and parent wizard can continue to the next step.
        ///
        /// Sets IsValid to true to indicate the page contains valid and can continue to the next page.
        /// Set IsValid to false to indicate User input required for the page to continue or 
        /// that the data in the page is not valid.
        ///
        /// For example if a mandatory text box must contain a value and no value has been provided then
        /// IsValid should be set to false.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            Logger.TraceInfo("ExampleTreeviewPageViewModel.UpdateIsValidFlags");
            // Any combination of checked items is accepted, so this page never blocks navigation.
            IsValid = true;
            InvalidReason = String.Empty;
        }

        /// <summary>
        /// Call to save changes, will only be called when IsDirty is set to true.
        /// </summary>
        public override void SaveChanges()
        {
            Logger.TraceInfo("ExampleTreeviewPageViewModel.SaveChanges");
        }
        #endregion

        /// <summary>
        /// Gets the object tree.
        /// </summary>
        public ReadOnlyObservableCollection<TreeItemViewModel> Objects
        {
            // Read-only view of the tree's items; changes to the tree go through
            // objectTreeViewModel, not through this collection.
            get { return objectTreeViewModel.TreeItems; }
        }

        /// <summary>
        /// Gets the first item in the Tree.
        /// </summary>
        public TreeItemViewModel FirstItem
        {
            // Relies on the tree having at least one item; an empty tree would make the indexer
            // throw.
            get
            {
                // First item is always the category.
                return objectTreeViewModel.TreeItems[0];
            }
        }

        /// <summary>
        /// Adds data to the treeview, code that adds the items is bolted into the view model for simplicity of the example.
        /// In a real world implemenation data would be populated via a generic call to the service kit or via a call to the
        /// proxy layer.
        /// </summary>
        private void AddSampleDataToTreeview()
        {
            var dogObjects = new List<ScopeableObjectModel>
                                    {
                                        new ScopeableObjectModel
                                            {
                                                // ObjectId values are the short keys for each sample
                                                // item; the names and descriptions are display text
                                                // only.
                                                ObjectId = "GH",
                                                ObjectName = "Greyhound",
                                                ObjectDescription = "Sports car dog"
                                            },
                                        new ScopeableObjectModel
                                            {
                                                ObjectId = "BC",
                                                ObjectName = "Border Collie",
                                                ObjectDescription = "4x4 dog"
                                            },
                                        new ScopeableObjectModel
                                            {
                                                ObjectId = "WH",
                                                ObjectName = "Whippet",
                                                ObjectDescription = "Like a greyhound but smaller"
                                            }
                                    };

            var catObjects = new List<ScopeableObjectModel>
                                    {
                                        new ScopeableObjectModel
                                            {
                                                ObjectId = "SC",
                                                ObjectName = "Siamese",
                                                ObjectDescription = "Posh cat"
                                            },
                                        new ScopeableObjectModel
                                            {
                                                ObjectId = "GC",
                                                ObjectName = "Ginger",
                                                ObjectDescription = "Grumpy cat"
                                            },
                                        new ScopeableObjectModel
                                            {
                                                ObjectId = "TB",
                                                ObjectName = "Black cat",
                                                ObjectDescription = "Ideal for witches"
                                            }
                                    };

            // Category order sets tree order, so Dogs comes first and is what FirstItem returns.
            var categories = new List<ScopeableObjectCategoryModel>();
            categories.Add(new ScopeableObjectCategoryModel("Dogs", dogObjects));
            categories.Add(new ScopeableObjectCategoryModel("Cats", catObjects));

            var categoryViewModels = new List<ScopeableObjectCategoryViewModel>();
            foreach (var category in categories)
            {
                // The true argument is passed to every category alike, so both behave the same in
                // the tree.
                categoryViewModels.Add(new ScopeableObjectCategoryViewModel(category, true));
            }
            // populate the tree
            objectTreeViewModel.PopulateTreeItems(categoryViewModels);

            // subscribe to tree item changes notifications, any descendent (child or grandchild etc.) firing the change
            // notification will indicate to the wizard page view model that its dirty
            foreach (var treeItem in objectTreeViewModel.TreeItems)
            {
                // Subscription happens only after PopulateTreeItems; items added to the tree later
                // are not subscribed and their check changes go unreported.
                SubscribeToTreeEvents(treeItem);
            }
        }

        private void SubscribeToTreeEvents(TreeItemViewModel treeItem)
        {
            // Handlers are added without ever being removed, so calling this twice on an item
            // would raise each change twice.
            treeItem.IsCheckedChanged += OnTreeItemIsCheckedChanged;
            foreach (TreeItemViewModel child in treeItem.Children)
            {
                // Recursion reaches every descendant, so a check change at any depth reaches this
                // view model.
                SubscribeToTreeEvents(child);
            }
        }

        private void OnTreeItemIsCheckedChanged(object sender, EventArgs e)
        {
            // sender is the tree item whose check state changed; its string form is what appears
            // in the trace.
            Logger.TraceInfo(string.Format("ExampleTreeviewPageViewModel.OnTreeItemIsCheckedChanged: {0}", sender));
            // indicate to the wizard page that one of the tree items has been checked. 
            OnPropertyChanged("IsChecked");
        }
    }
}
