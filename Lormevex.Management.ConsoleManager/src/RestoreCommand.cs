/*
 * Loads data produced by the backup command into the logged-in domain through a RestoreTask,
 * printing the task's messages as they arrive. It runs only after login, and only for a user
 * allowed to change both security and schema. File, XML, access, database and security errors are
 * printed and end the command. Any other exception propagates to the caller.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Security;
using System.Xml;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
    ///<summary>
    ///Команда кросс-СУБД загрузки данных, созданных командой Backup.
    ///</summary>
    ///<version number="1.0.4.0" date="04.10.2014">
    ///	<list type="bullet">
    ///		<item description="Версия команды, соответствующая версии ПО">Новая команда</item>
    ///	</list>
    ///</version>
	internal class RestoreCommand : Command
	{
		#region constants

		/// <summary>
		/// Имя параметра для указания имени файла, из которого нужно загрузить данные
		/// </summary>
		public const string FileNameParameter = "file";
		/// <summary>
		/// Короткое имя параметра для указания имени файла, из которого нужно загрузить данные
		/// </summary>
		public const string FileNameShortParameter = "f";

		#endregion

		#region constructors

		public RestoreCommand()
		{

		}

		#endregion

		#region Properties

		public override string Name
		{
			get
			{
				return "restore";
			}
		}

		public override string Description
		{
			get
			{
				return Messages.RestoreCommandDescription;
			}
		}

		public override string FullDescription
		{
			get
			{
				return Messages.RestoreCommandFullDescription;
			}
		}

		#endregion

		#region Methods

		public override void Execute(CommandExecutionContext context)
		{
			base.Execute(context);
			// No message is printed when not logged in.
			if (context.CurrentDomain == null) return;

		    var currentDomain = context.CurrentDomain;
			// Both flags are required, and InstallCommand grants both to the administrator it
			// creates.
			if (!currentDomain.CurrentUser.CanChangeSecurity || !currentDomain.CurrentUser.CanChangeSchema)
			{
				Console.WriteLine(Messages.NeedCanChangeSecurityAndSchemaPermissionMessage);
				return;
			}

			// The task is tied to the current domain, so the restore targets whatever database the
			// login opened.
			var job = new RestoreTask(currentDomain);
			// Without "file" or "f", the task's FileName is left unset.
			if (context.ParameterValueIsNotEmpty(FileNameParameter, FileNameShortParameter))
			{
				string fileName = context.GetParameterValue(FileNameParameter, FileNameShortParameter);
                job.FileName = fileName;
			}

            // Subscribed before Run so every message raised during the run reaches the console.
            job.MessageReceived += (object o, TaskMessageReceivedEventArgs e) =>
            {
                Console.WriteLine(e.Message);
            };

            try
            {
			    job.Run();
            }
            catch (ArgumentException ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine();
                return;
            }
            catch (XmlException ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine();
                return;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine();
                return;
            }
            catch (DbException ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine();
                return;
            }
            catch (SecurityException ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine();
                return;
            }

		    // Reached only when Run returns without throwing.
		    Console.WriteLine(Messages.CommandCompletedMessage);
		}

		#endregion
	}
}
