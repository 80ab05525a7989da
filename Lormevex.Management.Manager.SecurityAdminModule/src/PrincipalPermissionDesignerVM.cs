/*
 * Backs the permissions designer for one principal. It keeps a single collection with one
 * TablePermissionSetVM per domain table, sorted by name, and rebuilds it on construction and on
 * every Refresh. GrantAll and RevokeAll each confirm with the user, change permissions on every
 * table of the domain inside one ErrorHandler call, and then rebuild the collection. These
 * operations are exposed to the view as RelayCommands.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    class PrincipalPermissionDesignerVM : ViewModelBase
    {
        /// <summary>
        /// The domain is not null-checked here; PrincipalPermissionsDesignerUI rejects a null
        /// domain before this constructor runs.
        /// </summary>
        private readonly Domain _domain;
        private readonly IPrincipal _principal;
        private RelayCommand _refreshCommand;
        private RelayCommand _grantAllCommand;
        private RelayCommand _revokeAllCommand;

        public ICommand RefreshCommand
        {
            get { return _refreshCommand; }
        }

        public ICommand GrantAllCommand
        {
            get { return _grantAllCommand; }
        }

        public ICommand RevokeAllCommand
        {
            get { return _revokeAllCommand; }
        }

        /// <summary>
        /// This one instance is cleared and refilled in place on every refresh, so views bound
        /// through PermissionSets keep seeing the same underlying items.
        /// </summary>
        private readonly SmartCollection<TablePermissionSetVM> _permissionSets =
            new SmartCollection<TablePermissionSetVM>();

        public PrincipalPermissionDesignerVM(Domain domain, IPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");

            _domain = domain;
            _principal = principal;

            // The sets are filled before the commands exist, so the command properties return null
            // until the constructor finishes.
            PopulatePermissionSets();
            CreateCommands();
        }

        private void CreateCommands()
        {
            _refreshCommand = new RelayCommand(Refresh);
            _grantAllCommand = new RelayCommand(GrantAll);
            _revokeAllCommand = new RelayCommand(RevokeAll);
        }

        public void Refresh()
        {
            PopulatePermissionSets();
        }

        public void GrantAll()
        {
            if (System.Windows.MessageBox.Show(
                String.Format(
                    "Do you want to grant all privileges to the principal '{0}'?",
                    ErrorHandler.TryExecuteDbAction(() => _principal.Name, _domain)),
                    "Confirm granting all privileges to the principal",
                    System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question,
                    System.Windows.MessageBoxResult.No) !=
                System.Windows.MessageBoxResult.Yes)
                return;

            // Every existing permission of the principal is revoked first and GrantAll runs
            // afterwards, so the end state is exactly full grants rather than a mix with older
            // entries.
            ErrorHandler.TryExecuteDbAction(() =>
            {
                foreach (var table in _domain.Tables)
                {
                    // ToList copies the permissions before Revoke runs, so revoking does not
                    // change the sequence being enumerated.
                    table.GetPrincipalPermissions(_principal).ToList().ForEach(p => table.Revoke(p));
                }

                foreach (var table in _domain.Tables)
                {
                    table.GrantAll(_principal);
                }
            }, _domain);

            // The collection is rebuilt from the database so the view reflects the new grants.
            Refresh();
        }

        public void RevokeAll()
        {
            if (System.Windows.MessageBox.Show(
                String.Format(
                    "Do you want to revoke all privileges from the principal '{0}'?",
                    ErrorHandler.TryExecuteDbAction(() => _principal.Name, _domain)),
                    "Confirm revoking all privileges from the principal",
                    System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question,
                    System.Windows.MessageBoxResult.No) !=
                System.Windows.MessageBoxResult.Yes)
                return;

            // Revokes are done per table over a ToList snapshot of that table's permissions for
            // the principal; tables where the principal has none are simply skipped by the empty
            // list.
            ErrorHandler.TryExecuteDbAction(() =>
                                                {
                                                    foreach (var table in _domain.Tables)
                                                    {
                                                        table.GetPrincipalPermissions(_principal).ToList().ForEach(
                                                            p => table.Revoke(p));
                                                    }

                                                }, _domain);

            Refresh();
        }

        /// <summary>
        /// Each read wraps the same backing collection in a new read-only wrapper, so callers
        /// cannot add or remove items but still see its changes.
        /// </summary>
        public ReadOnlyObservableCollection<TablePermissionSetVM> PermissionSets
        {
            get { return new ReadOnlyObservableCollection<TablePermissionSetVM>(_permissionSets); }
        }

        private void PopulatePermissionSets()
        {
            // Clear happens before notifications are suspended, so the view is told about the
            // reset. The adds that follow happen with notifications suspended until Resume.
            _permissionSets.Clear();
            _permissionSets.SuspendCollectionChangeNotification();

            ErrorHandler.TryExecuteDbAction(() =>
                                                {
                                                    foreach (var table in _domain.Tables.OrderBy(t => t.Name))
                                                        _permissionSets.Add(new TablePermissionSetVM(table,
                                                                                                     _principal));
                                                }, _domain);

            _permissionSets.ResumeCollectionChangeNotification();
        }
    }
}
