/*
 * Opens a fixed web address with Process.Start, which hands it to the system's default handler;
 * CanExecute always returns true.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Admin.Stores.CreateStore.ViewModels
{
    public class ShowGoToMeetingUrlCommand : ICommand
    {
        const string GO_TO_MEETING_URL = "http://www.gotomeeting.com/fec/ctxs/receiver/g2m";

        public void Execute(object parameter)
        {
            Process.Start(GO_TO_MEETING_URL);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
