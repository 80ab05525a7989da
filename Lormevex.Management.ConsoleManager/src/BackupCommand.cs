/*
 * Handles the backup command. It requires an open domain and a user who may change both security
 * and schema. It builds a BackupTask for the domain and copies an optional file name and an
 * optional component list onto it. The task's progress messages are routed to the console, and Run
 * is called. Argument, XML, file-access, database and security exceptions are each printed instead
 * of propagated.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Security;
using System.Xml;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager {
	internal class BackupCommand : Command {

		public const string FileNameParameter = "file";
		public const string FileNameShortParameter = "f";
		public const string IncludedComponentsParameter = "include";
		public const string IncludedComponentsShortParameter = "i";

		public override string Name {
			get { return "backup"; }
		}

		public override string Description {
			get { return Messages.BackupCommandDescription; }
		}

		public override string FullDescription {
			get { return Messages.BackupCommandFullDescription; }
		}

		/// <summary>
		/// Turns the include parameter's values into a DomainComponents flag set. It returns null
		/// when the parameter is absent or when no value is recognised.
		/// </summary>
		private DomainComponents? ReadDomainComponentsParameter(CommandExecutionContext context) {
			var includedComponentsParameter = context.GetParameterByName(IncludedComponentsParameter, IncludedComponentsShortParameter);
			if (includedComponentsParameter == null) {
				return null;
			}

			// Values are lower-cased before matching, so "Roles" and "ROLES" both select Roles.
			var values = includedComponentsParameter.Values.Select(v => v.ToLower()).ToList();

			// Each recognised keyword ORs its flag into the result, and unknown keywords are
			// ignored. For example, "data" plus "users" gives Data | Users, while "data" plus
			// "foo" gives just Data.
			var components = DomainComponents.None;
			if (values.Contains("all")) {
				components |= DomainComponents.All;
			}
			if (values.Contains("data")) {
				components |= DomainComponents.Data;
			}
			if (values.Contains("deletedrows")) {
				components |= DomainComponents.DeletedRows;
			}
			if (values.Contains("domainoptions")) {
				components |= DomainComponents.DomainOptions;
			}
			if (values.Contains("metadata")) {
				components |= DomainComponents.Metadata;
			}
			if (values.Contains("roles")) {
				components |= DomainComponents.Roles;
			}
			if (values.Contains("rows")) {
				components |= DomainComponents.Rows;
			}
			if (values.Contains("schema")) {
				components |= DomainComponents.Schema;
			}
			if (values.Contains("security")) {
				components |= DomainComponents.Security;
			}
			if (values.Contains("systemcolumns")) {
				components |= DomainComponents.SystemColumns;
			}
			if (values.Contains("permissions")) {
				components |= DomainComponents.TablePermissions;
			}
			if (values.Contains("units")) {
				components |= DomainComponents.Units;
			}
			if (values.Contains("users")) {
				components |= DomainComponents.Users;
			}

			// If every value was unrecognised, the result stays None and null is returned, which
			// Execute reports as a wrong-value error.
			if (components == DomainComponents.None) {
				return null;
			}

			return components;
		}

		public override void Execute(CommandExecutionContext context) {
			base.Execute(context);

			if (context.CurrentDomain == null) {
				return;
			}

			var domain = context.CurrentDomain;
			// Backup needs both the security and the schema permission; lacking either prints one
			// combined message.
			if (!domain.CurrentUser.CanChangeSecurity || !domain.CurrentUser.CanChangeSchema) {
				Console.WriteLine(Messages.NeedCanChangeSecurityAndSchemaPermissionMessage);
				return;
			}

			var task = new BackupTask(domain);

			// When the file or include parameter is omitted, the matching BackupTask property is
			// left as the task set it.
			if (context.ParameterValueIsNotEmpty(FileNameParameter, FileNameShortParameter)) {
				var fileName = context.GetParameterValue(FileNameParameter, FileNameShortParameter);
				task.FileName = fileName;
			}
			if (context.ParameterValueIsNotEmpty(IncludedComponentsParameter, IncludedComponentsShortParameter)) {
				var components = ReadDomainComponentsParameter(context);
				if (components == null) {
					Console.WriteLine(Messages.DomainComponentsWrongValueError);
					return;
				}

				// The cast is reached only after the null check, so the nullable result always
				// holds a value here.
				task.IncludedComponents = (DomainComponents) components;
			}

			// The handler is attached before Run, so every message the task raises while running
			// is printed.
			task.MessageReceived += (o, e) => Console.WriteLine(e.Message);

			try {
				task.Run();
			} catch(ArgumentException e) {
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			} catch (XmlException e) {
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			} catch (DbException e) {
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			} catch (SecurityException e) {
				Console.WriteLine(e.Message);
				Console.WriteLine();
				return;
			}

			Console.WriteLine(Messages.CommandCompletedMessage);
		}
	}
}
