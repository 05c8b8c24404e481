/*
 * A detail panel control whose template must supply a list view named PART_ListView. It exposes
 * two dependency properties that the template can bind to: the per-item data template and the
 * list's view definition.
 */
namespace Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using Obrotro.Console.CommonControls.ListControls;
    using Obrotro.DeliveryServices.Admin.Presentation.DetailsTabs.Controls;

    /// <summary>
    /// The control template is expected to supply a ObrotroListView named PART_ListView.
    /// </summary>
    [TemplatePart(Name = "PART_ListView", Type = typeof(ObrotroListView))]
    public class ListViewTabControl : DetailPanelControl
    {
        public static readonly DependencyProperty ListItemContentTemplateProperty;
        public static readonly DependencyProperty ListViewTemplateProperty;

        /// <summary>
        /// Registers both properties with a null default, then points the default style key at this
        /// type so that the style defined for this control is used instead of the base one.
        /// </summary>
        static ListViewTabControl()
        {
            ListItemContentTemplateProperty = DependencyProperty.Register("ListItemContentTemplate", typeof(DataTemplate), typeof(ListViewTabControl), new UIPropertyMetadata(null));
            ListViewTemplateProperty = DependencyProperty.Register("ListViewTemplate", typeof(ViewBase), typeof(ListViewTabControl), new UIPropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListViewTabControl), new FrameworkPropertyMetadata(typeof(ListViewTabControl)));
        }

        public DataTemplate ListItemContentTemplate
        {
            get { return (DataTemplate)GetValue(ListItemContentTemplateProperty); }
            set { SetValue(ListItemContentTemplateProperty, value); }
        }

        /// <summary>
        /// Typed as ViewBase, so it takes a view object such as a GridView, which defines the
        /// list's columns and layout.
        /// </summary>
        public ViewBase ListViewTemplate
        {
            get { return (ViewBase)GetValue(ListViewTemplateProperty); }
            set { SetValue(ListViewTemplateProperty, value); }
        }
    }
}
