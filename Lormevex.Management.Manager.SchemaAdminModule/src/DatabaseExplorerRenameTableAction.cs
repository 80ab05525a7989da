/*
 * Provides the Database Explorer command that renames a table. It applies to nodes whose data
 * context is a Table, and it is enabled only for users allowed to change the schema. Execute
 * repeats those checks and confirms the table still exists. It then opens a modal rename dialog
 * and refreshes the node after a confirmed rename.
 */
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	internal class DatabaseExplorerRenameTableAction : DatabaseExplorerNodeActionBase
	{
		public override string TargetNodeName
		{
			get { return "Table"; }
		}

		private Table CurrentTable
		{
			// Yields null when there is no node, when the node has no data context, or when the
			// context is not a Table.
			get { return Node == null || Node.DataContext == null ? null : Node.DataContext as Table; }
		}

		public override string DisplayName
		{
			get { return "Rename Table..."; }
		}

		public override double OrderIndex
		{
			get { return 2.0; }
		}

		public override string IconPath
		{
			get { return "pack://application:,,,/Lormevex.Management.Manager.SchemaAdminModule;component/Images/rename_table.png"; }
		}

		public override bool HasPermissions
		{
			get { return CurrentTable != null && CurrentTable.Domain.CurrentUserCanChangeSchema(); }
		}

		public override void Execute()
		{
			var table = CurrentTable;

			if (table == null || Node == null)
				return;

			if (!table.Domain.CurrentUserCanChangeSchema())
				return;

			// When the existence check yields false, the parent node is refreshed instead and no
			// dialog opens.
			if (ErrorHandler.TryExecuteDbAction(() => table.Exists(), table.Domain) == false)
			{
				if (Node.ParentNode != null)
					Node.ParentNode.Refresh();

				return;
			}

			var owner = IoC.Default.Get<IShell>().OwnerForDialogWindows;

			var dlg = new TableRenamingWindow
			          	{
			          		Owner = owner,
			          		EditedTable = CurrentTable
			          	};

			if (dlg.ShowDialog() ?? false)
			{
				Node.Refresh();
			}
		}

		public override bool IsTriggeredByKeys(Key key)
		{
			return key == Key.F2;
		}
	}
}
