using System;
using System.Collections.Generic;
using System.Linq;

namespace Lormevex.Management.ConsoleManager {

	/// <summary>
	/// Defines the command parameter object that contains
	/// all information about name, alias and value of the command parameter.
	/// </summary>
	internal class CommandParameter {
		/// <summary>
		/// Holds distinct values in the order first added.
		/// </summary>
		private readonly List<string> _values = new List<string>();

		/// <summary>
		/// Creates the new instance of the command parameter object.
		/// </summary>
		/// <param name="parameterName">The command parameter name (without the leading '-' character).</param>
		/// <exception cref="ArgumentException">The <paramref name="parameterName"/> parameter value is is null.</exception>
		/// <exception cref="ArgumentException">The <paramref name="parameterName"/> parameter value is empty string.</exception>
		public CommandParameter(string parameterName) {
			if (parameterName == null) {
				throw new ArgumentNullException("parameterName");
			}
			// A null name is already rejected above, so this only catches the empty string.
			if (string.IsNullOrEmpty(parameterName)) {
				throw new ArgumentException("The parameter name cannot be empty.");
			}
			Name = parameterName;
		}

		/// <summary>
		/// Gets the command parameter name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the first command parameter value or null if nothing has been provided.
		/// </summary>
		public string FirstValue {
			// Null when no value was ever added.
			get { return _values.FirstOrDefault(); }
		}

		/// <summary>
		/// Gets all values of the required command parameter.
		/// </summary>
		public ICollection<string> Values {
			get { return _values; }
		}

		#region Methods

		/// <summary>
		/// Adds the value to the parameter.
		/// </summary>
		/// <param name="value">The parameter value.</param>
		/// <exception cref="ArgumentException"><paramref name="value"/> is null.</exception>
		public void AddValue(string value) {
			if (value == null) {
				throw new ArgumentNullException("value");
			}

			// A repeated value is dropped, so giving the same value twice counts once.
			if (!_values.Contains(value)) {
				_values.Add(value);
			}
		}

		#endregion
	}
}
