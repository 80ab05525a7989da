/*
 * Adds a "Clear Recycle Bin" command to Domain nodes of the database explorer. After a Yes/No
 * confirmation it deletes the flagged rows from every table in the domain. Execute reads the
 * domain's table list once and turns each table into an Action that runs one parameterised delete.
 * It hands that sequence to a QueryExecutionWindow, shown as a dialog owned by the shell.
 * CurrentDomain is re-read from the node on every use, so each step needs Node to keep a Domain as
 * its DataContext.
 */
using System;
using System.Linq;
using System.Data.Odbc;
using System.Windows;
using Ninject;
using Lormevex.Management.Manager.Common;
using Lormevex.Core;

namespace Lormevex.Management.Manager.RecycleBin
{
    class DatabaseExplorerClearRecycleBinAction : DatabaseExplorerNodeActionBase
    {
        // ** IDatabaseExplorerNodeAction interface

        public override string TargetNodeName { get { return "Domain"; } }


        /// <summary>
        /// Gives null when no node is attached or its DataContext is not a Domain; CanExecute and
        /// Execute both test for that.
        /// </summary>
        private Domain CurrentDomain
        {
            get
            {
                if (Node == null || Node.DataContext == null) return null;
                return Node.DataContext as Domain;
            }
        }


        public override double OrderIndex { get { return 6; } }
        public override string DisplayName { get { return "Clear Recycle Bin"; } }


        public override bool CanExecute
        {
            get
            {
                return CurrentDomain != null;
            }
        }


        /// <summary>
        /// The action also needs the current user's schema-change right; Execute repeats this check
        /// itself instead of relying on callers having read this property.
        /// </summary>
        public override bool HasPermissions
        {
            get
            {
                return CurrentDomain != null
                    && CurrentDomain.CurrentUser.CanChangeSchema;
            }
        }


        public override void Execute()
        {
            if (CurrentDomain == null || Node == null) return;
            if (!CurrentDomain.CurrentUser.CanChangeSchema) return;

            // get confirmation from user
            var confirmationResult = MessageBox.Show("Do you want to clear the recycle bin?",
                "Confirm clearing the domain recycle bin", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
            // Any answer other than Yes returns before any table is touched.
            if (confirmationResult != MessageBoxResult.Yes)
            {
                return;
            }

            // form a list of bulk operations to be executed
            var tables = ErrorHandler.TryExecuteDbAction(() =>
                CurrentDomain.Tables.ToList(),
                CurrentDomain);
            // Select is deferred, so no delete runs here; each Action deletes one table's rows
            // only when the execution window invokes it.
            var bulkExecutions = tables.Select(table =>
                (Action)(() =>
                {
                    ErrorHandler.TryExecuteDbAction(() =>
                    {
                        CurrentDomain.DbAccess.ExecuteNonQuery(cmd =>
                        {
                            // The table name is spliced into the SQL text, while is_active is
                            // bound to the ? placeholder; the 0 given to the parameter is the
                            // value RecycleBinDesignerTableVM counts as deleted.
                            cmd.CommandText = string.Format("delete from {0} where {1}=?",
                                table.FullInternalName, "is_active");
                            cmd.Parameters.Add(CurrentDomain.DbAccess.CreateParameter("is_active", OdbcType.Int, 0));
                        });
                    },
                    CurrentDomain);
                }));

            // execute queries in a QueryExecutionWindow
            var window = new QueryExecutionWindow(bulkExecutions)
            {
                Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows
            };
            window.ShowDialog();
        }
    }
}
