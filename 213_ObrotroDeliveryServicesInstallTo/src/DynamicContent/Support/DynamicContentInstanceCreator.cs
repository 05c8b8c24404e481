/*
 * Chooses the dynamic wrapper for a plain WPF document element: the requested TDynamicElement
 * decides whether the inline or the block wrappers are tried, the first branch whose WPF type
 * matches the element builds the wrapper of the same name around it, and ListItem and TableCell
 * are tried whatever type is requested. A null result tells the caller that no wrapper applies,
 * and DynamicCollection's IList.Insert turns it into an InvalidOperationException.
 */
using System.Windows;
using System.Windows.Documents;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.DynamicContent.Support
{
    public class DynamicContentInstanceCreator
    {
        /// <summary>
        /// Virtual so that a derived creator registered through
        /// DynamicContentActivator.SetActivator can handle more element types. The WPF types are
        /// written with their full namespace; the unqualified names are the wrapper types, each
        /// constructed from the WPF element it wraps.
        /// </summary>
        public virtual TDynamicElement CreateInstance<TDynamicElement, TElement>(TElement innerElement)
            where TDynamicElement : DependencyObject, ISupportVisiblity
        {
            // A branch is entered only on an exact match with the requested type, so asking for a
            // subclass skips straight to the ListItem and TableCell checks. Each as-cast yields
            // null instead of throwing when the wrapper is not a TDynamicElement.
            if (typeof (TDynamicElement) == typeof (Inline))
            {
                if (innerElement is System.Windows.Documents.Run)
                {
                    return new Run(innerElement as System.Windows.Documents.Run) as TDynamicElement;
                }

                if (innerElement is System.Windows.Documents.Bold)
                {
                    return new Bold(innerElement as System.Windows.Documents.Bold) as TDynamicElement;
                }

                if (innerElement is System.Windows.Documents.Italic)
                {
                    return new Italic(innerElement as System.Windows.Documents.Italic) as TDynamicElement;
                }

                if (innerElement is System.Windows.Documents.Hyperlink)
                {
                    return new Hyperlink(innerElement as System.Windows.Documents.Hyperlink) as TDynamicElement;
                }

                if (innerElement is System.Windows.Documents.Figure)
                {
                    return new Figure(innerElement as System.Windows.Documents.Figure) as TDynamicElement;
                }

                if (innerElement is System.Windows.Documents.Floater)
                {
                    return new Floater(innerElement as System.Windows.Documents.Floater) as TDynamicElement;
                }

                // A plain Span, a LineBreak and other unlisted inlines match none of these checks
                // and end at the null return.
                if (innerElement is System.Windows.UIElement)
                {
                    return new InlineUIContainer(innerElement as System.Windows.UIElement) as TDynamicElement;
                }
            }
            else if (typeof (TDynamicElement) == typeof (Block))
            {
                if (innerElement is System.Windows.Documents.BlockUIContainer)
                {
                    return new BlockUIContainer(innerElement as System.Windows.Documents.BlockUIContainer) as TDynamicElement;
                }

                if (innerElement is System.Windows.Documents.List)
                {
                    return new List(innerElement as System.Windows.Documents.List) as TDynamicElement;
                }

                if (innerElement is System.Windows.Documents.Paragraph)
                {
                    return new Paragraph(innerElement as System.Windows.Documents.Paragraph) as TDynamicElement;
                }

                if (innerElement is System.Windows.Documents.Section)
                {
                    return new Section(innerElement as System.Windows.Documents.Section) as TDynamicElement;
                }

                if (innerElement is System.Windows.Documents.Table)
                {
                    return new Table(innerElement as System.Windows.Documents.Table) as TDynamicElement;
                }
            }

            // ListItems and TableCells only get wrapped if a parent collection requests them
            if (innerElement is System.Windows.Documents.ListItem)
            {
                return new ListItem(innerElement as System.Windows.Documents.ListItem) as TDynamicElement;
            }

            if (innerElement is System.Windows.Documents.TableCell)
            {
                return new TableCell(innerElement as System.Windows.Documents.TableCell) as TDynamicElement;
            }

            return null;
        }
    }
}
