using System;
using System.Data.Common;

namespace Lormevex.Management.ConsoleManager {
	internal class AddUserCommand : Command {
		public const string UserNameParameter = "name";
		public const string UserNameShortParameter = "n";
		public const string UserPasswordParameter = "password";
		public const string UserPasswordShortParameter = "p";
		public const string UserDisplayNameParameter = "displayname";
		public const string UserDisplayNameShortParameter = "dn";
		public const string CanLoginParameter = "canlogin";
		public const string CanLoginShortParameter = "login";
		public const string CanChangeSchemaParameter = "canchangeschema";
		public const string CanChangeSchemaShortParameter = "schema";
		public const string CanChangeSecurityParameter = "canchangesecurity";
		public const string CanChangeSecurityShortParameter = "security";

		public override string Name {
			get { return "adduser"; }
		}

		public override string Description {
			get { return Messages.AddUserCommandDescription; }
		}

		public override string FullDescription {
			get { return Messages.AddUserCommandFullDescription; }
		}

		public override void Execute(CommandExecutionContext context) {
			base.Execute(context);

			// Name and password are both required, even when the user already exists and the
			// password goes unused.
			if (!CheckCommandParameters(context)) {
				return;
			}

			if (context.CurrentDomain == null) {
				return;
			}

			var domain = context.CurrentDomain;

			// Creating users and setting their rights needs the change-security right.
			if (!domain.CurrentUser.CanChangeSecurity) {
				Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
				return;
			}
			var userName = context.GetParameterValue(UserNameParameter, UserNameShortParameter);
			var userPassword = context.GetParameterValue(UserPasswordParameter, UserPasswordShortParameter);

			// An existing user is reused and its password is left unchanged; only the flags and
			// display name given are applied.
			try {
				// Create a new user and set its description.
				var user = domain.GetUser(userName) ?? domain.AddUser(userName, userPassword);

				// If the user display name parameter value has been
				// specified, then set it to the created user.
				if (context.ParameterValueIsNotEmpty(UserDisplayNameParameter,
					UserDisplayNameShortParameter)) {
					user.DisplayName = context.GetParameterValue(UserDisplayNameParameter,
					                                             UserDisplayNameShortParameter);
				}

				// If the user can login parameter has been specified,
				// then set the can login flag to the created user.
				if (context.ParameterValueIsNotEmpty(CanLoginParameter, CanLoginShortParameter)) {
					// Boolean.Parse accepts only "true" or "false", any case, surrounding
					// whitespace allowed; anything else stops the command.
					bool canLogin;
					try {
						canLogin = Boolean.Parse(context.GetParameterValue(CanLoginParameter, CanLoginShortParameter));
					} catch (FormatException) {
						Console.WriteLine(Messages.AddUserCommandCanLoginFormatError);
						// Earlier steps already took effect: the user may exist with a new display
						// name when a flag fails to parse.
						return;
					}

					user.CanLogon = canLogin;
				}

				// If the user can change schema parameter has been specified,
				// then set the can change schema flag to the created user.
				if (context.ParameterValueIsNotEmpty(CanChangeSchemaParameter, CanChangeSchemaShortParameter)) {
					bool canChangeSchema;
					try {
						canChangeSchema = Boolean.Parse(context.GetParameterValue(CanChangeSchemaParameter,
						                                                          CanChangeSchemaShortParameter));
					} catch (FormatException) {
						Console.WriteLine(Messages.AddUserCommandCanChangeSchemaFormatError);
						return;
					}

					user.CanChangeSchema = canChangeSchema;
				}

				// If the user can change security parameter has been specified,
				// then set the can change security flag to the created user.
				if (context.ParameterValueIsNotEmpty(CanChangeSecurityParameter, CanChangeSecurityShortParameter)) {
					bool canChangeSecurity;
					try {
						canChangeSecurity = Boolean.Parse(context.GetParameterValue(CanChangeSecurityParameter,
						                                                            CanChangeSecurityShortParameter));
					} catch (FormatException) {
						Console.WriteLine(Messages.AddUserCommandCanChangeSecurityFormatError);
						return;
					}

					user.CanChangeSecurity = canChangeSecurity;
				}
			} catch (ArgumentException e) {
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			} catch (DbException e) {
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			}

			Console.WriteLine(Messages.CommandCompletedMessage);
		}

		private static bool CheckCommandParameters(CommandExecutionContext context) {
			if (!context.ParameterValueIsNotEmpty(UserNameParameter, UserNameShortParameter) ||
				!context.ParameterValueIsNotEmpty(UserPasswordParameter, UserPasswordShortParameter)) {
				Console.WriteLine(Messages.AddUserCommandNotAllParametersSpecifiedMessage);
				return false;
			}

			return true;
		}
	}
}
