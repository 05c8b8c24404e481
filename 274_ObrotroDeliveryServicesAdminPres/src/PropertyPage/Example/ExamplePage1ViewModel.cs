using System;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Example
{
    /// <summary>
    /// Example view model for the page.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class ExamplePage1ViewModel : WizardPageViewModelBase
    {
        private string someData;

        #region Overrides

        /// <summary>
        /// The name of the property page.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return "Example Page 1";
            }
        }

        /// <summary>
        /// The title to display for the page.
        /// </summary>
        public override string TitleText
        {
            get
            {
                return "Example Page 1 Title";          
            }
        }

        /// <summary>
        /// The descriptive text to display for the page.
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                return "Example Page 1 description.";
            }
        }

        /// <summary>
        /// Call when the page becomes active. Will load or reload data as required for the page.
        /// </summary>
        public override void OnShow()
        {
            Logger.TraceInfo("ExamplePage1ViewModel.OnShow");
            // Rewritten on every show, so the text shows when the page was last entered, not when
            // it was created.
            SomeData = String.Format("Page data loaded at {0}", DateTime.Now.ToLongTimeString());
        }

        /// <summary>
        /// Determines if the HasAllData and the IsValid property should be true or false. IsValid is used to
        /// determine if the pages and parent wizard can continue to the next step.
        /// 
        /// Sets HasAllData to true to indicate the page has all of the data it requires.
        /// Sets IsValid to true to indicate the page contains valid and can continue to the next page.
        /// 
        /// Set HasAllData to false to indicate that there is insufficient data in the page to continue, this will mean the page can go back but not forward.
        /// Set IsValid to false to indicate User input required for the page to continue or that the data in the page is not valid.
        /// 
        /// HasAllData is typically used to indicated that enough data to navigate back and forth between pages has been provided.
        ///
        /// For example if a mandatory text box must contain a value and no value has been provided then
        /// IsValid should be set to false, but HasAllData must remains true (as the user is not required to supply any data to 
        /// navigate back/forth between pages).
        ///
        /// In a different example if an optional text box must contain a value only when a particular checkbox is ticked and the 
        /// checkbox is ticked with no value been provided then HasAllData would be false indicate that the wizard can not go back or 
        /// forward until data has been supplied and IsValid would be set to false to indicate than valid data to continue has not
        /// yet been supplied by the page.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            Logger.TraceInfo("ExamplePage1ViewModel.UpdateIsValidFlags");
            // set any flags to enable navigation of the wizard with regards to data completion
            HasAllData = true; 
            // set any flags to enable navigation of the wizard past the page and onto the 
            // next step (i.e. data has met validation requirements)
            IsValid = true;
        }

        #endregion

        #region public properties for binding

        /// <summary>
        /// Some data for binding - a label is bound to this property to be update when the next page is shown.
        /// </summary>
        public string SomeData
        {
            get { return someData; }
            set
            {
                // Raises a change on every assignment, even when the value is unchanged, so each
                // OnShow refreshes the label.
                someData = value;
                OnPropertyChanged("SomeData");
            }
        }

        #endregion
    }
}
