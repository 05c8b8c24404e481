/*
 * A Run whose displayed Text follows the bindable BoundText: each change to BoundText copies the
 * new value into Text, but edits to Text are never copied back.
 */
using System.Windows;
using System.Windows.Documents;

namespace Obrotro.DeliveryServices.Admin.Presentation.Controls
{
    public class BindableRun : Run
    {
        public static readonly DependencyProperty BoundTextProperty =
            DependencyProperty.Register("BoundText", typeof(string), typeof(BindableRun), new PropertyMetadata(new PropertyChangedCallback(OnBoundTextChanged)));

        /// <summary>
        /// This runs only when BoundText actually changes, so a Text set directly stays until the
        /// next such change.
        /// </summary>
        private static void OnBoundTextChanged(DependencyObject run, DependencyPropertyChangedEventArgs args)
        {
            ((BindableRun)run).Text = (string)args.NewValue;
        }

        public string BoundText
        {
            get { return (string)GetValue(BoundTextProperty); }
            set { SetValue(BoundTextProperty, value); }
        }
    }
}
