using System;
using System.Windows.Controls;
using Lormevex.Core;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// Interaction logic for DecimalTableColumnPropsUI.xaml
	/// </summary>
	internal partial class DecimalTableColumnPropsUI : UserControl
	{
		#region Constructors, initializers

		/// <summary>
		/// Constructs a DecimalColumnPropsUI with the given column.
		/// </summary>
		/// <param name="column"></param>
		public DecimalTableColumnPropsUI( DecimalColumn column )
		{
			// Checked before InitializeComponent, so a null column never builds the control.
			if ( column == null ) throw new ArgumentNullException( "column" );
			InitializeComponent();
			this.ViewModel = new DecimalTableColumnPropsVM( column );
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the ViewModel for this instance
		/// </summary>
		public ITableColumnSpecificProps ViewModel
		{
			// Cast to the concrete type but returned as the interface. It is null if DataContext
			// holds anything else.
			get { return this.DataContext as DecimalTableColumnPropsVM; }
			private set { this.DataContext = value; }
		}

		#endregion
	}
}
