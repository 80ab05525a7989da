using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Lormevex.Management.Manager.Common
{
    /// <summary>
    /// Textbox subclass which selects the complete text when focused by clicking into the box and doesn't deselect
    /// </summary>
    public class ClickSelectTextBox : TextBox
    {
        public ClickSelectTextBox()
        {
            // Handlers are registered with handledEventsToo true, so they still run when a part of
            // the TextBox has already handled the event.
            AddHandler(PreviewMouseLeftButtonDownEvent,
                       new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
            AddHandler(GotKeyboardFocusEvent,
                       new RoutedEventHandler(SelectAllText), true);
            AddHandler(MouseDoubleClickEvent,
                       new RoutedEventHandler(SelectAllText), true);
        }

        /// <summary>
        /// Runs on the preview of the left click. If focus is not yet inside the box, focusing it
        /// and marking the event handled stops the click from placing the caret, so the text
        /// SelectAllText selected on focus stays selected.
        /// </summary>
        static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Find the TextBox
            DependencyObject parent = e.OriginalSource as UIElement;

            // The click's OriginalSource is usually an inner visual part of the template, so walk
            // up to the owning TextBox.
            while (parent != null && !(parent is TextBox))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (parent != null)
            {
                var textBox = (TextBox)parent;

                // When the box already has focus, the click goes through so the user can place the
                // caret.
                if (!textBox.IsKeyboardFocusWithin)
                {
                    // Only select all if the current textbox wasn't the last to be focused
                    textBox.Focus();
                    e.Handled = true;
                }
            }
        }

        static void SelectAllText(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }
    }
}
