/*
 * Removes the installed database infrastructure through a dialog that takes only the application
 * user's credentials and the connection settings in the shared commonParams control. Uninstall
 * builds a connection string for the chosen driver type, hands it to the matching installer and
 * calls its Uninstall method. ArgumentException or DbException errors are shown in a MessageWindow
 * and leave the dialog open. Only a successful uninstall sets DialogResult to true, which closes
 * the window and makes ShowDialogWindow return true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.Common;
using Lormevex.Core;

namespace Lormevex.Mananagement.Manager.ConnectionComponent
    {
    /// <summary>
    /// Interaction logic for MetadataUninstallationWindow.xaml
    /// </summary>
    public partial class MetadataUninstallationWIndow : Window
        {
        public string AppUserName { get { return tbAppUserName.Text; } set { tbAppUserName.Text = value; } }
        public string AppUserPassword { get { return tbAppUserPassword.Password; } set { tbAppUserPassword.Password = value; } }
        public string DriverType { get { return commonParams.DriverType; } set { commonParams.DriverType = value; } }
        public string DriverName { get { return commonParams.DriverName; } set { commonParams.DriverName = value; } }
        public string Host { get { return commonParams.Host; } set { commonParams.Host = value; } }
        public int? PortNumber { get { return commonParams.PortNumber; } set { commonParams.PortNumber = value; } }
        public string DbName { get { return commonParams.DbName; } set { commonParams.DbName = value; } }

        public MetadataUninstallationWIndow()
            {
            InitializeComponent();
            }

        /// <summary>
        /// Returns false when the window is closed without a successful uninstall, because
        /// DialogResult is then false or null.
        /// </summary>
        public bool ShowDialogWindow(Window owner)
            {
            Owner = owner;
            DisplayCurrentSettings();
            return ShowDialog() == true;
            }

        private void DisplayCurrentSettings()
            {
            commonParams.SchemaIsVisible = false;
            commonParams.Refresh();
            }

        /// <summary>
        /// Returns without any message when no builder exists for the driver type or no installer
        /// matches the builder's ProductName, so the dialog simply stays open.
        /// </summary>
        private void Uninstall(object sender, RoutedEventArgs e)
            {
            // Get the necessary builders.
            ConnectionStringBuilder connectionStringBuilder = ConnectionStringBuilders.GetBuilder(commonParams.DriverType);
            if (connectionStringBuilder == null)
                return;
            Installer installer = Installers.GetInstaller(connectionStringBuilder.ProductName);
            if (installer == null)
                return;
            // The provider name and driver both come from the driver fields, and the connection
            // logs in as the application user without elevated privileges.
            installer.DbProviderName = commonParams.DriverType;
            connectionStringBuilder.Driver = commonParams.DriverName;
            
            // Configure the connection string bulder with the necessary parameters to create a connection for the intallation.
            connectionStringBuilder.Host = commonParams.Host;
            connectionStringBuilder.UserName = tbAppUserName.Text;
            connectionStringBuilder.UserPassword = tbAppUserPassword.Password;
            connectionStringBuilder.DbName = commonParams.DbName;
            if (commonParams.PortNumber != null)
                connectionStringBuilder.PortNumber = (int)commonParams.PortNumber;

            // Configure the installer with the resultant connection string.
            installer.DbConnectionString = connectionStringBuilder.Build();

            // Perform the uninstallation.
            try
                {
                // When an error is reported the method returns before DialogResult is set, so the
                // user can change the input and try again. Exceptions of other types propagate out
                // of the click handler.
                installer.Uninstall();
                }
            catch (ArgumentException x)
                {
                MessageWindow m = new MessageWindow(x.Message, "Error Uninstalling LoBDb.NET Database", installer.DbConnectionString, false) { Owner = this };
                m.ShowDialog();
                return;
                }
            catch (DbException x)
                {
                MessageWindow m = new MessageWindow(x.Message, "Error Uninstalling LoBDb.NET Database", installer.DbConnectionString, false) { Owner = this };
                m.ShowDialog();
                return;
                }

            // One more step of reporting and the deed is completed; close this window.
            DialogResult = true;
            }
        }
    }
