/*
 * Collects DBMS admin, application user and first admin credentials, plus connection settings kept
 * in the shared commonParams control, and uses them to install the database infrastructure. The
 * Install handler runs up to three steps in a fixed order: create the application user, unless
 * that step is skipped; install the metadata; create the first admin user. It stops at the first
 * step that fails. Each step builds its own connection string from a builder chosen by driver
 * type. The first step logs in with the DBMS admin account, and the later two log in as the
 * application user, so that user must already exist. Step errors are shown in a MessageWindow and
 * reported as false. After a full success the Connect as Admin button closes the dialog with a
 * true result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.Common;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Mananagement.Manager.ConnectionComponent
    {
    /// <summary>
    /// Interaction logic for MetadataInstallationWindow.xaml
    /// </summary>
    public partial class MetadataInstallationWindow : Window
        {
        /// <summary>
        /// These properties read and write the text and password boxes directly, so values assigned
        /// before the dialog opens appear as prefilled fields.
        /// </summary>
        public string DbmsAdminUserName { get { return tbSysUserName.Text; } set { tbSysUserName.Text = value; } }
        public string DbmsAdminPassword { get { return tbSysUserPassword.Password; } set { tbSysUserPassword.Password = value; } }
        public string AppUserName { get { return tbAppUserName.Text; } set { tbAppUserName.Text = value; } }
        public string AppUserPassword { get { return tbAppUserPassword.Password; } set { tbAppUserPassword.Password = value; } }
        public string AdminUserName { get { return tbAdminUserName.Text; } set { tbAdminUserName.Text = value; } }
        public string AdminPassword { get { return tbAdminUserPassword.Password; } set { tbAdminUserPassword.Password = value; } }
        /// <summary>
        /// The connection properties pass through to the commonParams control, which every
        /// installation step and the script preview read from.
        /// </summary>
        public string DbName { get { return commonParams.DbName; } set { commonParams.DbName = value; } }
        public string Host { get { return commonParams.Host; } set { commonParams.Host = value; } }
        public int? PortNumber { get { return commonParams.PortNumber; } set { commonParams.PortNumber = value; } }
        public string DriverType { get { return commonParams.DriverType; } set { commonParams.DriverType = value; } }
        public string DriverName { get { return commonParams.DriverName; } set { commonParams.DriverName = value; } }

        public MetadataInstallationWindow()
            {
            InitializeComponent();
            }

        /// <summary>
        /// Returns true only when DialogResult was set to true, which only ConnectAsAdmin does;
        /// closing or cancelling gives false or null, and both become false.
        /// </summary>
        public bool ShowDialogWindow(Window owner)
            {
            Owner = owner;
            DisplayCurrentSettings();
            return ShowDialog() == true;
            }

        /// <summary>
        /// Hides the schema part of the shared parameter control before the dialog opens and then
        /// refreshes it.
        /// </summary>
        private void DisplayCurrentSettings()
            {
            commonParams.SchemaIsVisible = false;
            commonParams.Refresh();
            }

        /// <summary>
        /// Each click clears and rebuilds the progress list and reruns every step from the
        /// beginning, including steps that succeeded on an earlier attempt.
        /// </summary>
        private void Install(object sender, RoutedEventArgs e)
            {
            // Hide the "Install" button, disable the "Cancel" button, and empty out the progress items list.
            bInstall.Visibility = Visibility.Collapsed;
            // Cancel stays disabled while the steps run and is enabled again only after a failure
            // or after success.
            bCancel.IsEnabled = false;
            this.lbProgressItems.Items.Clear();

            // Populate the progress items list with the necessary progress items and display the results of the different installations.
            ProgressItem appUserInstallationProgressItem = new ProgressItem() { Title = "Creating the application user" };
            // Don't even add the "Create the application user" progress item if we're skipping that step!
            if (this.cbSkipAppUserInstallation.IsChecked == false)
                this.lbProgressItems.Items.Add(appUserInstallationProgressItem);
            // The metadata and admin items are always listed, but the application user item is
            // listed only when the skip box reads exactly false, so an indeterminate (null) box
            // also skips it.
            ProgressItem metadataInstallationProgressItem = new ProgressItem() { Title = "Installing the LoBDb.NET infrastructure" };
            this.lbProgressItems.Items.Add(metadataInstallationProgressItem);
            ProgressItem adminUserInstallationProgressItem = new ProgressItem() { Title = "Creating the first LoBDb.NET admin user" };
            this.lbProgressItems.Items.Add(adminUserInstallationProgressItem);
            // DoEvents is called after the list is filled and after each finished step, between
            // the steps, which themselves run on the click handler's thread.
            DispatcherHelper.DoEvents();
            // Again, don't even create the application user if we're skipping that step!
            if (this.cbSkipAppUserInstallation.IsChecked == false)
                {
                // Assigning Status raises change notifications for Status and IconPath, so the
                // item's icon switches from pending to done or failed.
                appUserInstallationProgressItem.Status = InstallAppUser() ? ProgressItem.Statuses.Done : ProgressItem.Statuses.Failed;
                if (appUserInstallationProgressItem.Status == ProgressItem.Statuses.Failed)
                    {
                    // On failure the Install button comes back and Cancel is enabled, so the user
                    // can correct the input and run the whole sequence again; later steps keep
                    // their pending status.
                    bInstall.Visibility = Visibility.Visible;
                    bCancel.IsEnabled = true;
                    return;
                    }
                DispatcherHelper.DoEvents();
                }
            metadataInstallationProgressItem.Status = InstallMetadata() ? ProgressItem.Statuses.Done : ProgressItem.Statuses.Failed;
            if (metadataInstallationProgressItem.Status == ProgressItem.Statuses.Failed)
                {
                bInstall.Visibility = Visibility.Visible;
                bCancel.IsEnabled = true;
                return;
                }
            DispatcherHelper.DoEvents();
            adminUserInstallationProgressItem.Status = InstallAdmin() ? ProgressItem.Statuses.Done : ProgressItem.Statuses.Failed;
            if (adminUserInstallationProgressItem.Status == ProgressItem.Statuses.Failed)
                {
                bInstall.Visibility = Visibility.Visible;
                bCancel.IsEnabled = true;
                return;
                }
            DispatcherHelper.DoEvents();

            // One more step of reporting and the deed is completed.
            bConnectAsAdmin.Visibility = Visibility.Visible;
            // After success Install stays hidden, so the only ways forward are connecting as admin
            // or cancelling.
            bCancel.IsEnabled = true;
            }

        /// <summary>
        /// Returns false without any message when no builder exists for the driver type or the
        /// builder supplies no installer. Unlike the other steps, this one takes its installer from
        /// the builder rather than from Installers.
        /// </summary>
        private bool InstallAppUser()
            {
            // Get the necessary builders.
            ConnectionStringBuilder connectionStringBuilder = ConnectionStringBuilders.GetBuilder(commonParams.DriverType);
            if (connectionStringBuilder == null)
                return false;
            Installer installer = connectionStringBuilder.GetInstaller();
            if (installer == null)
                return false;
            installer.DbProviderName = commonParams.DriverType;
            connectionStringBuilder.Driver = commonParams.DriverName;

            // Configure the connection string bulder with the necessary parameters to create a connection for the intallation.
            connectionStringBuilder.Host = commonParams.Host;
            connectionStringBuilder.UserName = tbSysUserName.Text;
            connectionStringBuilder.UserPassword = tbSysUserPassword.Password;
            // This is the only step that marks the connection as elevated, because it logs in with
            // the DBMS admin account entered in the sys fields.
            connectionStringBuilder.HasElevatedPrivileges = true;
            // MSSQL doesn't use database names in its connections.
            if (commonParams.DriverType != "MSSQLSERVER")
                connectionStringBuilder.DbName = commonParams.DbName;
            // The port is assigned only when one was entered; otherwise the builder keeps its own
            // value.
            if (commonParams.PortNumber != null)
                connectionStringBuilder.PortNumber = (int)commonParams.PortNumber;

            // Configure the installer with the resultant connection string.
            installer.DbConnectionString = connectionStringBuilder.Build();

            // Perform the installation.
            try
                {
                // The database name is passed to CreateAppUser even for MSSQLSERVER, where the
                // connection itself carries no database name.
                installer.CreateAppUser(tbAppUserName.Text, tbAppUserPassword.Password, commonParams.DbName);
                }
            catch (ArgumentException x)
                {
                // The dialog shows the exception message together with the connection string that
                // was used. Exceptions of other types are not caught here and propagate out of the
                // Install click handler.
                MessageWindow m = new MessageWindow(x.Message,"Error Creating Application User",installer.DbConnectionString,false) { Owner = this };
                m.ShowDialog();
                return false;
                }
            catch (DbException x)
                {
                MessageWindow m = new MessageWindow(x.Message, "Error Creating Application User", installer.DbConnectionString, false) { Owner = this };
                m.ShowDialog();
                return false;
                }
            return true;
            }

        /// <summary>
        /// Logs in as the newly created or existing application user to the named database and runs
        /// the installer found by the builder's ProductName. Unlike InstallAppUser, it sets the
        /// database name for every driver type.
        /// </summary>
        private bool InstallMetadata()
            {
            // Get the necessary builders.
            ConnectionStringBuilder connectionStringBuilder = ConnectionStringBuilders.GetBuilder(commonParams.DriverType);
            if (connectionStringBuilder == null)
                return false;
            Installer installer = Installers.GetInstaller(connectionStringBuilder.ProductName);
            if (installer == null)
                return false;
            installer.DbProviderName = commonParams.DriverType;
            connectionStringBuilder.Driver = commonParams.DriverName;

            // Configure the connection string bulder with the necessary parameters to create a connection for the intallation.
            connectionStringBuilder.Host = commonParams.Host;
            connectionStringBuilder.DbName = commonParams.DbName;
            connectionStringBuilder.UserName = tbAppUserName.Text;
            connectionStringBuilder.UserPassword = tbAppUserPassword.Password;
            if (commonParams.PortNumber != null)
                connectionStringBuilder.PortNumber = (int)commonParams.PortNumber;

            // Configure the installer with the resultant connection string.
            installer.DbConnectionString = connectionStringBuilder.Build();

            // Perform the installation.
            try
                {
                installer.Install();
                }
            catch (ArgumentException x)
                {
                MessageWindow m = new MessageWindow(x.Message, "Error Creating LoBDb.NET Metadata", installer.DbConnectionString, false) { Owner = this };
                m.ShowDialog();
                return false;
                }
            catch (DbException x)
                {
                MessageWindow m = new MessageWindow(x.Message, "Error Creating LoBDb.NET Metadata", installer.DbConnectionString, false) { Owner = this };
                m.ShowDialog();
                return false;
                }
            return true;
            }

        /// <summary>
        /// Uses a DomainConfiguration instead of an Installer and relies on the metadata from the
        /// previous step. Domain.Build opens the domain over the application user connection,
        /// AddUser creates the admin account, and the user then gets both schema and security
        /// change rights.
        /// </summary>
        private bool InstallAdmin()
            {
            // Get the necessary builders.
            DomainConfiguration dc = new DomainConfiguration();
            ConnectionStringBuilder connectionStringBuilder = ConnectionStringBuilders.GetBuilder(commonParams.DriverType);
            if (connectionStringBuilder == null)
                return false;
            dc.DbProviderName = commonParams.DriverType;
            connectionStringBuilder.Driver = commonParams.DriverName;

            // Configure the connection string bulder with the necessary parameters to create a connection for the intallation.
            connectionStringBuilder.Host = commonParams.Host;
            connectionStringBuilder.DbName = commonParams.DbName;
            connectionStringBuilder.UserName = tbAppUserName.Text;
            connectionStringBuilder.UserPassword = tbAppUserPassword.Password;
            if (commonParams.PortNumber != null)
                connectionStringBuilder.PortNumber = (int)commonParams.PortNumber;

            // Configure the installer with the resultant connection string.
            dc.DbConnectionString = connectionStringBuilder.Build();

            // Perform the installation.
            try
                {
                Domain d = Domain.Build(dc);
                User u = d.AddUser(tbAdminUserName.Text, tbAdminUserPassword.Password);
                u.CanChangeSchema = true;
                u.CanChangeSecurity = true;
                }
            catch (ArgumentException x)
                {
                MessageWindow m = new MessageWindow(x.Message, "Error Creating LoBDb.NET Admin User", dc.DbConnectionString, false) { Owner = this };
                m.ShowDialog();
                return false;
                }
            catch (DbException x)
                {
                MessageWindow m = new MessageWindow(x.Message, "Error Creating LoBDb.NET Admin User", dc.DbConnectionString, false) { Owner = this };
                m.ShowDialog();
                return false;
                }
            return true;
            }

        /// <summary>
        /// Setting DialogResult closes the window and makes ShowDialogWindow return true, so the
        /// caller can then read AdminUserName and AdminPassword.
        /// </summary>
        private void ConnectAsAdmin(object sender, RoutedEventArgs e)
            {
            DialogResult = true;
            }

        /// <summary>
        /// The DBMS admin fields matter only for creating the application user. The application
        /// user fields stay enabled because the metadata and admin steps log in with them.
        /// </summary>
        private void EnableAppUserInstallation(object sender, RoutedEventArgs e)
            {
            tbSysUserName.IsEnabled = true;
            tbSysUserPassword.IsEnabled = true;
            }

        private void DisableAppUserInstallation(object sender, RoutedEventArgs e)
            {
            tbSysUserName.IsEnabled = false;
            tbSysUserPassword.IsEnabled = false;
            }

        /// <summary>
        /// Shows the application user script for the current names, password and database, without
        /// running it. It silently does nothing when no builder or installer matches the driver
        /// type.
        /// </summary>
        private void DisplayAppUserInstallationScript(object sender, RoutedEventArgs e)
            {
            // Get the necessary builders.
            ConnectionStringBuilder connectionStringBuilder = ConnectionStringBuilders.GetBuilder(commonParams.DriverType);
            if (connectionStringBuilder == null)
                return;
            Installer installer = Installers.GetInstaller(connectionStringBuilder.ProductName);
            if (installer == null)
                return;

            // Show the script.
            ScriptWindow s = new ScriptWindow(installer.GetAppUserInstallationScript(tbAppUserName.Text,tbAppUserPassword.Password,commonParams.DbName)) { Owner = this };
            s.ShowDialog();
            }
        }
    }
