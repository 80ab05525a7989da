/*
 * Adds a "Select Rows" action to explorer nodes named "Table". It first checks through the error
 * handler that the table still exists; if not, it refreshes the parent node, otherwise it opens a
 * query designer prefilled with a select script over the table's columns, titled with the
 * grandparent node's display name.
 */
using System.Linq;
using System.Text;
using Lormevex.Management.Manager.Common;
using Ninject;
using Lormevex.Core;
using Lormevex.Management.Manager;

namespace Lormevex.Management.Manager.UserModule
{
    class DatabaseExplorerQueryTableAction : DatabaseExplorerNodeActionBase
    {
        #region IDatabaseExplorerNodeAction Members

        public override string TargetNodeName
        {
            get { return "Table"; }
        }

        /// <summary>
        /// Null unless the node's data context is a Table.
        /// </summary>
        Table CurrentTable
        {
            get
            {
                if (Node == null || Node.DataContext == null)
                {
                    return null;
                }
                return (Node.DataContext as Table);
            }
        }

        public override double OrderIndex
        {
            get { return 1.5; }
        }

        public override string DisplayName
        {
            get { return "Select Rows"; }
        }

        public override void Execute()
        {
            if (CurrentTable == null || Node == null)
                return;
            // A designer opens only when this returns true; otherwise the parent node is refreshed
            // instead.
            if (!ErrorHandler.TryExecuteDbAction(() => CurrentTable.Exists(), CurrentTable.Domain))
            {
                if (Node.ParentNode != null)
                {
                    Node.ParentNode.Refresh();
                }
            }
            else
            {
                if (Node.ParentNode != null && Node.ParentNode.ParentNode != null)
                {
                    // The table node sits two levels below the node treated as its database, whose
                    // display name is passed to the designer.
                    var databaseNode = Node.ParentNode.ParentNode;
                    var shell = IoC.Default.Get<IShell>();
                    shell.DesignerContainer.OpenDesigner(new QueryDesigner(CurrentTable.Domain, databaseNode.DisplayName, BuildSqlScript()));
                }
            }
        }

        private string BuildSqlScript()
        {
            if (CurrentTable == null) return string.Empty;
            var sb = new StringBuilder("select ");
            // Columns in OrderIndex order, minus the IsActive, DeletedBy and DeletedOn system
            // columns.
            var columnList = CurrentTable.Columns
                            .OrderBy(c => c.OrderIndex)
                            .Where(c =>
                                        c.Id != CurrentTable.SystemColumns.IsActive.Id &&
                                        c.Id != CurrentTable.SystemColumns.DeletedBy.Id &&
                                        c.Id != CurrentTable.SystemColumns.DeletedOn.Id
                                  ).ToList();
            // Example: columns Id and Name give "select Id\n       ,Name\nfrom <FullName>;"; with
            // no columns left the script is "select from <FullName>;".
            for (var i = 0; i < columnList.Count; i++)
            {
                if (i != 0)
                {
                    sb.Append("       ,");
                }
                sb.AppendFormat("{0}\n", columnList[i].Name);
            }
            sb.AppendFormat("from {0};", CurrentTable.FullName);
            return sb.ToString();
        }
        #endregion
    }
}
