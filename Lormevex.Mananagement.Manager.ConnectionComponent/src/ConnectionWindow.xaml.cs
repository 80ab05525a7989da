/*
 * Shows a modal dialog for editing a database connection configuration and hands the edited
 * configuration back to the caller. The caller may set DomainConfiguration and ConnectionAlias,
 * then calls ShowDialogWindow. That call loads the fields, parsing the stored connection string
 * with the builder for the provider. Connect rebuilds the configuration from the fields and closes
 * the dialog with a true result. The test, install and uninstall handlers read the same field
 * values, and a successful install replaces the configuration and reloads it. The alias and the
 * empty-string flag recorded while loading decide in Connect whether the alias is generated again.
 */
using System;
using System.Windows;
using System.Data.Common;
using Lormevex.Core;

namespace Lormevex.Mananagement.Manager.ConnectionComponent
{
	/// <summary>
	/// Interaction logic for ConnectionWindow.xaml
	/// </summary>
	public partial class ConnectionWindow : Window
	{
		public const string TitleStringName = "ConnectionWindow.Title";
		public const string DescriptionStringName = "ConnectionWindow.Description";
		public const string UserCredentialsGroupBoxStringName = "ConnectionWindow.UserGroupBox";
		public const string DriverGroupBoxStringName = "ConnectionWindow.DriverGroupBox";
		public const string DriverTypeStringName = "ConnectionWindow.DriverType";
		public const string DriverNameStringName = "ConnectionWindow.DriverName";
		public const string DbLocationGroupBoxStringName = "ConnectionWindow.DbLocationGroupBox";
		public const string HostStringName = "ConnectionWindow.Host";
		public const string PortStringName = "ConnectionWindow.Port";
		public const string DbNameStringName = "ConnectionWindow.DbName";
		public const string SchemaStringName = "ConnectionWindow.Schema";
		public const string UserNameStringName = "ConnectionWindow.UserName";
		public const string UserPasswordStringName = "ConnectionWindow.UserPassword";
		public const string SaveUserCredentialsCheckBoxStringName = "ConnectionWindow.SaveUserCredentialsCheckBox";
		public const string ConnectButtonTextStringName = "ConnectionWindow.ConnectButton";
		public const string TestConnectionButtonTextStringName = "ConnectionWindow.TestConnectionButton";
		public const string CancelButtonTextStringName = "ConnectionWindow.CancelButton";
		public const string InstallMetadataTextStringName = "ConnectionWindow.InstallMetadata";
		public const string UninstallMetadataTextStringName = "ConnectionWindow.UninstallMetadata";
		public const string ErrorMessageHeaderStringName = "ConnectionWindow.ErrorMessageHeader";
		public const string SuccessMessageHeaderStringName = "ConnectionWindow.SuccessMessageHeader";
		public const string UninstallationSuccessTextStringName = "ConnectionWindow.UninstallationSuccessText";
		public const string TestConnectionSuccessTextStringName = "ConnectionWindow.TestConnectionSuccessText";

	    private DomainConfiguration _domainConfiguration;
	    private bool _dbConnectionWasInitiallyEmpty;
	    private string _initialDbConnectionAlias;

		public ConnectionWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Owner is set before the fields are loaded and the dialog is shown; a null ShowDialog
        /// result counts as false, so true comes only from DialogResult being set to true, as
        /// Connect does.
        /// </summary>
        public bool ShowDialogWindow(Window owner)
        {
            Owner = owner;
			DisplayCurrentDomainConfiguration();

            return (ShowDialog() ?? false);
        }

		/// <summary>
		/// Each early return leaves the remaining controls as they were: no provider name means the
		/// driver controls are not touched, and no builder for the provider means nothing is parsed
		/// and the driver list is not refreshed.
		/// </summary>
		private void DisplayCurrentDomainConfiguration()
		{
		    if (String.IsNullOrEmpty(ConnectionAlias))
		    {
                ConnectionAlias = ConnectionAliasHelper.GetDefaultAlias(DomainConfiguration);
		    }

		    // Connect compares the alias against this value to tell whether the user left the
		    // alias as it was shown.
		    _initialDbConnectionAlias = ConnectionAlias;

			if (String.IsNullOrEmpty(DomainConfiguration.DbProviderName)) return;
            
			commonParams.DriverType = DomainConfiguration.DbProviderName;
			if (String.IsNullOrEmpty(DomainConfiguration.DbConnectionString))
			{
                // Connect reads this flag; nothing in this class sets it back to false once it is
                // true.
                _dbConnectionWasInitiallyEmpty = true;
				commonParams.Refresh();
				return;
			}

			ConnectionStringBuilder dcb = ConnectionStringBuilders.GetBuilder(DomainConfiguration.DbProviderName);
			if (dcb == null)
				return;

			dcb.Parse(DomainConfiguration.DbConnectionString);

			tbUserName.Text = dcb.UserName;
			tbUserPassword.Password = dcb.UserPassword;
			commonParams.DriverName = dcb.Driver;
			commonParams.DbName = dcb.DbName;
			commonParams.Host = dcb.Host;
			// A builder port of 0 shows as an empty port field; for example, 0 becomes null and
			// 5432 stays 5432.
			commonParams.PortNumber = dcb.PortNumber == 0 ? null : (int?) dcb.PortNumber;
			// The schema comes from the configuration itself, not from the parsed connection
			// string.
			commonParams.Schema = DomainConfiguration.DbSchemaName;

			commonParams.Refresh();
		}

		/// <summary>
		/// Returns a new configuration and never changes the current one. If no builder exists for
		/// the driver type, the result has a provider and schema but no connection string.
		/// </summary>
		private DomainConfiguration BuildDomainConfiguration(bool includeUserCredentials = true)
		{
			var dc = new DomainConfiguration
			             	{
			             		DbProviderName = commonParams.DriverType,
			             		DbSchemaName = commonParams.Schema
			             	};

			ConnectionStringBuilder dcb = ConnectionStringBuilders.GetBuilder(commonParams.DriverType);
			if (dcb == null)
				return dc;

			dcb.Driver = commonParams.DriverName;
			dcb.Host = commonParams.Host;
			dcb.DbName = commonParams.DbName;
			// An empty port field leaves the builder's port unset.
			if (commonParams.PortNumber != null) dcb.PortNumber = commonParams.PortNumber.Value;

			if (includeUserCredentials)
			{
				dcb.UserName = tbUserName.Text;
				dcb.UserPassword = tbUserPassword.Password;
			}

			dc.DbConnectionString = dcb.Build();

			return dc;
		}



        public DomainConfiguration DomainConfiguration
		{
            // The getter creates an empty configuration on first use, so it never returns null;
            // the setter rejects null.
            get { return _domainConfiguration ?? (_domainConfiguration = new DomainConfiguration()); }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                _domainConfiguration = value;
            }
        }

        public string ConnectionAlias
        {
            // The alias lives only in the text box, so it can be read and written before the
            // dialog is shown.
            get { return tbConnectionAlias.Text; }
            set { tbConnectionAlias.Text = value; }
        }

        public bool ConnectionAliasIsVisible
        {
            get { return gbConnectionAlias.Visibility == Visibility.Visible; }
            // Collapsed, unlike Hidden, frees the space the group box takes in the layout.
            set { gbConnectionAlias.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Always tests with the typed credentials. Only ArgumentException and DbException from
        /// Domain.Build are shown as errors; any other exception leaves the handler.
        /// </summary>
        private void TestConnection(object sender, RoutedEventArgs e)
		{
			DomainConfiguration dc = BuildDomainConfiguration();
			try
			{
				Domain.Build(dc);
			}
			catch (ArgumentException ex)
			{
				new MessageWindow(ex.Message, "Connection Error", dc.DbConnectionString, false) { Owner = this }.ShowDialog();
				return;
			}
			catch (DbException ex)
			{
				new MessageWindow(ex.Message, "Connection Error", dc.DbConnectionString, false) { Owner = this }.ShowDialog();
				return;
			}
			new MessageWindow("Connection established successfully", "Information", dc.DbConnectionString, true) { Owner = this }.ShowDialog();
		}

		private void InstallMetadata(object sender, RoutedEventArgs e)
		{
			// The typed user name and password are passed as the admin account, and the schema
			// field is passed as the app user name.
			var initializationWindow = new MetadataInstallationWindow
										{
											DriverType = commonParams.DriverType,
											DriverName = commonParams.DriverName,
											DbName = commonParams.DbName,
											Host = commonParams.Host,
											PortNumber = commonParams.PortNumber,
											AppUserName = commonParams.Schema,
											AdminUserName = tbUserName.Text,
											AdminPassword = tbUserPassword.Password
										};

			if (initializationWindow.ShowDialogWindow(this))
			{
				// After a confirmed install the configuration is replaced outright; the schema is
				// kept only for the ORACLE driver type and is empty otherwise.
				_domainConfiguration = new DomainConfiguration
				                       	{
				                       		DbProviderName = initializationWindow.DriverType,
			                                DbSchemaName = initializationWindow.DriverType == "ORACLE" ? initializationWindow.AppUserName : String.Empty
				                       	};
				ConnectionStringBuilder dcb = ConnectionStringBuilders.GetBuilder(initializationWindow.DriverType);
				// If no builder exists, the replaced configuration keeps no connection string and
				// the fields are not reloaded.
				if (dcb == null)
					return;

				dcb.Driver = initializationWindow.DriverName;
				dcb.Host = initializationWindow.Host;
				dcb.DbName = initializationWindow.DbName;
				dcb.UserName = initializationWindow.AdminUserName;
				dcb.UserPassword = initializationWindow.AdminPassword;
				if (initializationWindow.PortNumber != null)
					dcb.PortNumber = (int) initializationWindow.PortNumber;

				// The new connection string carries the admin credentials from the install window;
				// the getter returns the configuration assigned just above.
				DomainConfiguration.DbConnectionString = dcb.Build();
				// Reloading also resets the recorded initial alias to the current one.
				DisplayCurrentDomainConfiguration();
			}
		}

		private void UninstallMetadata(object sender, RoutedEventArgs e)
		{
			var uninstallationWindow = new MetadataUninstallationWIndow
			                           	{
			                           		DriverType = commonParams.DriverType,
			                           		DriverName = commonParams.DriverName,
			                           		DbName = commonParams.DbName,
			                           		Host = commonParams.Host,
			                           		PortNumber = commonParams.PortNumber,
			                           		AppUserName = commonParams.Schema
			                           	};

			// The result is ignored, and the current configuration stays as it was.
			uninstallationWindow.ShowDialogWindow(this);
		}

		private void Connect(object sender, RoutedEventArgs e)
		{
		    // An indeterminate checkbox counts as unchecked, so the credentials are left out.
		    _domainConfiguration = BuildDomainConfiguration(cbIncludeUserCredentials.IsChecked ?? false);

            if (String.IsNullOrEmpty(ConnectionAlias))
		    {
                ConnectionAlias = ConnectionAliasHelper.GetDefaultAlias(_domainConfiguration);
		    }

		    // If the configuration had no connection string when loaded and the alias is still the
		    // one shown then, that alias came from an incomplete configuration. For example, a
		    // default alias made from an empty configuration is replaced by one generated from the
		    // newly built configuration.
		    if (_initialDbConnectionAlias == ConnectionAlias && _dbConnectionWasInitiallyEmpty)
		    {
	            ConnectionAlias = ConnectionAliasHelper.GetDefaultAlias(_domainConfiguration);
            }
			DialogResult = true;
		}
	}
}
