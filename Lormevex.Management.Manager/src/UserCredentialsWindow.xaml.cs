using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common.Interfaces;
using Lormevex.Management.Manager.Common;
using Lormevex.Mananagement.Manager.ConnectionComponent;
using System.Data.Common;

namespace Lormevex.Management.Manager {
    /// <summary>
    /// Interaction logic for UserCredentialsWindow.xaml
    /// </summary>
    public partial class UserCredentialsWindow : Window, IUserCredentialsWindow {
        #region Constructors

        public UserCredentialsWindow() {
            InitializeComponent();

            // Focus username.
            tbUserName.Focus();
        }

        #endregion

        #region IUserCredentialsWindow

        /// <summary>
        /// Shows the credentials window.
        /// </summary>
        /// <param name="owner">The owner window to show above.</param>
        /// <returns>Returns true if the user connected successfully, otherwise false.</returns>
        public bool ShowDialogWindow(Window owner) {
            // Validate args.
            if (owner == null) throw new ArgumentNullException("owner");
            // Without a configuration there is nothing to connect to, so the window is not shown
            // and false is returned.
            if (DomainConfig == null) return (false);

            // Set window's owner.
            this.Owner = owner;

            // Display the current user name.
            DisplayUserName();

            // A window closed without setting DialogResult yields null, treated as a failed
            // connection.
            return ((this.ShowDialog() ?? false));
        }

        void DisplayUserName() {
            if (DomainConfig == null) return;
            var builder = DomainConfig.GetConnectionStringBuilder();
            if (builder == null) return;
            // Prefills the user name from the current connection string; the password is never
            // prefilled.
            tbUserName.Text = builder.UserName;
        }

        /// <summary>
        /// Build the domain configuration using the window's settings.
        /// </summary>
        /// <returns>Returns the new domain configuration.</returns>
        DomainConfiguration BuildDomainConfiguration() {
            if (DomainConfig == null) { return (null); }

            // Get the connexting string builder.
            var builder = DomainConfig.GetConnectionStringBuilder();
            if (builder == null) { return (null); }

            // Update with new settings.
            builder.UserName = tbUserName.Text;
            // Changes the builder only; DomainConfig itself is not touched until a connection
            // succeeds.
            builder.UserPassword = pbUserPassword.Password;

            // Create a new domain configuration and set the new dbconnection string.
            var newDomainConfig = DomainConfig.CreateCopy();
            // Works on a copy so a failed attempt leaves the caller's configuration unchanged.
            newDomainConfig.DbConnectionString = builder.Build();

            return (newDomainConfig);
        }

        /// <summary>
        /// Connect to the database.
        /// </summary>
        void Connect(object sender, RoutedEventArgs e) {
            var newDomainConfig = BuildDomainConfiguration();

            try {
                // Building the domain is the test of the credentials; a failure keeps the window
                // open for another try.
                Domain.Build(newDomainConfig);
            }
            catch (ArgumentException err) {
                new MessageWindow(err.Message, "Connection Error", newDomainConfig.DbConnectionString, false) {
                    Owner = MainWindow.Default
                }.ShowDialog();

                return;
            }
            catch (DbException err) {
                new MessageWindow(err.Message, "Connection Error", newDomainConfig.DbConnectionString, false) {
                    Owner = MainWindow.Default
                }.ShowDialog();

                return;
            }

            // Only a successful build replaces DomainConfig and closes the dialog with true.
            DomainConfig = newDomainConfig;
            DialogResult = true;
        }

        /// <summary>
        /// Get or set the domain configuration.
        /// </summary>
        public DomainConfiguration DomainConfig { get; set; }

        #endregion
    }
}
