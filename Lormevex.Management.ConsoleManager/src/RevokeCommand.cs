using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Lormevex.Core;

namespace Lormevex.Management.ConsoleManager
{
	///<summary>
	///Команда удаления разрешений, рассмотренных командой Grant.
	///</summary>
	///<version number="1.8.0.0" date="14.06.2014">
	///	<list type="bullet">
	///		<item description="Версия команды, соответствующая версии ПО">Новая команда</item>
	///		<item description="Обработка исключительных случаев">Работа обработки ошибок объединена в один блок try-catch</item>
	///	</list>
	///</version>
    internal class RevokeCommand : PermissionCommandBase
	{
		#region constants

		/// <summary>
		/// Имя параметра для указания таблицы
		/// </summary>
		public const string TableNameParameter = "table";

		/// <summary>
		/// Короткое имя параметра для указания таблицы
		/// </summary>
		public const string TableNameShortParameter = "t";

		/// <summary>
		/// Имя параметра для указания субъекта
		/// </summary>
		public const string PrincipalNameParameter = "principal";
		/// <summary>
		/// Короткое имя параметра для указания субъекта
		/// </summary>
		public const string PrincipalNameShortParameter = "p";

		/// <summary>
		/// Имя параметра для указания типа действия над данными
		/// </summary>
		public const string DataActionParameter = "action";
		/// <summary>
		/// Короткое имя параметра для указания типа действия над данными
		/// </summary>
		public const string DataActionShortParameter = "a";

		#endregion

		#region Properties

		public override string Name
		{
			get { return "revoke"; }
		}

		public override string Description
		{
			get
			{
				return Messages.RevokeCommandDescription;
			}
		}

		public override string FullDescription
		{
			get
			{
				return Messages.RevokeCommandFullDescription;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Runs only with a signed-in domain whose current user may change security; otherwise it
		/// prints a message and returns without touching any permission.
		/// </summary>
		public override void Execute(CommandExecutionContext context)
		{
			base.Execute(context);
			var currentDomain = context.CurrentDomain;
			if (currentDomain == null) return;
			if (!currentDomain.CurrentUser.CanChangeSecurity)
			{
				Console.WriteLine(Messages.NeedCanChangeSecurityPermissionMessage);
				return;
			}

			//All tables
			var tables = new List<Table>();
			// With no table given, every table in the domain is processed, so an unknown name
			// stops the whole command rather than falling back to all tables.
			if (context.ParameterValueIsNotEmpty(TableNameParameter, TableNameShortParameter))
			{
				string tableName = context.GetParameterValue(TableNameParameter, TableNameShortParameter);
				var table = currentDomain.GetTable(tableName);
				if (table == null)
				{
					Console.WriteLine(Messages.CannotFindTableError, tableName);
					return;
				}
				tables.Add(table);
			}
			else
			{
				tables.AddRange(currentDomain.Tables);
			}

			//Default - current user
            IPrincipal targetPrincipal = currentDomain.CurrentUser;
			if (context.ParameterValueIsNotEmpty(PrincipalNameParameter, PrincipalNameShortParameter))
			{
				string principalName = context.GetParameterValue(PrincipalNameParameter, PrincipalNameShortParameter);
				var principal = currentDomain.GetPrincipal(principalName);
				if (principal == null)
				{
					Console.WriteLine(Messages.CannotFindPrincipalError, principalName);
					return;    
				}
				targetPrincipal = principal;
			}

			//All actions
			var actions = new List<DataAction>();
			// An unrecognised action value stops the command; without the parameter all four data
			// actions are revoked.
			if (context.ParameterValueIsNotEmpty(DataActionParameter, DataActionShortParameter))
			{
				string actionString = context.GetParameterValue(DataActionParameter, DataActionShortParameter);
				DataAction? action = GetDataAction(actionString);
                if (action != null)
				    actions.Add(action.Value);
                else
                {
                    Console.WriteLine(Messages.DataActionWrongValueError);
                    return;
                }
			}
			else
			{
				actions.Add(DataAction.Select);
				actions.Add(DataAction.Insert);
				actions.Add(DataAction.Update);
				actions.Add(DataAction.Delete);
			}

            try
            {
                // Only the first permission matching principal name and action is deleted per
                // table and action, so a duplicate entry for the same pair would remain.
                foreach (var table in tables)
                {
                    foreach(var dataAction in actions)
                    {
                        // Principals are matched by name, not by reference, so a user and a role
                        // sharing a name are treated alike here.
                        TablePermission tablePermission = table.Permissions
                            .FirstOrDefault(p => p.Principal.Name == targetPrincipal.Name && p.DataAction == dataAction);
                        if (tablePermission != null)
                            tablePermission.Delete();
                    }
                }
            }
			catch (DbException ex)
			{
				Console.WriteLine(ex.Message);
				Console.WriteLine();
                return;
			}

			Console.WriteLine(Messages.CommandCompletedMessage);
		}

		#endregion
	}
}
