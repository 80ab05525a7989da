using System;
using System.Windows.Controls;
using Lormevex.Core;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// Interaction logic for IntegerTableColumnPropsUI.xaml
	/// </summary>
	internal partial class IntegerTableColumnPropsUI : UserControl
	{
		#region Constructors, initializers

		/// <summary>
		/// Constructs a IntColumnPropsUI with the given column.
		/// </summary>
		/// <param name="column"></param>
		public IntegerTableColumnPropsUI( IntColumn column )
		{
			// Checked before InitializeComponent, so a null column never builds the control.
			if ( column == null ) throw new ArgumentNullException( "column" );
			InitializeComponent();
			this.ViewModel = new IntegerTableColumnPropsVM( column );
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the ViewModel for this instance
		/// </summary>
		public ITableColumnSpecificProps ViewModel
		{
			// Only the interface is exposed. Callers see the shared specific-properties contract,
			// not the concrete view model.
			get { return this.DataContext as ITableColumnSpecificProps; }
			private set { this.DataContext = value; }
		}

		#endregion
	}
}
