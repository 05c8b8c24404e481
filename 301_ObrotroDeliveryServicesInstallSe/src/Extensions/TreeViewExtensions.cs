/*
 * The AutoFocusFirstItem attached property makes a TreeView pass keyboard focus to its first item
 * when the tree itself receives focus. Setting it true subscribes a GotFocus handler, and setting
 * it false removes that handler. Elements that are not a TreeView are ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Extensions
{
     public class TreeViewExtensions
    {
        public static readonly DependencyProperty AutoFocusFirstItemProperty =
		 DependencyProperty.RegisterAttached("AutoFocusFirstItem", 
                                       typeof(bool),
                                       typeof(TreeViewExtensions), 
                                        new UIPropertyMetadata(false,
                                        delegate(DependencyObject sender, DependencyPropertyChangedEventArgs e)
                                        {
                                          TreeView tv = sender as TreeView;
                                          if (tv == null)
                                              return;
                                          bool enabled = (bool)e.NewValue;
                                          if (enabled)
                                          {
                                            tv.GotFocus += new RoutedEventHandler(tv_GotFocus);
                                          }
                                          else
                                          {
                                            // A new delegate over the same static method compares
                                            // equal to the one added earlier, so this removes it.
                                            tv.GotFocus -= new RoutedEventHandler(tv_GotFocus);
                                          }
        }));

       
        public static bool GetAutoFocusFirstItem(DependencyObject obj)
        {
          return (bool)obj.GetValue(AutoFocusFirstItemProperty);
        }
        public static void SetAutoFocusFirstItem(DependencyObject obj, bool value)
        {
          obj.SetValue(AutoFocusFirstItemProperty, value);
        }
        private static void tv_GotFocus(object sender, RoutedEventArgs e)
        {
          TreeView tv= (TreeView)sender;
          // GotFocus bubbles, so the OriginalSource check limits this to focus landing on the tree
          // itself rather than on an item inside it. Without the check, focusing any child would
          // push focus back to the first item. An empty tree is left alone.
          if ((tv.Items.Count > 0) && (e.OriginalSource == tv))
          {
            ((TreeViewItem)tv.ItemContainerGenerator.ContainerFromIndex(0)).Focus();
          }

        }
    };
}
