namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Input;

    /// <summary>
    /// A node of the database explorer tree. Nodes are bound in IoC; a node is placed under every
    /// node whose Name equals its ParentNodeName. DatabaseExplorerNodeBase is the base class to use.
    /// </summary>
    public interface IDatabaseExplorerNode : INotifyPropertyChanged
    {
        /// <summary>
        /// The kind of node; children and actions find their parent node by it.
        /// </summary>
        string Name { get; }
        string DisplayName { get; }
        string FullDescription { get; }
        string Description { get; }
        string ToolTip { get; }
        string ParentNodeName { get; }
        string IconPath { get; }
        bool HasPermissions { get; }

        /// <summary>
        /// The property window pages with this category id are shown for the node; null when it
        /// has none.
        /// </summary>
        Guid? ObjectCategoryId { get; }

        /// <summary>
        /// The object the node shows (a Domain, Table, Role, ...).
        /// </summary>
        object DataContext { get; set; }
        event EventHandler DataContextChanged;
        IDatabaseExplorerNode ParentNode { get; set; }
        bool IsExpanded { get; set; }
        bool IsSelected { get; set; }
        ReadOnlyObservableCollection<IDatabaseExplorerNode> Children { get; }
        ReadOnlyObservableCollection<IDatabaseExplorerNodeAction> Actions { get; }

        /// <summary>
        /// Re-reads the DataContext and rebuilds the children.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Runs the first permitted, enabled action that the key triggers.
        /// </summary>
        void HandleKeyPressed(Key key);
    }
}
