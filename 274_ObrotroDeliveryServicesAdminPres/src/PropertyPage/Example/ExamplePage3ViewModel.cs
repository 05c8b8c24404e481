using System.Threading;
using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Example
{
    /// <summary>
    /// Example view model for the page. 
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class ExamplePage3ViewModel : WizardPageViewModelBase
    {
        private string someText;

        #region Overrides

        /// <summary>
        /// The name of the property page.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return "Example Page 3";
            }
        }

        /// <summary>
        /// The title to display for the page.
        /// </summary>
        public override string TitleText
        {
            get
            {
                return "Example Page 3 Title";
            }
        }

        /// <summary>
        /// The descriptive text to display for the page.
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                return "Example Page 3 description.";
            }
        }

        /// <summary>
        /// Sample of some data bound to a text box.
        /// </summary>
        public string SomeText
        {
            get { return someText; }
            set
            {
                // Equal strings raise no change event, so retyping the same text does not notify
                // bindings.
                if (someText != value)
                {
                    someText = value;
                    OnPropertyChanged("SomeText");
                }
            }
        }

        /// <summary>
        /// Call when the page becomes active. Will load or reload data as required for the page.
        /// </summary>
        public override void OnShow()
        {
            Logger.TraceInfo("ExamplePage3ViewModel.OnShow");
        }

        /// <summary>
        /// Determines if the IsValid property should be true or false. IsValid is used to
        /// determine if the pages and parent wizard can continue to the next step.
        /// 
        /// Sets IsValid to true to indicate that the page contains valid data and can continue to the next page.
        /// 
        /// Set IsValid to false to indicate that user must supply additional data for the page to continue or 
        /// that the data in the page is not valid.
        ///
        /// For example if a mandatory text box must contain a value and no value has been provided then
        /// IsValid should be set to false.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            Logger.TraceInfo("ExamplePage3ViewModel.UpdateIsValidFlags");
            // Blocks the calling thread for one second on every validation, so whatever waits on
            // validation waits that long.
            Thread.Sleep(1000); // just here to simulated delay
            IsValid = true;
            InvalidReason = string.Empty;
        }

        /// <summary>
        /// Call to save changes, will only be called for example when IsDirty is set to true.
        /// </summary>
        public override void SaveChanges()
        {
                // Blocks for two seconds to stand for a slow save; nothing is persisted.
                Thread.Sleep(2000); // still working
        }
        #endregion
    }
}
