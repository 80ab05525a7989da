using System;
using System.Windows.Controls;
using Lormevex.Core;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
	/// <summary>
	/// Represents the user interface for string column properties.
	/// </summary>
	internal partial class StringTableColumnPropsUI : UserControl
	{
		#region Constructors, initializers

		/// <summary>
		/// Constructs a StringColumnPropsUI with the given column.
		/// </summary>
		/// <param name="column"></param>
		public StringTableColumnPropsUI( StringColumn column )
		{
			// Checked before InitializeComponent, so a null column never builds the control.
			if ( column == null ) throw new ArgumentNullException( "column" );
			InitializeComponent();
			// The view model lives in DataContext. ViewModel reads it back and is null if
			// DataContext is later replaced with another type.
			this.ViewModel = new StringTableColumnPropsVM( column );
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the ViewModel for this instance
		/// </summary>
		public StringTableColumnPropsVM ViewModel
		{
			get { return this.DataContext as StringTableColumnPropsVM; }
			private set { this.DataContext = value; }
		}

		#endregion
	}
}
