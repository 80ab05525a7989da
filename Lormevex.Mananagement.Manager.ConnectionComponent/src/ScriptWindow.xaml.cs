using System;
using System.Windows;

namespace Lormevex.Mananagement.Manager.ConnectionComponent {
    /// <summary>
    /// This is the script window which displays an SQL script.
    /// </summary>
    public partial class ScriptWindow {
        /// <summary>
        /// Creates a new script window instance.
        /// </summary>
        /// <param name="script">The SQL script to display</param>
        /// <exception cref="ArgumentNullException"><paramref name="script"/> is null.</exception>
        public ScriptWindow(string script) {
            if (script == null) {
                throw new ArgumentNullException("script");
            }
            InitializeComponent();
            tbScript.Text = script;
        }

        private void Close(object sender, RoutedEventArgs e) {
            // Setting DialogResult also closes the window; this is valid only when the window was
            // opened with ShowDialog.
            DialogResult = true;
        }

        private void CopyToClipboard(object sender, RoutedEventArgs e) {
            // tbScript.Text is only set from the constructor argument, which is checked for null.
            Clipboard.SetText(tbScript.Text);
        }
    }
}
