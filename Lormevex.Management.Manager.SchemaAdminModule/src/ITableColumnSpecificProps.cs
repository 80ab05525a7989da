/*
 * Contract for a column-type-specific properties panel that reports validity and unsaved changes,
 * can save or reload, and raises change notifications.
 */
using System.Windows.Controls;
using System.ComponentModel;
using Lormevex.Core;
using Lormevex.Management.Manager.SchemaAdminModule;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	internal interface ITableColumnSpecificProps : INotifyPropertyChanged
	{
		ColumnType TargetColumnType { get; }
		bool AllFieldsAreValid { get; }
		bool HasUnsavedChanges { get; }
		void Save();
		void Refresh();
	}
}
