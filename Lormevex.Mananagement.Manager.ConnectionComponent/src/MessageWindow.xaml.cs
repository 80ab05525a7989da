/*
 * A dialog that shows a connection message, the connection string used and a success or error
 * icon. On failure it also offers a button that copies both texts to the clipboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Lormevex.Mananagement.Manager.ConnectionComponent
{
  /// <summary>
  /// Interaction logic for MessageWindow.xaml
  /// </summary>
  public partial class MessageWindow : Window
  {
    public MessageWindow(string message, string header, string connectionString, bool success = false)
    {
      // All three arguments are checked before any XAML is loaded.
      if (message == null)
      {
        throw new ArgumentNullException("message");
      }

      if (header == null)
      {
        throw new ArgumentNullException("header");
      }

      if (connectionString == null)
      {
        throw new ArgumentNullException("connectionString");
      }

      this.DataContext = this;
      
      InitializeComponent();

      Title = header;
      tbMessage.Text = message;
      tbConnString.Text = connectionString;

      // BeginInit and EndInit bracket the UriSource assignment, so the image loads once from the
      // resource picked by success.
      BitmapImage bmp = new BitmapImage();
      bmp.BeginInit();
      if (success)
      {
        bCopyToClipboard.Visibility = Visibility.Hidden;
        bmp.UriSource = new Uri(@"pack://application:,,,/Lormevex.Mananagement.Manager.ConnectionComponent;component/Images/success.png", UriKind.Absolute);
      }
      else
      {
        bmp.UriSource = new Uri(@"pack://application:,,,/Lormevex.Mananagement.Manager.ConnectionComponent;component/Images/error.png", UriKind.Absolute);
      }
      bmp.EndInit();

      logoImage.Source = bmp;
    }

    private void Close(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult closes a window opened with ShowDialog and returns true to the
      // caller.
      DialogResult = true;
    }

    private void CopyToClipboard(object sender, RoutedEventArgs e)
    {
      // With message "Login failed" and connection string "Server=x", this gives "Login failed
      // (connection string used: Server=x)".
      string textToCopy = string.Format("{0} (connection string used: {1})", tbMessage.Text, tbConnString.Text);
      Clipboard.SetText(textToCopy);
    }

  }
}
