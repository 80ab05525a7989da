using System;
using System.Linq;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
	///<summary>
	///Базовый класс для команд, выполняемых до входа в систему.
	///</summary>
	///<version number="1.0.3.0" date="30.09.2014">
	///	<list type="bullet">
	///		<item description="Версия команды, соответствующая версии ПО">Новая команда</item>
	///		<item description="Обработка исключительных случаев">Исправление ошибок - в случае, когда при вызове команды указывается неверное имя провайдера, выбрасывалось необработанное исключение</item>
	///	</list>
	///</version>
	internal abstract class PreLoginCommandBase : Command
	{
		#region constants

		/// <summary>
		/// Имя параметра для указания типа провайдера
		/// </summary>
		public const string ProviderNameParameter = "provider";

		/// <summary>
		/// Имя параметра для указания драйвера
		/// </summary>
        public const string DriverNameParameter = "driver";
        /// <summary>
		/// Имя параметра для указания драйвера
		/// </summary>
        public const string DriverNameShortParameter = "d";

		/// <summary>
		/// Имя параметра для указания хоста
		/// </summary>
		public const string HostParameter = "host";
		/// <summary>
		/// Короткое имя параметра для указания хоста
		/// </summary>
		public const string HostShortParameter = "h";

        /// <summary>
		/// Значение параметра для указания хоста по умолчанию
		/// </summary>
        public const string HostParameterDefaultValue = "localhost";

		/// <summary>
		/// Имя параметра для указания имени пользователя БД
		/// </summary>
		public const string UserNameParameter = "user";
		/// <summary>
		/// Короткое имя параметра для указания имени пользователя БД
		/// </summary>
		public const string UserNameShortParameter = "u";

		/// <summary>
		/// Имя параметра для указания пароля пользователя БД
		/// </summary>
		public const string UserPasswordParameter = "password";
		/// <summary>
		/// Короткое имя параметра для указания пароля пользователя БД
		/// </summary>
		public const string UserPasswordShortParameter = "p";

		/// <summary>
		/// Имя параметра для указания схемы
		/// </summary>
		public const string SchemaParameter = "schema";
		/// <summary>
		/// Короткое имя параметра для указания схемы
		/// </summary>
		public const string SchemaShortParameter = "s";

		/// <summary>
		/// Имя параметра для указания строки подключения
		/// </summary>
		public const string ConnectionStringParameter = "connectionstring";

		/// <summary>
		/// Короткое имя параметра для указания строки подключения
		/// </summary>
		public const string ConnectionStringShortParameter = "cs";

		/// <summary>
		/// Имя параметра для указания номера порта
		/// </summary>
		public const string PortNumberParameter = "port";

		/// <summary>
		/// Имя параметра для указания имени базы данных
		/// </summary>
		public const string DbNameParameter = "db";
		#endregion

		#region Methods

		/// <summary>
		/// Проверяет, правильно ли указаны параметры вызова команды
		/// </summary>
		/// <param name="context">Контекст выполнения команды</param>
		/// <returns><code>True</code>, если параметры указаны правильно, иначе - <code>False</code>.</returns>
		protected virtual bool CheckCommandParameters(CommandExecutionContext context)
		{
			// Valid when a provider is given and either a connection string or the full set of
			// user, password, database and driver is present; an empty parameter list always
			// fails.
			if (context == null)
				throw new ArgumentNullException("context");
			// The database name is looked up under its long name twice because it has no short
			// form.
			if (!context.CommandParameters.Any() ||
				(!context.ParameterValueIsNotEmpty(ConnectionStringParameter, ConnectionStringShortParameter) &&
				(!context.ParameterValueIsNotEmpty(UserNameParameter, UserNameShortParameter) ||
				!context.ParameterValueIsNotEmpty(UserPasswordParameter, UserPasswordShortParameter) ||
                !context.ParameterValueIsNotEmpty(DbNameParameter, DbNameParameter) ||
				!context.ParameterValueIsNotEmpty(DriverNameParameter, DriverNameShortParameter)) ||
                !context.ParameterValueIsNotEmpty(ProviderNameParameter)))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Собирает строку подключения из введённых параметров.
		/// </summary>
		/// <param name="context">Контекст выполнения команды.</param>
		/// <returns>Строка подключения.</returns>
		protected string PopulateConnectionString(CommandExecutionContext context)
		{
			if (context == null)
				throw new ArgumentNullException("context");

			// When none of the separate connection parameters is given, the connection string is
			// used as typed, without filling in a default host.
			string connectionProviderName = context.GetParameterValue(ProviderNameParameter);
			//Если нет ни одного важного параметра, используем напрямую строку подключения.
			if (!context.ParameterValueIsNotEmpty(HostParameter, HostShortParameter) &&
				!context.ParameterValueIsNotEmpty(UserNameParameter, UserNameShortParameter)
				&& !context.ParameterValueIsNotEmpty(UserPasswordParameter, UserPasswordShortParameter)
				&& !context.ParameterValueIsNotEmpty(PortNumberParameter, PortNumberParameter)
				&& !context.ParameterValueIsNotEmpty(DbNameParameter, DbNameParameter)
				&& !context.ParameterValueIsNotEmpty(DriverNameParameter, DriverNameShortParameter))
			{
				return context.GetParameterValue(ConnectionStringParameter, ConnectionStringShortParameter);
			}

			ConnectionStringBuilder connectionStringBuilder;
			try
			{
				// An unknown provider name prints the error and returns null, which callers treat
				// as a reason to stop.
				connectionStringBuilder = ConnectionStringBuilders.GetBuilder(connectionProviderName);
			}
			catch (ArgumentException ex)
			{
				Console.WriteLine(ex.Message);
				return null;
			}
			if (connectionStringBuilder == null)
			{
				Console.WriteLine(Messages.NoConnectionBuilderError);
				return null;
			}

			//Парсим строку из параметров командной строки.
			if (context.ParameterValueIsNotEmpty(ConnectionStringParameter, ConnectionStringShortParameter))
			{
				connectionStringBuilder.Parse(context.GetParameterValue(ConnectionStringParameter, 
                    ConnectionStringShortParameter));
			}

            //Драйвер
			if (context.ParameterValueIsNotEmpty(DriverNameParameter, DriverNameShortParameter))
				connectionStringBuilder.Driver = context.GetParameterValue(DriverNameParameter, 
                    DriverNameShortParameter);

            //Хост
			if (context.ParameterValueIsNotEmpty(HostParameter, HostShortParameter))
				connectionStringBuilder.Host = context.GetParameterValue(HostParameter, 
                    HostShortParameter);

            // An empty host, whether absent from both the connection string and the parameters,
            // becomes the default host.
            if (String.IsNullOrEmpty(connectionStringBuilder.Host))
                connectionStringBuilder.Host = HostParameterDefaultValue;

            //Порт
			if (context.ParameterValueIsNotEmpty(PortNumberParameter, PortNumberParameter))
			{
				// A non-numeric port prints a message and returns null; an out-of-range number is
				// not caught here.
				try
				{
					connectionStringBuilder.PortNumber = int.Parse(context.GetParameterValue(PortNumberParameter, 
                        PortNumberParameter));
				}
				catch (FormatException)
				{
					Console.WriteLine(Messages.LoginCommandPortNumberFormatError);
					return null;
				}
			}

            //База
			if (context.ParameterValueIsNotEmpty(DbNameParameter, DbNameParameter))
				connectionStringBuilder.DbName = context.GetParameterValue(DbNameParameter, 
                    DbNameParameter);

            //Пользователь
			if (context.ParameterValueIsNotEmpty(UserNameParameter, UserNameShortParameter))
				connectionStringBuilder.UserName = context.GetParameterValue(UserNameParameter, 
                    UserNameShortParameter);

            //Пароль
			if (context.ParameterValueIsNotEmpty(UserPasswordParameter, UserPasswordShortParameter))
				connectionStringBuilder.UserPassword = context.GetParameterValue(UserPasswordParameter, 
                    UserPasswordShortParameter);
			return connectionStringBuilder.Build();
		}

		#endregion
	}
}
