/*
 * Holds the state one console command runs against: the parsed parameters keyed by name, the
 * domain opened at login and the console that owns it. Commands read parameters through
 * GetParameterByName, and both ParameterValueIsNotEmpty and GetParameterValue build on it. A long
 * name and its short alias are therefore looked up in the same dictionary.
 */
using System;
using System.Collections.Generic;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
	///<summary>
	///Класс, описывающий контекст выполнения команды.
	///</summary>
	///<version number="1.0.3.0" date="30.09.2014">
	///	<list type="bullet">
	///		<item description="Версия команды, соответствующая версии ПО">Новая команда</item>
	///	</list>
	///</version>
	internal class CommandExecutionContext
	{
		#region Fields

		/// <summary>
		/// Keyed by CommandParameter.Name. A long name such as "schema" and its alias "s" are
		/// separate keys.
		/// </summary>
		private readonly Dictionary<string, CommandParameter> _parameters = new Dictionary<string,CommandParameter>();

		private ManagementConsole _managementConsole;
		#endregion

		#region Constructors

		public CommandExecutionContext()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Текущий домен
		/// </summary>
		public Domain CurrentDomain
		{
			// Null until a login builds a domain. Commands that need a domain return early while
			// it is null.
			get;
			set;
		}

		/// <summary>
		/// Получает или устанавливает ManagementConsole, которому принадлежит класс.
		/// </summary>
		public ManagementConsole ManagementConsole
		{
			get
			{
				return _managementConsole;
			}
			set
			{
				// Rejecting null keeps the getter from handing out null once a console has been
				// assigned.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				_managementConsole = value;
			}
		}

        public IEnumerable<CommandParameter> CommandParameters
		{
			get { return _parameters.Values; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds a parameter only when its name is not yet present. For a repeated name the first
		/// parameter stays and later ones are dropped without any message.
		/// </summary>
		public void AddCommandParameter(CommandParameter parameter)
		{
			if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
			if (!_parameters.ContainsKey(parameter.Name))
			{
				_parameters.Add(parameter.Name, parameter);
			}
		}

		public void DeleteCommandParameter(CommandParameter parameter)
		{
			if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
			// Removes by name, whatever object is stored under it. An unknown name is ignored.
			if (_parameters.ContainsKey(parameter.Name))
			{
				_parameters.Remove(parameter.Name);
			}
		}

		public CommandParameter GetParameterByName(string parameterName, string parameterShortName = "")
		{
			if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
			if (parameterShortName == null)
            {
                throw new ArgumentNullException("parameterShortName");
            }

			// The long name wins. With both "schema" and "s" present, the "schema" entry is
			// returned. The short name is tried only when the long one is missing, and null comes
			// back if neither key exists.
			var par = _parameters.ContainsKey(parameterName) ? 
                _parameters[parameterName] : null;
			if (par == null)
			{
				if (!_parameters.ContainsKey(parameterShortName))
				{
					return null;
				}
				par = _parameters[parameterShortName];
			}
			return par;
		}

		public bool ParameterValueIsNotEmpty(string parameterName, string parameterShortName = "")
		{
			if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
			if (parameterShortName == null)
            {
                throw new ArgumentNullException("parameterShortName");
            }

			var parameter = GetParameterByName(parameterName, parameterShortName);
			if (parameter == null)
			{
				return false;
			}
			return !String.IsNullOrEmpty(parameter.FirstValue);
		}

		public string GetParameterValue(string parameterName, string parameterShortName = "")
		{
			if (parameterName == null)
            {
                throw new ArgumentNullException("parameterName");
            }
			if (parameterShortName == null)
			{
				throw new ArgumentNullException("parameterShortName");

			}
			var parameter = GetParameterByName(parameterName, parameterShortName);
			// An empty first value is treated like a missing parameter, so callers can fall back
			// with ??.
			if (parameter == null || String.IsNullOrEmpty(parameter.FirstValue))
			{
				return null;
			}
			return parameter.FirstValue;
		}

		public void ClearCommandParameters()
		{
			_parameters.Clear();
		}

		#endregion
	}
}
