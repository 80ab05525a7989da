/*
 * Shows the properties specific to a big integer column. The constructor rejects a null column,
 * loads the XAML and sets a BigIntegerTableColumnPropsVM as the DataContext, which ViewModel then
 * reads back.
 */
using System;
using System.Windows.Controls;
using Lormevex.Core;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// Interaction logic for BigIntegerTableColumnPropsUI.xaml
	/// </summary>
	internal partial class BigIntegerTableColumnPropsUI : UserControl
	{
		public BigIntegerTableColumnPropsUI( BigIntColumn column )
		{
			if ( column == null ) throw new ArgumentNullException( "column" );
			InitializeComponent();
			this.ViewModel = new BigIntegerTableColumnPropsVM( column );
		}

		public ITableColumnSpecificProps ViewModel
		{
			get { return this.DataContext as ITableColumnSpecificProps; }
			private set { this.DataContext = value; }
		}
	}
}
