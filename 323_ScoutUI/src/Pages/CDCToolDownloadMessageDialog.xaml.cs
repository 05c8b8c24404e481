using System.Windows;

namespace ScoutUI.Pages
{
    /// <summary>
    /// Interaction logic for CDCToolDownloadMessageDialog.xaml
    /// </summary>
    public partial class CDCToolDownloadMessageDialog : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CDCToolDownloadMessageDialog"/> class.
        /// </summary>
        public CDCToolDownloadMessageDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CDCToolDownloadMessageDialog"/> class with a custom message.
        /// </summary>
        /// <param name="message">The message to display in the dialog.</param>
        public CDCToolDownloadMessageDialog(string message) : this()
        {
            // This runs after this() has called InitializeComponent, so download_message already
            // exists when the text is set.
            download_message.Text = message;
        }

        /// <summary>
        /// Handles the click event for the OK button, closing the dialog.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void MessageOkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // The caller must set Owner before showing this dialog: OK also closes the window that
            // opened it, and CenterOwner positions the dialog against it.
            Owner.Close();
        }
    }
}
