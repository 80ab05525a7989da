using System;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Keys = System.Windows.Input.Key;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// Implements the drop table column action for database explorer
	/// </summary>
	internal class DatabaseExplorerDropTableColumnAction : DatabaseExplorerNodeActionBase
	{
		/// <summary>
		/// Gets the name representing the target node.
		/// </summary>
		public override String TargetNodeName { get { return "TableColumn"; } }

		Column CurrentColumn
		{
			get
			{
				// Returns null when the node or its data is missing, or when the data is not a
				// Column.
				if ( this.Node == null || this.Node.DataContext == null )
					return null;
				return ( this.Node.DataContext as Column );
			}
		}
		/// <summary>
		/// The name to display in the context menu.
		/// </summary>
		public override String DisplayName { get { return "Drop Column"; } }

		/// <summary>
		/// Returns a value to represent the display priority in the context menu.
		/// </summary>
		public override Double OrderIndex { get { return 2.0; } }

		/// <summary>
		/// Gets the absolute icon location.
		/// </summary>
		public override String IconPath { get { return "pack://application:,,,/Lormevex.Management.Manager.SchemaAdminModule;component/Images/drop_table_column.png"; } }

		/// <summary>
		/// Gets a value indicating whether action execution can be allowed.
		/// </summary>
		public override bool HasPermissions
		{
			// Requires both a column under the node and schema change rights.
			get { return CurrentColumn != null && CurrentColumn.Domain.CurrentUserCanChangeSchema(); }
		}

		/// <summary>
		/// Executes the action
		/// </summary>
		public override void Execute()
		{
			// Kept in a local so every step below works on the same column.
			Column currentColumn = CurrentColumn;
			if ( currentColumn == null || this.Node == null )
				return;
			if ( !currentColumn.Domain.CurrentUserCanChangeSchema() )
				return;

			// If the column is already gone, the parent is refreshed so the stale node disappears,
			// and no prompt is shown.
			if ( !ErrorHandler.TryExecuteDbAction( () => currentColumn.Exists(), currentColumn.Domain ) )
			{
				if ( this.Node.ParentNode != null )
					this.Node.ParentNode.Refresh();
				return;
			}

			// No is the default button, and any answer other than Yes cancels the drop.
			if ( MessageBox.Show
				(
					String.Format( "Do you want to drop the column '{0}'?", ErrorHandler.TryExecuteDbAction( () => currentColumn.Name, currentColumn.Domain ) ),
					"Confirm dropping the table column",
					MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No
				)
				!= MessageBoxResult.Yes
			) return;

			ErrorHandler.TryExecuteDbAction( () =>
			{
				currentColumn.Delete();
			}, currentColumn.Domain );

			// The parent is refreshed so the dropped column's node is removed.
			if ( this.Node.ParentNode != null )
				this.Node.ParentNode.Refresh();
		}

		/// <summary>
		/// Indicates whether the specified key press requests the execution of the action.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public override bool IsTriggeredByKeys( Keys key )
		{
			// Only the Delete key triggers this action.
			return ( key == Keys.Delete );
		}
	}
}
