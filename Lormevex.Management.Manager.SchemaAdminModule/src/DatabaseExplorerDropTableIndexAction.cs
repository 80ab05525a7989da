/*
 * Drops the single index shown by a TableIndex node, from the menu or the Delete key: it reads the
 * Index from the node, checks schema rights, confirms the index still exists, asks the user and
 * deletes it, then reloads the parent list, since the node itself stands for the removed index.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    internal class DatabaseExplorerDropTableIndexAction : DatabaseExplorerNodeActionBase
    {
        public override string TargetNodeName
        {
            get { return "TableIndex"; }
        }

        private Index CurrentIndex
        {
            get { return Node == null ? null : Node.DataContext as Index; }
        }

        public override string DisplayName
        {
            get { return "Drop Index"; }
        }

        public override double OrderIndex
        {
            get { return 2; }
        }

        public override bool HasPermissions
        {
            get { return CurrentIndex != null && CurrentIndex.Domain.CurrentUserCanChangeSchema(); }
        }

        public override void Execute()
        {
            var index = CurrentIndex;
            // Rights are checked again here rather than trusting that HasPermissions was consulted
            // before the call.
            if (index == null || !index.Domain.CurrentUserCanChangeSchema())
                return;

            // An index already gone is not asked about; the parent list is refreshed instead.
            if (!ErrorHandler.TryExecuteDbAction(() => index.Exists(), index.Domain))
            {
                if (Node.ParentNode != null)
                    Node.ParentNode.Refresh();
                return;
            }

            // Node.DisplayName, not a property of the index, names the index in the question.
            if (MessageBox.Show(String.Format("Do you want to drop the index '{0}'?", Node.DisplayName), "Confirm dropping the index",
                                MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) != MessageBoxResult.Yes)
                return;

            // The parent refresh below runs even if this delete fails.
            ErrorHandler.TryExecuteDbAction(() => index.Delete(), index.Domain);

            if (Node.ParentNode != null)
                Node.ParentNode.Refresh();
        }

        public override bool IsTriggeredByKeys(Key key)
        {
            return key == Key.Delete;
        }
    }
}
