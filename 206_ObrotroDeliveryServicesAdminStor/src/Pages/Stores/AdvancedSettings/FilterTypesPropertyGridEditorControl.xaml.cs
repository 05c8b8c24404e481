/*
 * A button that serves as the property grid editor for the filter types list. Clicking it opens a
 * modal dialog with one choice each for applications, desktops and documents, seeded from the
 * current list. On OK, the list is rebuilt from the dialog's choices and assigned to the
 * FilterTypes dependency property. On any other result it stays as it was.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using FTDialog = Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings.FilterTypesDialog;
using FTViewModel = Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings.FilterTypesDialogViewModel;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.AdvancedSettings
{
    public class FilterTypesPropertyGridEditorControl : Button
    {
        public static readonly DependencyProperty FilterTypesProperty;

        public const string ApplicationsFilterName = "Obrotro.MPS.Application";
        public const string DesktopsFilterName = "Obrotro.MPS.Desktop";
        public const string DocumentsFilterName = "Obrotro.MPS.Document";

        static FilterTypesPropertyGridEditorControl()
        {
            // Registered once for the type with a null default, which each instance then replaces
            // with an empty list.
            FilterTypesProperty = DependencyProperty.Register("FilterTypes", typeof(IList<string>),
                                                              typeof(FilterTypesPropertyGridEditorControl),
                                                              new UIPropertyMetadata(null));

            // Makes WPF look up a style keyed to this type instead of using the Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilterTypesPropertyGridEditorControl), new FrameworkPropertyMetadata(typeof(FilterTypesPropertyGridEditorControl)));
        }

        public FilterTypesPropertyGridEditorControl()
        {
            // A non-null list is needed because the click handler calls Contains on it.
            FilterTypes = new List<string>();
            Click += OnClickHandler;
        }

        public IList<string> FilterTypes
        {
            get { return (IList<string>)GetValue(FilterTypesProperty); }
            set { SetValue(FilterTypesProperty, value); }
        }

        private void OnClickHandler(object sender, RoutedEventArgs e)
        {
            using (var dialogHost = new MMCDialogHost<FTDialog, FTViewModel>())
            {
                dialogHost.ViewModel.WindowTitle = Properties.Resources.AdvancedSettings_FilterTypesDialog_Title;
                dialogHost.ViewModel.Description = Properties.Resources.AdvancedSettings_FilterTypesDialog_Description;
                // Any other strings in the list are ignored by the dialog and are dropped when the
                // list is rebuilt on OK.
                dialogHost.ViewModel.InitializeDialog(FilterTypes.Contains(ApplicationsFilterName), FilterTypes.Contains(DesktopsFilterName), FilterTypes.Contains(DocumentsFilterName));

                if (dialogHost.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var resultFilterTypes = new List<string>();
                    if (dialogHost.ViewModel.IncludeApplications)
                    {
                        resultFilterTypes.Add(ApplicationsFilterName);
                    }
                    if (dialogHost.ViewModel.IncludeDesktops)
                    {
                        resultFilterTypes.Add(DesktopsFilterName);
                    }
                    if (dialogHost.ViewModel.IncludeDocuments)
                    {
                        resultFilterTypes.Add(DocumentsFilterName);
                    }
                    // A new list is assigned instead of changing the old one, so the dependency
                    // property gets a new value. Entries always come out in the order
                    // applications, desktops, documents.
                    FilterTypes = new List<string>(resultFilterTypes);
                }
            }
        }
    }
}
