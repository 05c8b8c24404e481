/*
 * Holds the text and icon shown by the custom message box and raises change notifications so the
 * bound dialog updates; it has nothing to persist.
 */
#region

using Obrotro.DeliveryServices.Admin.Presentation.Controls;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

#endregion

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox
{
    public class CustomMessageBoxViewModel : DialogViewModelBase
    {
        private string message;

        private CustomMessageBoxIcon icon;

        public CustomMessageBoxViewModel(IMessageBoxProvider messageBoxProvider)
            : base(messageBoxProvider)
        {
        }

        public CustomMessageBoxViewModel()
            : base(null)
        {
        }

        public string Message
        {
            get { return message; }
            set
            {
                // Assigning the same text again raises nothing. A change raises HasMessage before
                // Message, so bindings on both refresh.
                if (message != value)
                {
                    message = value;

                    InvokePropertyChanged("HasMessage");
                    InvokePropertyChanged("Message");
                }
            }
        }

        public CustomMessageBoxIcon Icon
        {
            get { return icon; }
            set
            {
                if (icon != value)
                {
                    icon = value;

                    InvokePropertyChanged("Icon");
                }
            }
        }

        /// <summary>
        /// Left empty because the box only displays information and there are no edits to save.
        /// </summary>
        protected override void SaveChangesInternal()
        {
            // nothing to save
        }
    }
}
