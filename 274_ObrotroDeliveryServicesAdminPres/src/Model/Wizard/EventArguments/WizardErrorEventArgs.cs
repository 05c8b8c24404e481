/*
 * Event data carrying the message text of an error reported during a wizard.
 */
using System;

namespace Obrotro.DeliveryServices.Admin.Presentation.Model.Wizard.EventArguments
{
    public class WizardErrorEventArgs : EventArgs
    {
        public WizardErrorEventArgs(string message)
        {
            Message = message;
        }
        public string Message { get; private set; }
    }
}
