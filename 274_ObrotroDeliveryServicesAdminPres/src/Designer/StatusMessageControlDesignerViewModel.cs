namespace Obrotro.DeliveryServices.Admin.Presentation.Designer
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using Obrotro.DeliveryServices.Admin.Utils;

    /// <summary>
    /// A view model used for the designer for the StatusMessageControl.
    /// </summary>
    [Localizable(false)]
    internal class StatusMessageControlDesignerViewModel
    {
        readonly List<StatusMessage> messages = new List<StatusMessage>();

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusMessageControlDesignerViewModel"/> class.
        /// </summary>
        public StatusMessageControlDesignerViewModel()
        {
            // The samples cover the four status types, one message each, in this order.
            messages.Add(new StatusMessage { StatusType = StatusType.Error, Text = "This is an error.", });
            messages.Add(new StatusMessage { StatusType = StatusType.Information, Text = "This is information.", });
            messages.Add(new StatusMessage { StatusType = StatusType.Ok, Text = "This is OK.", });
            messages.Add(new StatusMessage { StatusType = StatusType.Warning, Text = "This is a warning.", });
        }
     
        /// <summary>
        /// Gets the status items.
        /// </summary>
        /// <value>The status items.</value>
        public ObservableCollection<StatusMessage> StatusItems
        {
            get
            {
                // Every read returns a new collection copied from the stored list. Changes to it
                // do not reach the stored list, and two reads never share an instance.
                return new ObservableCollection<StatusMessage>(this.messages);
            }
        }
    }
}
