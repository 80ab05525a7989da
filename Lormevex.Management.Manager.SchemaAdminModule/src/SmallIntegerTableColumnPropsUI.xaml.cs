/*
 * Hosts the small-integer column editor: the constructor builds a SmallIntegerTableColumnPropsVM
 * for the column and sets it as DataContext, which ViewModel reads back.
 */
using System;
using System.Windows.Controls;
using Lormevex.Core;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// Interaction logic for SmallIntegerTableColumnPropsUI.xaml
	/// </summary>
	internal partial class SmallIntegerTableColumnPropsUI : UserControl
	{
		public SmallIntegerTableColumnPropsUI( SmallIntColumn column )
		{
			// A null column is refused before InitializeComponent, so no controls are built.
			if ( column == null ) throw new ArgumentNullException( "column" );
			InitializeComponent();
			this.ViewModel = new SmallIntegerTableColumnPropsVM( column );
		}

		public ITableColumnSpecificProps ViewModel
		{
			get { return this.DataContext as ITableColumnSpecificProps; }
			private set { this.DataContext = value; }
		}
	}
}
