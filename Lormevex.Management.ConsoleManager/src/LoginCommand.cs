/*
 * Logs in by building a domain from the connection parameters and storing it in the execution
 * context. It then switches the console to the logged-in command set. Any failure prints a message
 * and leaves the context's domain and the command set unchanged.
 */
using System;
using System.Data.Common;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
	///<summary>
	///Команда входа в систему - подключения к БД.
	///</summary>
	///<version number="1.3.1.0" date="13.03.2014">
	///	<list type="bullet">
	///		<item description="Версия команды, соответствующая версии ПО">Новая команда</item>
	///		<item description="Обработка исключительных случаев">Совмещены блоки try-catch</item>
	///	</list>
	///</version>
	internal class LoginCommand : PreLoginCommandBase
	{
		#region Properties

		public override string Name
		{
			get
			{
				return "login";
			}
		}

		public override string Description
		{
			get
			{
				return Messages.LoginCommandDescription;
			}
		}

		public override string FullDescription
		{
			get
			{
				return Messages.LoginCommandFullDescription;
			}
		}

		#endregion

		#region Methods
		public override void Execute(CommandExecutionContext context)
		{
			base.Execute(context);

			if (!CheckCommandParameters(context))
			{
				return;
			}

			// Null or empty means the string could not be built, and any message has already been
			// printed.
			string connectionString = PopulateConnectionString(context);
			if (string.IsNullOrEmpty(connectionString))
			{
				return;
			}

			var domainConfiguration = new DomainConfiguration
            {
                DbConnectionString = connectionString,
				DbProviderName = context.GetParameterByName(ProviderNameParameter).FirstValue
            };
			// The schema is optional and is set only when given under "schema" or "s".
			if (context.ParameterValueIsNotEmpty(SchemaParameter, SchemaShortParameter))
			{
				domainConfiguration.DbSchemaName = context.GetParameterValue(SchemaParameter, SchemaShortParameter);
			}
            try
            {
				// Assigned only if Build returns, so a failed login never overwrites the context's
				// domain.
				context.CurrentDomain = Domain.Build(domainConfiguration);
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

            //switch CurrentCommandSet to LoggedInCommandSet
            context.ManagementConsole.CurrentCommandSet = new LoggedInCommandSet();

			Console.WriteLine(Messages.CommandCompletedMessage);
		}


		protected override bool CheckCommandParameters(CommandExecutionContext context)
		{
			// Adds only a login-specific message to the base connection-parameter check.
			bool result = base.CheckCommandParameters(context);
			if (!result)
			{
				Console.WriteLine(Messages.LoginCommandNotAllParametersSpecifiedMessage);
			}
			return result;
		}
		#endregion
	}
}
