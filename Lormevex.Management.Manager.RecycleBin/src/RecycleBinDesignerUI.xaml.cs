namespace Lormevex.Management.Manager.RecycleBin
{
    #region Using Directives

    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// Interaction logic for RecycleBinDesignerUI.xaml
    /// </summary>
    internal partial class RecycleBinDesignerUI:
        UserControl
    {
        #region Constructor

        /// <summary>
        /// Create a new instance of 'RecycleBinDesignerUI' class.
        /// </summary>
        /// <param name="domain">The object representing a domain.</param>
        /// <param name="domainDisplayName">The display name of 'domain'.</param>
        /// <exception cref="System.ArgumentNullException">'domain' is null.</exception>
        public RecycleBinDesignerUI(Lormevex.Core.Domain domain, string domainDisplayName)
        {
            // Only the domain is checked here; a null display name is rejected when the view model
            // is created below.
            if (domain == null)
                throw new ArgumentNullException("domain");
            
            // The XAML tree must exist first so that lvTables is not null when the selection
            // handler is attached.
            this.InitializeComponent();

            this.ViewModel = new RecycleBinDesignerVM(domain, domainDisplayName);
            // The list view's multi-selection cannot be bound directly, so the view model's
            // CurrentTables is pushed from every selection change.
            this.lvTables.SelectionChanged += (o, e) =>
                {
                    this.ViewModel.CurrentTables = this.lvTables.SelectedItems.Cast<RecycleBinDesignerTableVM>();
                };

            // Seed CurrentTables with the initial selection, which may be empty, so it is never
            // null before the first selection change.
            this.ViewModel.CurrentTables = this.lvTables.SelectedItems.Cast<RecycleBinDesignerTableVM>();
        }

        #endregion Constructor

        #region Bindable Methods

        /// <summary>
        /// Gets the designer view model.
        /// </summary>
        public RecycleBinDesignerVM ViewModel
        {
            // The view model lives only in DataContext, so replacing DataContext elsewhere makes
            // this return null.
            get { return this.DataContext as RecycleBinDesignerVM; }
            private set { this.DataContext = value; }
        }

        #endregion Bindable Methods
    }
}
