/*
 * Loads one principal's permissions on a table into four PrincipalTablePermissionVM instances, one
 * each for Select, Insert, Update and Delete, and writes back any level a setter receives. The
 * constructor reads the current grants once through ErrorHandler.TryExecuteDbAction, and after
 * that the four instances live as long as this object, with only their AccessLevel changing. The
 * Available lists enumerate the choices for a picker and reuse the current instance at its own
 * slot. A setter takes the chosen item's level, revokes that action's existing grants, grants the
 * new level and then copies the level onto the held instance. Database work in both directions
 * runs inside the error handler with the table's Domain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    /// <summary>
    /// Holds one principal's Select, Insert, Update and Delete permissions on a table and writes
    /// changes straight to the database when a setter is assigned.
    /// </summary>
    internal class TablePermissionSetVM : ViewModelBase
    {
        /// <summary>
        /// Both are set once in the constructor and are never null. Every database call reads,
        /// grants and revokes on _table for _principal, and _table.Domain is passed to the error
        /// handler each time.
        /// </summary>
        private readonly Table _table;
        private readonly IPrincipal _principal;

        /// <summary>
        /// Each of the four fields keeps the instance PopulatePermissions created for the whole
        /// life of this object. Setters change its AccessLevel in place rather than replacing it,
        /// which is what lets the Available lists return it by reference.
        /// </summary>
        private PrincipalTablePermissionVM _selectPermissionVM;
        private PrincipalTablePermissionVM _insertPermissionVM;
        private PrincipalTablePermissionVM _updatePermission;
        private PrincipalTablePermissionVM _deletePermission;

        public TablePermissionSetVM(Table table, IPrincipal principal)
        {
            // Checked here, before PopulatePermissions, which dereferences both through
            // _table.GetPrincipalPermissions(_principal).
            if (table == null) throw new ArgumentNullException("table");
            if (principal == null) throw new ArgumentNullException("principal");

            _table = table;
            _principal = principal;
            // Must run after both fields are assigned. It leaves all four permission fields
            // non-null even when the read fails.
            PopulatePermissions();
        }

        /// <summary>
        /// The ToList call sits inside the lambda so the query runs while the error handler is
        /// guarding it; a deferred sequence would be enumerated later, outside that guard.
        /// </summary>
        private void PopulatePermissions()
        {
            // Errors are handled inside TryExecuteDbAction, and a null result means the read
            // failed, so every action is shown as not granted.
            var permissions = ErrorHandler.TryExecuteDbAction<IList<TablePermission>>(() => _table.GetPrincipalPermissions(_principal).ToList(), _table.Domain)
                              ?? new List<TablePermission>();

            // Only the first permission found per action is shown; the setters revoke every
            // permission of that action, so duplicates are cleared on the next change.
            var permission = permissions.FirstOrDefault(p => p.DataAction == DataAction.Select);
            // A missing entry gives a null level, shown as not granted. For example, a result
            // holding only an Insert row at Unit yields Select, Update and Delete at null and
            // Insert at Unit.
            _selectPermissionVM = permission == null
                                      ? new PrincipalTablePermissionVM(DataAction.Select, null)
                                      : new PrincipalTablePermissionVM(DataAction.Select, permission.AccessLevel);

            permission = permissions.FirstOrDefault(p => p.DataAction == DataAction.Insert);
            _insertPermissionVM = permission == null
                                      ? new PrincipalTablePermissionVM(DataAction.Insert, null)
                                      : new PrincipalTablePermissionVM(DataAction.Insert, permission.AccessLevel);

            permission = permissions.FirstOrDefault(p => p.DataAction == DataAction.Update);
            _updatePermission = permission == null
                                    ? new PrincipalTablePermissionVM(DataAction.Update, null)
                                    : new PrincipalTablePermissionVM(DataAction.Update, permission.AccessLevel);

            permission = permissions.FirstOrDefault(p => p.DataAction == DataAction.Delete);
            _deletePermission = permission == null
                                    ? new PrincipalTablePermissionVM(DataAction.Delete, null)
                                    : new PrincipalTablePermissionVM(DataAction.Delete, permission.AccessLevel);
        }

        public string TableName
        {
            // Read from the table on each access, not cached.
            get { return _table.Name; }
        }

        /// <summary>
        /// Offers every level for selection. At the slot matching the current level the current
        /// instance itself is returned, so a combo box bound to SelectPermission finds its selected
        /// item in this list by reference; every other slot is a new instance.
        /// </summary>
        public IEnumerable<PrincipalTablePermissionVM> AvailableSelectPermissions
        {
            // This is an iterator, so nothing runs until the list is enumerated. Each enumeration
            // reads the current level afresh and builds new instances for the other slots, in the
            // fixed order none, Own, Unit, ChildUnits, ParentUnits, ChildAndParentUnits, All.
            get
            {
                // For example, with the level at Unit this slot yields a new null instance, the
                // Unit slot yields SelectPermission itself, and the other five slots yield new
                // instances, seven items in all.
                yield return (SelectPermission.AccessLevel != null)
                                 ? new PrincipalTablePermissionVM(DataAction.Select, null)
                                 : SelectPermission;

                // The "== null" test adds nothing, since a null level already differs from Own;
                // the slot yields the current instance only when the level is exactly Own.
                yield return (SelectPermission.AccessLevel != Core.AccessLevel.Own || SelectPermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Select, Core.AccessLevel.Own)
                                 : SelectPermission;

                yield return (SelectPermission.AccessLevel != Core.AccessLevel.Unit || SelectPermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Select, Core.AccessLevel.Unit)
                                 : SelectPermission;

                yield return (SelectPermission.AccessLevel != Core.AccessLevel.ChildUnits || SelectPermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Select, Core.AccessLevel.ChildUnits)
                                 : SelectPermission;

                yield return (SelectPermission.AccessLevel != Core.AccessLevel.ParentUnits || SelectPermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Select, Core.AccessLevel.ParentUnits)
                                 : SelectPermission;

                yield return (SelectPermission.AccessLevel != Core.AccessLevel.ChildAndParentUnits || SelectPermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Select, Core.AccessLevel.ChildAndParentUnits)
                                 : SelectPermission;

                yield return (SelectPermission.AccessLevel != Core.AccessLevel.All || SelectPermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Select, Core.AccessLevel.All)
                                 : SelectPermission;
            }
        }

        /// <summary>
        /// Insert offers only no permission or All rows, because a row being added has no existing
        /// owner or unit to limit by.
        /// </summary>
        public IEnumerable<PrincipalTablePermissionVM> AvailableInsertPermissions
        {
            get
            {
                // With Insert at null, the current instance fills this slot and All is a new
                // instance; with Insert at All the reverse holds. Any other Insert level read from
                // the database, such as Own, matches neither slot, so both items are new instances
                // and the current one is not in the list.
                yield return (InsertPermission.AccessLevel != null)
                                 ? new PrincipalTablePermissionVM(DataAction.Insert, null)
                                 : InsertPermission;

                yield return (InsertPermission.AccessLevel != Core.AccessLevel.All || InsertPermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Insert, Core.AccessLevel.All)
                                 : InsertPermission;
            }
        }

        /// <summary>
        /// Offers the same seven levels in the same order as AvailableSelectPermissions, each built
        /// with DataAction.Update, and reuses UpdatePermission at the slot equal to its current
        /// level.
        /// </summary>
        public IEnumerable<PrincipalTablePermissionVM> AvailableUpdatePermissions
        {
            get
            {
                yield return (UpdatePermission.AccessLevel != null)
                                 ? new PrincipalTablePermissionVM(DataAction.Update, null)
                                 : UpdatePermission;

                yield return (UpdatePermission.AccessLevel != Core.AccessLevel.Own || UpdatePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Update, Core.AccessLevel.Own)
                                 : UpdatePermission;

                yield return (UpdatePermission.AccessLevel != Core.AccessLevel.Unit || UpdatePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Update, Core.AccessLevel.Unit)
                                 : UpdatePermission;

                yield return (UpdatePermission.AccessLevel != Core.AccessLevel.ChildUnits || UpdatePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Update, Core.AccessLevel.ChildUnits)
                                 : UpdatePermission;

                yield return (UpdatePermission.AccessLevel != Core.AccessLevel.ParentUnits || UpdatePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Update, Core.AccessLevel.ParentUnits)
                                 : UpdatePermission;

                yield return (UpdatePermission.AccessLevel != Core.AccessLevel.ChildAndParentUnits || UpdatePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Update, Core.AccessLevel.ChildAndParentUnits)
                                 : UpdatePermission;

                yield return (UpdatePermission.AccessLevel != Core.AccessLevel.All || UpdatePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Update, Core.AccessLevel.All)
                                 : UpdatePermission;
            }
        }

        /// <summary>
        /// Same seven slots and reuse rule as AvailableUpdatePermissions, built with
        /// DataAction.Delete around DeletePermission.
        /// </summary>
        public IEnumerable<PrincipalTablePermissionVM> AvailableDeletePermissions
        {
            get
            {
                yield return (DeletePermission.AccessLevel != null)
                                 ? new PrincipalTablePermissionVM(DataAction.Delete, null)
                                 : DeletePermission;

                yield return (DeletePermission.AccessLevel != Core.AccessLevel.Own || DeletePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Delete, Core.AccessLevel.Own)
                                 : DeletePermission;

                yield return (DeletePermission.AccessLevel != Core.AccessLevel.Unit || DeletePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Delete, Core.AccessLevel.Unit)
                                 : DeletePermission;

                yield return (DeletePermission.AccessLevel != Core.AccessLevel.ChildUnits || DeletePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Delete, Core.AccessLevel.ChildUnits)
                                 : DeletePermission;

                yield return (DeletePermission.AccessLevel != Core.AccessLevel.ParentUnits || DeletePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Delete, Core.AccessLevel.ParentUnits)
                                 : DeletePermission;

                yield return (DeletePermission.AccessLevel != Core.AccessLevel.ChildAndParentUnits || DeletePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Delete, Core.AccessLevel.ChildAndParentUnits)
                                 : DeletePermission;

                yield return (DeletePermission.AccessLevel != Core.AccessLevel.All || DeletePermission.AccessLevel == null)
                                 ? new PrincipalTablePermissionVM(DataAction.Delete, Core.AccessLevel.All)
                                 : DeletePermission;
            }
        }

        /// <summary>
        /// Assigning this setter revokes and grants in the database, so a binding change is applied
        /// at once. Only the value's AccessLevel is used; the field keeps its own instance so the
        /// Available lists keep returning it.
        /// </summary>
        public PrincipalTablePermissionVM SelectPermission
        {
            get { return _selectPermissionVM; }

            set
            {
                // A null value has no level to read, so this throws before any database work.
                if (value == null) throw new ArgumentNullException("value");

                // An unchanged level returns early so that reselecting the current item makes no
                // database round trip.
                if (value.AccessLevel == _selectPermissionVM.AccessLevel) return;

                // TryExecuteDbAction wraps the whole revoke-and-grant lambda, so an exception from
                // either call ends it early and reports failure instead of propagating. Example:
                // from Own to All, every Select grant is revoked and All is granted; from Own to
                // null, the grants are revoked and nothing is granted; from null to Own, only the
                // grant runs.
                var succeeded = ErrorHandler.TryExecuteDbAction(() =>
                {
                    // Every Select permission of the principal is revoked before the grant, so
                    // afterwards at most one remains. This is skipped when nothing was granted
                    // before.
                    if (_selectPermissionVM.AccessLevel != null)
                        _table.GetPrincipalPermissions(_principal).Where(p => p.DataAction == DataAction.Select).ToList().ForEach(p => _table.Revoke(p));

                    // Reached only after the revokes finish, since both run in order within one
                    // lambda. A null chosen level means revoke only.
                    if (value.AccessLevel != null)
                        _table.Grant(_principal, DataAction.Select, value.AccessLevel.Value);
                    // Returning true is the success signal checked below; the lambda has no other
                    // result.
                    return true;
                }, _table.Domain);
                // On failure, the held instance keeps its old level and raises no property change.
                if (!succeeded) return;

                // Runs only if TryExecuteDbAction reported success, so the shown level matches
                // what is stored.
                _selectPermissionVM.AccessLevel = value.AccessLevel;
            }
        }

        /// <summary>
        /// Same revoke-then-grant pattern as SelectPermission, for Insert.
        /// </summary>
        public PrincipalTablePermissionVM InsertPermission
        {
            // Returns the same instance for the lifetime of this object.
            get { return _insertPermissionVM; }

            set
            {
                if (value == null) throw new ArgumentNullException("value");

                // Comparison of nullable levels: two nulls compare equal, so choosing No
                // permission while nothing is granted also returns here.
                if (value.AccessLevel == _insertPermissionVM.AccessLevel) return;

                var succeeded = ErrorHandler.TryExecuteDbAction(() =>
                {
                    // The revoke list is queried from the database again rather than taken from
                    // what the constructor loaded, so grants of this action added since
                    // construction are removed too.
                    if (_insertPermissionVM.AccessLevel != null)
                        _table.GetPrincipalPermissions(_principal).Where(p => p.DataAction == DataAction.Insert).ToList().ForEach(p => _table.Revoke(p));

                    // Any level on the value is granted as given; the picker's list offers only
                    // null and All for Insert.
                    if (value.AccessLevel != null)
                        _table.Grant(_principal, DataAction.Insert, value.AccessLevel.Value);
                    return true;
                }, _table.Domain);
                if (!succeeded) return;

                // Setting the held instance raises AccessLevel, IconPath, DisplayName and
                // ShortDisplayName changes on it, so views bound to that instance refresh without
                // a change event from this class.
                _insertPermissionVM.AccessLevel = value.AccessLevel;
            }
        }

        /// <summary>
        /// Same revoke-then-grant pattern as SelectPermission, for Update.
        /// </summary>
        public PrincipalTablePermissionVM UpdatePermission
        {
            get { return _updatePermission; }

            set
            {
                if (value == null) throw new ArgumentNullException("value");

                // Example: with Update at ChildUnits, choosing the ChildUnits item from the list
                // returns here with no database call, even though that item is the held instance
                // itself.
                if (value.AccessLevel == _updatePermission.AccessLevel) return;

                var succeeded = ErrorHandler.TryExecuteDbAction(() =>
                {
                    // ToList takes a snapshot of the matching permissions first, because ForEach
                    // is a List method; Revoke is then called once for each entry in the snapshot.
                    if (_updatePermission.AccessLevel != null)
                        _table.GetPrincipalPermissions(_principal).Where(p => p.DataAction == DataAction.Update).ToList().ForEach(p => _table.Revoke(p));

                    if (value.AccessLevel != null)
                        _table.Grant(_principal, DataAction.Update, value.AccessLevel.Value);
                    return true;
                }, _table.Domain);
                if (!succeeded) return;

                // Reached only when the revoke and grant lambda reported success.
                _updatePermission.AccessLevel = value.AccessLevel;
            }
        }

        /// <summary>
        /// Same revoke-then-grant pattern as SelectPermission, for Delete.
        /// </summary>
        public PrincipalTablePermissionVM DeletePermission
        {
            get { return _deletePermission; }

            set
            {
                if (value == null) throw new ArgumentNullException("value");

                // Example: with Delete at Unit, choosing the Unit item from the list returns here
                // with no database call.
                if (value.AccessLevel == _deletePermission.AccessLevel) return;

                var succeeded = ErrorHandler.TryExecuteDbAction(() =>
                {
                    // Skipped when nothing was granted before, so choosing a first level for
                    // Delete runs only the grant.
                    if (_deletePermission.AccessLevel != null)
                        _table.GetPrincipalPermissions(_principal).Where(p => p.DataAction == DataAction.Delete).ToList().ForEach(p => _table.Revoke(p));

                    if (value.AccessLevel != null)
                        _table.Grant(_principal, DataAction.Delete, value.AccessLevel.Value);
                    return true;
                }, _table.Domain);
                if (!succeeded) return;

                // Skipped when the database call failed, so DeletePermission keeps the level it
                // held before this assignment.
                _deletePermission.AccessLevel = value.AccessLevel;
            }
        }
    }
}
