using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace ScoutUI
{
    // Window that can popup in the main app
    public partial class PopupDialogWindow : Window
    {
        public PopupDialogWindow(System.Windows.Controls.UserControl body)
        {
            InitializeComponent();
            // The passed control becomes the whole dialog content, so one window type serves every
            // dialog below.
            this.Body.Children.Add(body);
        }

        // onmouse click move the window
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // DragMove must run while the left button is down, which this handler guarantees; it
            // lets the borderless pop-up be moved from any point.
            DragMove();
        }

        /// <summary>
        /// Returns whatever the control holds in MachineFQDN after the dialog closes, whether it
        /// was confirmed or cancelled.
        /// </summary>
        public static string ShowAddMachine(Window parentWindow, List<String> KnownMachineNames)
        {
            // Make a HashSet<String> as a parameter to pass into ScoutUI.DialogControls.AddMachine
            HashSet<string> KnownMachinesHashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The set ignores case, so names that differ only in case collapse into one entry.
            foreach (string name in KnownMachineNames)
            {
                KnownMachinesHashSet.Add(name);
            }

            // Instantiate the control
            var userControl = new ScoutUI.DialogControls.AddMachine(KnownMachinesHashSet);

            // Instantiate the window
            var dialog = new ScoutUI.PopupDialogWindow(userControl);

            // Set the parent
            dialog.Owner = parentWindow;

            // Show as a modal
            dialog.ShowDialog();

            return userControl.MachineFQDN;
        }

        public static ScoutUI.DialogControls.AddHealthCheckMachine ShowAddHealthCheckMachine(Window parentWindow, List<String> KnownMachineIdentityList)
        {
            // Make a HashSet<String> as a parameter to pass into ScoutUI.DialogControls.AddHealthCheckMachine
            HashSet<string> KnownMachinesHashSet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in KnownMachineIdentityList)
            {
                KnownMachinesHashSet.Add(name);
            }

            // Instantiate the control
            var userControl = new ScoutUI.DialogControls.AddHealthCheckMachine(KnownMachinesHashSet);

            // Instantiate the window
            var dialog = new ScoutUI.PopupDialogWindow(userControl);

            // Set the parent
            dialog.Owner = parentWindow;

            // Show as a modal
            dialog.ShowDialog();

            // The control itself is handed back so the caller can read every field it gathered.
            return userControl;
        }

        public static bool ShowRemoveMachineWarning(Window parentWindow)
        {
            // Instantiate the control
            var userControl = new ScoutUI.DialogControls.RemoveManualMachine();

            // Instantiate the window
            var dialog = new ScoutUI.PopupDialogWindow(userControl);

            // Set the parent
            dialog.Owner = parentWindow;

            // Show as a modal
            dialog.ShowDialog();

            // The result is read from the control, not from DialogResult, so closing the window
            // any other way counts as declining.
            return userControl.ContinueClicked;
        }

        public static bool ShowContinueTracingWarning(Window parentWindow)
        {
            // Instantiate the control
            var userControl = new ScoutUI.DialogControls.ContinueTracing();

            // Instantiate the window
            var dialog = new ScoutUI.PopupDialogWindow(userControl);

            // Set the parent
            dialog.Owner = parentWindow;

            // Show as a modal
            dialog.ShowDialog();

            return userControl.ContinueClicked;
        }
    }
}
