/*
 * Sets up a database in two stages from console parameters. First, an installer picked by the
 * connection builder's product name creates the application user and installs metadata. Then a
 * domain opened with that user's connection adds an administrator. Either stage prints the error
 * and stops on ArgumentException or DbException, and nothing here undoes the first stage when the
 * second fails. One connection string is rewritten between the stages, so its steps must keep
 * their order.
 */
using System;
using System.Data.Common;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
	///<summary>
	///Команда, которая устанавливает/настраивает БД Центидо.
	///</summary>
	///<version number="1.5.0.0" date="21.05.2014">
	///	<list type="bullet">
	///		<item description="Версия команды, соответствующая версии ПО">Новая команда</item>
	///		<item description="Обработка исключительных случаев">Совмещены блоки try-catch</item>
	///	</list>
	///</version>
	///<version number="1.1.1.0" date="29.12.2014">
	///	<list type="bullet">
	///		<item description="Многоконтекстность">Поддержка создания баз данных с различным именем</item>
	///	</list>
	///</version>
	internal class InstallCommand : PreLoginCommandBase
	{
		#region constants

		/// <summary>
		/// Имя параметра для указания имени обычного пользователя
		/// </summary>
		public const string AppUserNameParameter = "appuser";

		/// <summary>
		/// Имя параметра для указания пароля для обычного пользователя
		/// </summary>
		public const string AppUserPasswordParameter = "appassword";

		/// <summary>
        /// Имя параметра для указания имени пользователя-администратора
		/// </summary>
        public const string AdminUserNameParameter = "adminuser";

		/// <summary>
        /// Имя параметра для указания пароля для пользователя-администратора
		/// </summary>
        public const string AdminUserPasswordParameter = "adminpassword";
        #endregion

		#region Properties

		public override string Name
		{
			get
			{
				return "install";
			}
		}

		public override string Description
		{
			get
			{
				return Messages.InstallCommandDescription;
			}
		}

		public override string FullDescription
		{
			get
			{
				return Messages.InstallCommandFullDescription;
			}
		}

		#endregion

		#region Methods

		protected override bool CheckCommandParameters(CommandExecutionContext context)
		{
			bool baseCheckResult = base.CheckCommandParameters(context);
			// Beyond the base connection rules, the application and administrator user names and
			// passwords must all be non-empty. A single message covers any missing one.
			bool result = baseCheckResult && context.ParameterValueIsNotEmpty(AppUserNameParameter) &&
				context.ParameterValueIsNotEmpty(AppUserPasswordParameter);
			result = result && (context.ParameterValueIsNotEmpty(AdminUserNameParameter) &&
				context.ParameterValueIsNotEmpty(AdminUserPasswordParameter));
			if (!result)
			{
				Console.WriteLine(Messages.InstallCommandNotAllParametersSpecifiedMessage);
			}
			return result;
		}

		public override void Execute(CommandExecutionContext context)
		{
			base.Execute(context);

			if (!CheckCommandParameters(context))
			{
				return;
			}
			// The builder is needed here only to learn ProductName, which selects the installer.
			string connectionProviderName = context.GetParameterValue(ProviderNameParameter);
			ConnectionStringBuilder connectionStringBuilder = ConnectionStringBuilders
				.GetBuilder(connectionProviderName);
			if (connectionStringBuilder == null)
			{
				Console.WriteLine(Messages.NoConnectionBuilderError);
				return;
			}
			Installer installer = Installers.GetInstaller(connectionStringBuilder.ProductName);
			if (installer == null)
			{
				Console.WriteLine(Messages.NoInstallerError);
				return;
			}
			string connectionString = PopulateConnectionString(context);
			if (string.IsNullOrEmpty(connectionString))
			{
				return;
			}
			connectionStringBuilder.Parse(connectionString);
            // An explicit "db" value wins; otherwise the name comes from the parsed string. For
            // example, a string naming database sales gives dbName sales. The name is then
            // cleared, so the installer's first connection string carries no database.
            string dbName = context.GetParameterValue(DbNameParameter) ?? connectionStringBuilder.DbName;
			connectionStringBuilder.DbName = string.Empty;

			installer.DbProviderName = connectionProviderName;
			installer.DbConnectionString = connectionStringBuilder.Build();

			string appUserName = context.GetParameterValue(AppUserNameParameter);
			string appUserPassword = context.GetParameterValue(AppUserPasswordParameter);

			try
			{
				Console.WriteLine(Messages.InstallCommandInstallingAppUserMessage);
                // Runs under the string with the database cleared, with dbName passed as its own
                // argument.
                installer.CreateAppUser(appUserName, appUserPassword, dbName);
				// Re-parsing the original string resets the builder. It is then pointed at dbName
				// with the new application user's credentials, which replace the user given on the
				// command line.
				connectionStringBuilder.Parse(connectionString);
                connectionStringBuilder.DbName = dbName;
				connectionStringBuilder.UserName = appUserName;
				connectionStringBuilder.UserPassword = appUserPassword;
				// Stored in both the installer and the local variable, so Install and the later
				// domain both connect as the application user.
				installer.DbConnectionString = connectionString = connectionStringBuilder.Build();
				Console.WriteLine(Messages.InstallCommandInstallingMetadataMessage);
				installer.Install();
			}
			catch (ArgumentException ex)
			{
				Console.WriteLine(ex.Message);
				Console.WriteLine();
                return;
			}
            catch (DbException ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine();
				// Shows the string in use when the error arose, which by then may be either of the
				// two built above.
				Console.WriteLine(Messages.UsedConnectionStringHint, installer.DbConnectionString);
                return;
            }

            string adminUserName = context.GetParameterValue(AdminUserNameParameter);
            string adminUserPassword = context.GetParameterValue(AdminUserPasswordParameter);
			var domainConfiguration = new DomainConfiguration
			{
				DbConnectionString = connectionString,
				DbProviderName = context.GetParameterByName(ProviderNameParameter).FirstValue
			};
			if (context.ParameterValueIsNotEmpty(SchemaParameter, SchemaShortParameter))
			{
				domainConfiguration.DbSchemaName = context.GetParameterValue(SchemaParameter, SchemaShortParameter);
			}

			try
			{
				Console.WriteLine(Messages.InstallCommandInstallingAdminUserMessage);

				var currentDomain = Domain.Build(domainConfiguration);
				var adminUser = currentDomain.AddUser(adminUserName, adminUserPassword);

				// These are the two flags RestoreCommand checks before it will run.
				adminUser.CanChangeSchema = true;
				adminUser.CanChangeSecurity = true;
			}
			catch (ArgumentException ex)
			{
				Console.WriteLine(ex.Message);
				Console.WriteLine();
				return;
			}
			catch (DbException ex)
			{
				Console.WriteLine(ex.Message);
				Console.WriteLine();
				Console.WriteLine(Messages.UsedConnectionStringHint, domainConfiguration.DbConnectionString);
				return;
			}

			Console.WriteLine(Messages.CommandCompletedMessage);
		}

		#endregion
	}
}
