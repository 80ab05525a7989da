using System.Linq;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents the action that shows the property window pages of the node's object category.
    /// Its empty TargetNodeName offers it on every node; it runs on nodes with a category.
    /// </summary>
    internal class DatabaseExplorerDisplayPropertiesAction : DatabaseExplorerNodeActionBase
    {
        public override string DisplayName
        {
            get { return "Properties..."; }
        }

        public override double OrderIndex
        {
            get { return 1000; }
        }

        /// <summary>
        /// Nodes without an object category do not offer the action.
        /// </summary>
        public override bool HasPermissions
        {
            get { return (Node != null) && (Node.ObjectCategoryId != null); }
        }

        public override bool CanExecute
        {
            get { return HasPermissions && (Node.DataContext != null); }
        }

        public override void Execute()
        {
            if (!CanExecute)
                return;

            // The pages of the node's category that may show its object, in OrderIndex order.
            var pages = IoC.Default.GetAll<IPropertyWindowPage>()
                .Where(p => p.ObjectCategoryId == Node.ObjectCategoryId && p.HasReadPermissions(Node.DataContext))
                .OrderBy(p => p.OrderIndex)
                .ToList();
            if (pages.Count == 0)
                return;

            pages.ForEach(p => p.Initialize(Node.DataContext));

            var window = new PropertyWindow(Node.DisplayName, pages)
            {
                Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows
            };

            // OK saves every page; the node then shows the changed object.
            if (window.ShowDialog() == true)
            {
                pages.ForEach(p => p.SaveChanges());
                Node.Refresh();
            }
        }
    }
}
