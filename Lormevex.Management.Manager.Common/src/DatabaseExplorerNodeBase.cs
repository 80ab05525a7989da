namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using Ninject;

    /// <summary>
    /// Base class for all database explorer nodes. Setting DataContext calls Refresh, in which a
    /// node rebuilds ChildrenInternal from GetChildNodeCandidates and then calls base.Refresh.
    /// </summary>
    public abstract class DatabaseExplorerNodeBase : ViewModelBase, IDatabaseExplorerNode
    {
        private readonly SmartCollection<IDatabaseExplorerNode> _children = new SmartCollection<IDatabaseExplorerNode>();
        private ReadOnlyObservableCollection<IDatabaseExplorerNode> _readOnlyChildren;
        private ReadOnlyObservableCollection<IDatabaseExplorerNodeAction> _actions;
        private object _dataContext;
        private bool _isExpanded;
        private bool _isSelected;

        public abstract string Name { get; }
        public abstract string DisplayName { get; }
        public abstract string ParentNodeName { get; }
        public abstract string IconPath { get; }

        public virtual string FullDescription
        {
            get { return string.Empty; }
        }

        public virtual bool HasPermissions
        {
            get { return true; }
        }

        public virtual Guid? ObjectCategoryId
        {
            get { return null; }
        }

        /// <summary>
        /// Raised as "Description" by the nodes when their texts change.
        /// </summary>
        public string Description
        {
            get { return FullDescription; }
        }

        /// <summary>
        /// The description, or the display name when the node has no description.
        /// </summary>
        public string ToolTip
        {
            get { return string.IsNullOrEmpty(FullDescription) ? DisplayName : FullDescription; }
        }

        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                if (Equals(_dataContext, value))
                {
                    return;
                }
                _dataContext = value;
                RaisePropertyChanged("DataContext");
                if (DataContextChanged != null)
                {
                    DataContextChanged(this, EventArgs.Empty);
                }
                Refresh();
            }
        }

        public event EventHandler DataContextChanged;

        public IDatabaseExplorerNode ParentNode { get; set; }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                {
                    return;
                }
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The children the node fills in Refresh.
        /// </summary>
        protected SmartCollection<IDatabaseExplorerNode> ChildrenInternal
        {
            get { return _children; }
        }

        public ReadOnlyObservableCollection<IDatabaseExplorerNode> Children
        {
            get
            {
                return _readOnlyChildren ??
                       (_readOnlyChildren = new ReadOnlyObservableCollection<IDatabaseExplorerNode>(_children));
            }
        }

        /// <summary>
        /// The actions bound in IoC whose TargetNodeName is this node's Name, or empty (offered on every
        /// node), in OrderIndex order, each initialized with this node. Built on first read.
        /// </summary>
        public ReadOnlyObservableCollection<IDatabaseExplorerNodeAction> Actions
        {
            get
            {
                if (_actions == null)
                {
                    var actions = IoC.Default.GetAll<IDatabaseExplorerNodeAction>()
                        .Where(a => a.TargetNodeName == Name || string.IsNullOrEmpty(a.TargetNodeName))
                        .OrderBy(a => a.OrderIndex)
                        .ToList();
                    actions.ForEach(a => a.Initialize(this));
                    _actions = new ReadOnlyObservableCollection<IDatabaseExplorerNodeAction>(
                        new ObservableCollection<IDatabaseExplorerNodeAction>(actions));
                }
                return _actions;
            }
        }

        /// <summary>
        /// Creates the nodes bound in IoC whose ParentNodeName is this node's Name, with this node
        /// as their parent and the given object as their DataContext (which refreshes them).
        /// </summary>
        protected IEnumerable<IDatabaseExplorerNode> GetChildNodeCandidates(object dataContext)
        {
            var nodes = IoC.Default.GetAll<IDatabaseExplorerNode>().Where(n => n.ParentNodeName == Name).ToList();
            foreach (var node in nodes)
            {
                node.ParentNode = this;
                node.DataContext = dataContext;
            }
            return nodes;
        }

        /// <summary>
        /// Called by the nodes after they rebuilt their children; tells the tree to re-read the
        /// permissions.
        /// </summary>
        public virtual void Refresh()
        {
            RaisePropertyChanged("HasPermissions");
        }

        public void HandleKeyPressed(Key key)
        {
            var action = Actions.FirstOrDefault(a => a.IsTriggeredByKeys(key) && a.HasPermissions && a.CanExecute);
            if (action != null)
            {
                action.Execute();
            }
        }
    }
}
