/*
 * Hosts a table's column list, column-properties panel and index list, and keeps the panel showing
 * whichever column is selected in the list. The unsaved-change state comes from the panel, and
 * changes to it, along with list refreshes, are raised again as HasUnsavedChangesChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.SchemaAdminModule;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// Interaction logic for TableDesignerUI.xaml
	/// </summary>
	internal partial class TableDesignerUI : UserControl
	{
		#region Constructing and initializing

		public TableDesignerUI(Table table)
		{
			if (table == null)
				throw new ArgumentNullException("table");

#pragma warning disable 612, 618
			this.InitializeComponent();
#pragma warning restore 612, 618

			TableColumnListUI columnListUI = new TableColumnListUI(table);
			this.ccColumnList.Content = columnListUI;
			columnListUI.ViewModel.PropertyChanged += (o, e) =>
			{
				if (e.PropertyName == "CurrentColumn")
					this.ccColumnProps.ViewModel.CurrentColumn = columnListUI.ViewModel.CurrentColumn;
			};
			// A list refresh is reported as well, so listeners read HasUnsavedChanges again.
			columnListUI.ViewModel.OnRefresh += (o, e) =>
			{
				if (HasUnsavedChangesChanged != null)
					HasUnsavedChangesChanged(this, EventArgs.Empty);
			};
			// Sets the starting column, since the handler above reacts only to later selection
			// changes.
			this.ccColumnProps.ViewModel.CurrentColumn = columnListUI.ViewModel.CurrentColumn;

			this.ccColumnProps.ViewModel.PropertyChanged += (o, e) =>
			{
				if (e.PropertyName == "HasUnsavedChanges" && HasUnsavedChangesChanged != null)
					HasUnsavedChangesChanged(this, EventArgs.Empty);
			};

			this.ccIndexList.Content = new TableIndexListUI(table);
		}

		#endregion

		#region Public members

		public bool HasUnsavedChanges
		{
			get { return this.ccColumnProps.ViewModel.HasUnsavedChanges; }
		}

		public event EventHandler HasUnsavedChangesChanged;

		public void SaveChanges()
		{
			// Saves through the properties panel's command for the current column only, passing no
			// parameter.
			this.ccColumnProps.ViewModel.SaveCurrentColumnCommand.Execute(null);
		}

		#endregion
	}
}
