namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// An action offered on the explorer nodes whose Name equals TargetNodeName.
    /// DatabaseExplorerNodeActionBase is the base class to use.
    /// </summary>
    public interface IDatabaseExplorerNodeAction
    {
        string DisplayName { get; }
        double OrderIndex { get; }
        string TargetNodeName { get; }
        IDatabaseExplorerNode Node { get; }
        bool HasPermissions { get; }
        string IconPath { get; }
        string CategoryDisplayName { get; }
        bool CanExecute { get; }
        event EventHandler CanExecuteChanged;

        /// <summary>
        /// Attaches the action to the node it acts on; called once, before anything else.
        /// </summary>
        void Initialize(IDatabaseExplorerNode node);
        void Execute();
        bool IsTriggeredByKeys(Key key);
    }
}
