/*
 * An ItemsControl that lays out its items as one joined row. Each time its item collection
 * changes, it rewrites SplitButton's ButtonType on every item that is a DependencyObject: Left for
 * the first, Right for the last and MiddleH for the rest. Items that need a container are wrapped
 * in a new SplitButton.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Obrotro.Console.CommonControls.Chrome;

namespace Obrotro.Console.CommonControls
{
    public class SplitButtonContainer : ItemsControl
    {
        static SplitButtonContainer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof (SplitButtonContainer),
                                                     new FrameworkPropertyMetadata(typeof (SplitButtonContainer)));
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            for (var i = 0; i < Items.Count; i++)
            {
                var type = Items[i] as DependencyObject;

                if (type != null)
                {
                    // Example: three items get Left, MiddleH, Right; two get Left, Right; a single
                    // item gets Left because the first test wins. Plain data items are skipped, so
                    // their SplitButton containers keep the default.
                    if (i == 0)
                    {
                        type.SetValue(SplitButton.ButtonTypeProperty, SplitButtonType.Left);
                    }
                    else if (i == Items.Count - 1)
                    {
                        type.SetValue(SplitButton.ButtonTypeProperty,
                                      SplitButtonType.Right);
                    }
                    else
                    {
                        type.SetValue(SplitButton.ButtonTypeProperty, SplitButtonType.MiddleH);
                    }
                }
            }

            base.OnItemsChanged(e);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SplitButton();
        }
    }
}
