/*
 * Adds a "New Query" action to database explorer nodes named "Domain", which opens an empty query
 * designer for that node's domain in the shell's designer container.
 */
using Lormevex.Management.Manager.Common;
using Ninject;
using Lormevex.Core;

namespace Lormevex.Management.Manager.UserModule
{
    class DatabaseExplorerQueryDbAction : DatabaseExplorerNodeActionBase
    {
        #region IDatabaseExplorerNodeAction Members

        public override string TargetNodeName
        {
            get { return "Domain"; }
        }

        /// <summary>
        /// Null when there is no node or its data context isn't a Domain, which in turn makes
        /// CanExecute false.
        /// </summary>
        Domain CurrentDomain
        {
            get
            {
                if (Node == null || Node.DataContext == null)
                {
                    return null;
                }
                return (Node.DataContext as Domain);
            }
        }

        public override double OrderIndex
        {
            get
            {
                return -0.5;
            }
        }

        public override string DisplayName
        {
            get { return "New Query"; }
        }

        public override bool CanExecute
        {
            get
            {
                return CurrentDomain != null;
            }
        }

        public override void Execute()
        {
            if (CurrentDomain == null || Node == null)
                return;
            var shell = IoC.Default.Get<IShell>();
            // The node's display name becomes the designer's domain display name; no initial
            // script is passed, so the editor starts empty.
            shell.DesignerContainer.OpenDesigner(new QueryDesigner(CurrentDomain, Node.DisplayName));
        }

        #endregion
    }
}
