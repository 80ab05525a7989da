/*
 * Removes an installation. It validates the connection parameters, picks an installer by the
 * connection builder's product name, and runs its Uninstall against the connection string
 * assembled from the command line. Unlike InstallCommand, it uses that string unchanged, database
 * name included. ArgumentException and DbException are printed and end the command.
 */
using System;
using System.Data.Common;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
	///<summary>
	///Команда, которая снимает с установки БД Центидо.
	///</summary>
	///<version number="0.9.1.0" date="25.09.2013">
	///	<list type="bullet">
	///		<item description="Версия команды, соответствующая версии ПО">Новая команда</item>
	///		<item description="Обработка неверных пользовательских параметров">Все важные параметры - обязательные</item>
	///	</list>
	///</version>
	///<version number="1.3.1.0" date="13.03.2014">
	///	<list type="bullet">
	///		<item description="Обработка исключительных случаев">Совмещены блоки try-catch</item>
	///	</list>
	///</version>
	internal class UninstallCommand : PreLoginCommandBase
	{
		#region Properties

		public override string Name
		{
			get
			{
				return "uninstall";
			}
		}

		public override string Description
		{
			get
			{
				return Messages.UninstallCommandDescription;
			}
		}

		public override string FullDescription
		{
			get
			{
				return Messages.UninstallCommandFullDescription;
			}
		}

		#endregion

		#region Methods

		protected override bool CheckCommandParameters(CommandExecutionContext context)
		{
			// Uses only the base connection rules, adding an uninstall-specific message.
			bool baseCheckResult = base.CheckCommandParameters(context);
			if (!baseCheckResult)
			{
				Console.WriteLine(Messages.UninstallCommandNotAllParametersSpecifiedMessage);
			}
			return baseCheckResult;
		}

		public override void Execute(CommandExecutionContext context)
		{
			base.Execute(context);
			if (!CheckCommandParameters(context))
			{
				return;
			}
			string connectionProviderName = context.GetParameterValue(ProviderNameParameter);
			ConnectionStringBuilder connectionStringBuilder = ConnectionStringBuilders
				.GetBuilder(connectionProviderName);
			if (connectionStringBuilder == null)
			{
				Console.WriteLine(Messages.NoConnectionBuilderError);
				return;
			}
			// The builder serves only to pick the installer. The connection string itself is
			// assembled separately by PopulateConnectionString.
			Installer installer = Installers.GetInstaller(connectionStringBuilder.ProductName);
			if (installer == null)
			{
				Console.WriteLine(Messages.NoInstallerError);
				return;
			}
			string connectionString = PopulateConnectionString(context);
			// Null or empty means the string could not be built, and any message has already been
			// printed.
			if (string.IsNullOrEmpty(connectionString))
			{
				return;
			}

			installer.DbConnectionString = connectionString;
			installer.DbProviderName = connectionProviderName;
			try
			{
				installer.Uninstall();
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
				// Shows the exact string given to the installer, so the user can see what it tried
				// to connect with.
				Console.WriteLine(Messages.UsedConnectionStringHint, installer.DbConnectionString);
				return;
			}

			// Printed only when Uninstall returns without throwing.
			Console.WriteLine(Messages.CommandCompletedMessage);
		}

		#endregion
	}
}
