/*
 * A text box that selects all its text when it gains keyboard focus or is double-clicked, and
 * makes the first click on an unfocused box only focus it.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Lormevex.Mananagement.Manager.ConnectionComponent
{
  public class ClickSelectTextBox : TextBox
  {
    public ClickSelectTextBox()
    {
      // Passing true runs these handlers even when other handlers already marked the event
      // handled.
      AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton), true);
      AddHandler(GotKeyboardFocusEvent, new RoutedEventHandler(SelectAllText), true);
      AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(SelectAllText), true);
    }

    static void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
    {
      DependencyObject parent = e.OriginalSource as UIElement;
      while (parent != null && !(parent is TextBox))
      {
        parent = VisualTreeHelper.GetParent(parent);
      }

      if (parent != null)
      {
        var textBox = (TextBox)parent;
        if (!textBox.IsKeyboardFocusWithin)
        {
          textBox.Focus();
          // Marking the press handled stops the normal click from replacing the selection made on
          // focus with a caret.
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
