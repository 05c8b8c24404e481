/*
 * Defines a lookless WPF content control for progress message boxes that carries header and footer
 * objects beside its main Content, as dependency properties that can be bound and styled. Its
 * visuals come from a style keyed by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Obrotro.DeliveryServices.Admin.Presentation.Dialogs.ProgressMessageBox
{
    /// <summary>
    /// These attributes only document the named parts a template should provide. Nothing in this
    /// class looks them up.
    /// </summary>
    [TemplatePart(Name = "PART_HeaderContent", Type = typeof(ContentPresenter))]
    [TemplatePart(Name = "PART_InProgress", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Completed", Type = typeof(Controls.IconAndText))]
    [TemplatePart(Name = "PART_FooterContent", Type = typeof(ContentPresenter))]
    public class ProgressMessageBoxControl : ContentControl
    {
        public object HeaderContent
        {
            get
            {
                return this.GetValue(HeaderContentProperty);
            }
            set
            {
                this.SetValue(HeaderContentProperty, value);
            }
        }

        public object FooterContent
        {
            get
            {
                return this.GetValue(FooterContentProperty);
            }
            set
            {
                this.SetValue(FooterContentProperty, value);
            }
        }
        public static readonly DependencyProperty HeaderContentProperty;
        public static readonly DependencyProperty FooterContentProperty;

        /// <summary>
        /// Registers both properties with a null default and points DefaultStyleKey at this type.
        /// WPF then resolves the default style by this type rather than by ContentControl.
        /// </summary>
        static ProgressMessageBoxControl()
        {
            HeaderContentProperty = DependencyProperty.Register("HeaderContent", typeof(System.Object), typeof(ProgressMessageBoxControl), new UIPropertyMetadata(null));
            FooterContentProperty = DependencyProperty.Register("FooterContent", typeof(System.Object), typeof(ProgressMessageBoxControl), new UIPropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgressMessageBoxControl), new FrameworkPropertyMetadata(typeof(ProgressMessageBoxControl)));
        }
    }
}
