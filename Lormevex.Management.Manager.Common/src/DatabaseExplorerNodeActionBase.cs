namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// This class should be used as the base class for all actions (handyman feature).
    /// Actions are shown when clicking the "+" icon while hovering on the skinnyNode.
    /// </summary>
    public abstract class DatabaseExplorerNodeActionBase : IDatabaseExplorerNodeAction
    {
        /// <summary>
        /// This is the text that is shown in the context menu in the Database Explorer.
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// Index that is used to sort actions from different sections, represents a column number in the Database Explorer 'New Window'.
        /// Actions with the same index will be bundled together.
        /// </summary>
        public abstract double OrderIndex { get; }

        /// <summary>
        /// Called when the menu item with the given action is clicked.
        /// </summary>
        public abstract void Execute();

        /// <summary>
        /// Gets the name of the type of the node for which this action can be applied to.
        /// </summary>
        public virtual string TargetNodeName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Set by Initialize and null until then.
        /// </summary>
        public IDatabaseExplorerNode Node { get; private set; }

        /// <summary>
        /// Initialize must run before anything reads Node. After it, every data context change on
        /// the node raises CanExecuteChanged. The handler is never removed, so the node keeps a
        /// reference to this action.
        /// </summary>
        public virtual void Initialize(IDatabaseExplorerNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            Node = node;
            Node.DataContextChanged += (o, e) =>
            {
                RaiseCanExecuteChanged();
            };
        }

        public virtual bool HasPermissions
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Path to the suitable icon.
        /// </summary>
        public virtual string IconPath
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// All actions will be showed at different sections by this name.
        /// </summary>
        public virtual string CategoryDisplayName
        {
            get
            {
                return string.Empty;
            }
        }

        #region ICommand Implementation
        /// <summary>
        /// This is a property, not ICommand.CanExecute(object). Overrides should compute it from
        /// the current Node state, because listeners re-read it on CanExecuteChanged.
        /// </summary>
        public virtual bool CanExecute
        {
            get { return true; }
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Returns false by default, so an action has no key trigger unless overridden.
        /// </summary>
        public virtual bool IsTriggeredByKeys(Key key)
        {
            return false;
        }

        protected void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
        #endregion // ICommand Implementation
    }
}
