using Obrotro.DeliveryServices.Admin.Presentation.WizardDialog.ViewModels;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.Presentation.PropertyPage.Example
{
    /// <summary>
    /// Example view model for the page.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class ExamplePage2ViewModel : WizardPageViewModelBase
    {
        private bool someBool;

        /// <summary>
        /// Initializes a new instance of the ExamplePage2ViewModel class.
        /// </summary>
        public ExamplePage2ViewModel()
        {
            // Starts checked so the page is valid as soon as it opens; leaving it false would
            // block navigation until the box is ticked.
            SomeBool = true; // set SomeBool to true for a valid state
        }

        #region Overrides

        /// <summary>
        /// The name of the property page.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                return "Example Page 2";
            }
        }

        /// <summary>
        /// The title to display for the page.
        /// </summary>
        public override string TitleText
        {
            get
            {
                return "Example Page 2 Title";
            }
        }

        /// <summary>
        /// The descriptive text to display for the page.
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                return "Example Page 2 description.";
            }
        }

        /// <summary>
        /// Call when the page becomes active. Will load or reload data as required for the page.
        /// </summary>
        public override void OnShow()
        {
            Logger.TraceInfo("ExamplePage2ViewModel.OnShow");
        }

        /// <summary>
        /// Determines if the IsValid property should be true or false. IsValid is used to
        /// determine if the pages and parent wizard can continue to the next step.
        /// 
        /// Sets IsValid to true to indicate the page contains valid data and can continue to the next page.
        /// 
        /// Set IsValid to false to indicate User input required for the page to continue or 
        /// that the data in the page is not valid.
        ///
        /// For example if a mandatory text box must contain a value and no value has been provided then
        /// IsValid should be set to false.
        /// </summary>
        public override void UpdateIsValidFlags()
        {
            Logger.TraceInfo("ExamplePage2ViewModel.UpdateIsValidFlags");
            // The checkbox alone decides validity: unchecked means the page cannot continue.
            IsValid = SomeBool;
            // The reason is cleared when valid so an old message does not stay after the box is
            // ticked again.
            InvalidReason = IsValid ? string.Empty : "Please check the box."; 
        }

        /// <summary>
        /// Call to save changes, will only be called when IsDirty is set to true.
        /// </summary>
        public override void SaveChanges()
        {
            // Only logs; nothing is saved, and IsDirty is written out to show its value when save
            // runs.
            Logger.TraceInfo("ExamplePage2ViewModel.SaveChanges - IsDirty: " + IsDirty);
        }
        #endregion

        #region public properties for binding

        /// <summary>
        /// Example property to bind to a checkbox.
        /// </summary>
        public bool SomeBool
        {
            get { return someBool; }
            set
            {
                // only update binding if new value is different.
                if (someBool == value)
                    return;
                
                // No change event fires for an unchanged value, so rebinding the same state causes
                // no extra notifications.
                someBool = value;
                OnPropertyChanged("SomeBool");
            }
        } 

        #endregion
    }
}
