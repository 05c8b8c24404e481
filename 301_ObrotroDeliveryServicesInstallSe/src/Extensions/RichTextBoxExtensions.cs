/*
 * The IsReadOnlyEx attached property blocks edits on any TextBoxBase, such as a RichTextBox.
 * Turning it on builds new command bindings that disable formatting, cut and paste, and stores
 * them in a private attached context on the box. It then adds those bindings and hooks preview
 * handlers that swallow drops, typed text and a few editing keys. Turning it off reads that
 * context back, removes exactly those bindings and unhooks the same handlers, so the two branches
 * must stay mirror images of each other.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Extensions
{
    public class RichTextBoxExtensions
    {
        /// <summary>
        /// Defaults to false, and the change callback only fires when the value actually changes.
        /// On a text box, the off branch therefore runs only after the on branch has stored a
        /// context.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyExProperty
            = DependencyProperty.RegisterAttached(
                "IsReadOnlyEx",
                typeof(bool),
                typeof(RichTextBoxExtensions),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, IsReadOnlyExChanged));

        /// <summary>
        /// Private per-element slot for the bindings added by the on branch. Removal needs the same
        /// CommandBinding instances, not equal new ones.
        /// </summary>
        private static readonly DependencyProperty IsReadOnlyExContextProperty
            = DependencyProperty.RegisterAttached("IsReadOnlyExContext", typeof(IsReadOnlyExContext), typeof(RichTextBoxExtensions));

        public static bool GetIsReadOnlyEx(DependencyObject dependencyObject)
        {
            return (bool)dependencyObject.GetValue(IsReadOnlyExProperty);
        }

        public static void SetIsReadOnlyEx(DependencyObject dependencyObject, bool value)
        {
            dependencyObject.SetValue(IsReadOnlyExProperty, value);
        }

        private static void IsReadOnlyExChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBoxBase = d as TextBoxBase;
            if (textBoxBase == null)
            {
                return;
            }

            if (e.NewValue as Boolean? ?? false)
            {
                // Each box gets its own new list, so turning one box off never removes bindings
                // that belong to another box.
                var commandBindings = GenerateCommandBindings();

                var context = new IsReadOnlyExContext
                    {
                        CommandBindings = commandBindings
                    };

                // Kept on the element itself so the static callback can later find what it added
                // to this particular box.
                textBoxBase.SetValue(IsReadOnlyExContextProperty, context);

                // Add Command Bindings
                textBoxBase.CommandBindings.AddRange(commandBindings);

                // Subscribe to Events
                textBoxBase.PreviewDrop += MarkEventAsHandled;
                // PreviewKeyDown blocks only the keys checked in IsReadOnlyExPreviewKeyDown; keys
                // such as the arrows are not handled and still reach the box.
                textBoxBase.PreviewKeyDown += IsReadOnlyExPreviewKeyDown;
                textBoxBase.PreviewTextInput += MarkEventAsHandled;
            }
            else
            {
                // Cast without a null check, relying on the on branch having stored a context for
                // this element.
                IsReadOnlyExContext context = (IsReadOnlyExContext)textBoxBase.GetValue(IsReadOnlyExContextProperty);

                textBoxBase.ClearValue(IsReadOnlyExContextProperty);

                foreach (var commandBinding in context.CommandBindings)
                {
                    textBoxBase.CommandBindings.Remove(commandBinding);
                }

                // Unhooking uses the same static method groups as the on branch, so the delegates
                // compare equal and are actually removed.
                textBoxBase.PreviewDrop -= MarkEventAsHandled;
                textBoxBase.PreviewKeyDown -= IsReadOnlyExPreviewKeyDown;
                textBoxBase.PreviewTextInput -= MarkEventAsHandled;
            }
        }

        /// <summary>
        /// Builds one disabling binding per command: fourteen alignment, indentation and toggle
        /// commands, plus Paste and Cut. Copy is not in the list, so it keeps the box's own
        /// handling.
        /// </summary>
        private static List<CommandBinding> GenerateCommandBindings()
        {
            var commandBindings = new List<CommandBinding>
                {
                    // Disable Rich Style Commands
                    GenerateCommandBinding(EditingCommands.AlignCenter),
                    GenerateCommandBinding(EditingCommands.AlignJustify),
                    GenerateCommandBinding(EditingCommands.AlignLeft),
                    GenerateCommandBinding(EditingCommands.AlignRight),
                    GenerateCommandBinding(EditingCommands.DecreaseIndentation),
                    GenerateCommandBinding(EditingCommands.IncreaseIndentation),
                    GenerateCommandBinding(EditingCommands.ToggleBold),
                    GenerateCommandBinding(EditingCommands.ToggleBullets),
                    GenerateCommandBinding(EditingCommands.ToggleInsert),
                    GenerateCommandBinding(EditingCommands.ToggleItalic),
                    GenerateCommandBinding(EditingCommands.ToggleNumbering),
                    GenerateCommandBinding(EditingCommands.ToggleSubscript),
                    GenerateCommandBinding(EditingCommands.ToggleSuperscript),
                    GenerateCommandBinding(EditingCommands.ToggleUnderline),

                    // Disable Cut Paste Type Commands
                    GenerateCommandBinding(ApplicationCommands.Paste),
                    GenerateCommandBinding(ApplicationCommands.Cut)
                };

            return commandBindings;
        }

        private static CommandBinding GenerateCommandBinding(ICommand command)
        {
            // Executed does nothing. The CanExecute handler reports false, stops further routing
            // and marks the query handled, so the command reports as disabled for this box.
            return new CommandBinding(command,
                (localSender, localEventArgs) => { /*Intentionally Blank*/ },
                (localSender, localEventArgs) =>
                    {
                        localEventArgs.ContinueRouting = false;
                        localEventArgs.CanExecute = false;
                        localEventArgs.Handled = true;
                    });
        }

        private static void IsReadOnlyExPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handle Non Permitted Key Presses
            if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Space || e.Key == Key.Return)
            {
                // Backspace, Delete, Space and Enter are swallowed in preview, so they never reach
                // the box's own key handling. Typed characters are blocked separately through
                // PreviewTextInput.
                e.Handled = true;
            }
        }

        private static void MarkEventAsHandled(object sender, RoutedEventArgs e)
        {
            // Shared by PreviewDrop and PreviewTextInput: marking the preview event handled stops
            // the box from inserting dropped or typed content.
            e.Handled = true;
        }

        private sealed class IsReadOnlyExContext
        {
            public IEnumerable<CommandBinding> CommandBindings { get; set; }
        }
    }
}
