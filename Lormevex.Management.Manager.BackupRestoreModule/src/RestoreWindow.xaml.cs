/*
 * Code-behind of the restore dialog: it requires a Domain, sets a RestoreWindowVM for that Domain
 * as the DataContext, and closes with a true dialog result once the view model reports a
 * successful restore.
 */
using System;
using System.Windows;
using Lormevex.Core;

namespace Lormevex.Management.Manager.BackupRestoreModule
{
    /// <summary>
    /// Interaction logic for RestoreWindow.xaml
    /// </summary>
    internal partial class RestoreWindow 
    {
        public RestoreWindow(Domain domain)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");
            
            InitializeComponent();
            
            ViewModel = new RestoreWindowVM(domain);
            // Setting DialogResult on a window shown with ShowDialog closes it and makes
            // ShowDialog return true.
            ViewModel.RestoreCompletedSuccessfully += (o, e) => DialogResult = true;
        }

        public RestoreWindowVM ViewModel
        {
            get { return DataContext as RestoreWindowVM; }
            private set { DataContext = value; }
        } 
    }
}
