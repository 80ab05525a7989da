using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Lormevex.Management.Manager.Common;
using Lormevex.Mananagement.Manager.ConnectionComponent;
using System.Data.Common;
using Ninject;

namespace Lormevex.Management.Manager {

    /// <summary>
    /// The ViewModel for the database explorer.
    /// </summary>
    class DatabaseExplorerVM : ViewModelBase {

        #region Fields

        /// <summary>
        /// Set by each constructor call, so it refers to the most recently created explorer view
        /// model, not necessarily the one on screen.
        /// </summary>
        public static DatabaseExplorerVM Default { get; private set; }

        /// <summary>
        /// Backing store for the tree's top level; only this class adds or removes items, the view
        /// sees it through TopNodes.
        /// </summary>
        SmartCollection<IDatabaseExplorerNode> _topNodes = new SmartCollection<IDatabaseExplorerNode>();
        IDatabaseExplorerNode _selectedNode = null;
        RelayCommand _registerDomainCommand;
        RelayCommand _unregisterDomainCommand;
        RelayCommand _refreshSelectedNodeCommand;
        RelayCommand _connectToSelectedDomainCommand;
        RelayCommand _disconnectFromSelectedDomainCommand;
        RelayCommand _editSelectedDomainCommand;
        RelayCommand _handleKeyInputCommand;

        #endregion

        #region RelayCommand

        #region Add

        /// <summary>
        /// Get the AddDomainCommand.
        /// </summary>
        public ICommand RegisterDomainCommand {
            get { return _registerDomainCommand; }
        }

        #endregion

        #region Remove

        /// <summary>
        /// Get the RemoveSelectedDomainCommand.
        /// </summary>
        public ICommand UnregisterSelectedDomainCommand {
            get { return _unregisterDomainCommand; }
        }

        #endregion

        #region Refresh

        /// <summary>
        /// Get the RefreshSelectedNodeCommand.
        /// </summary>
        public ICommand RefreshSelectedNodeCommand {
            get { return _refreshSelectedNodeCommand; }
        }

        #endregion

        #region Connect

        /// <summary>
        /// Get the ConnectSelectedDomainCommand.
        /// </summary>
        public ICommand ConnectToSelectedDomainCommand {
            get { return _connectToSelectedDomainCommand; }
        }

        #endregion

        #region Disconnect

        /// <summary>
        /// Get the DisconnectSelectedDomainCommand.
        /// </summary>
        public ICommand DisconnectFromSelectedDomainCommand {
            get { return _disconnectFromSelectedDomainCommand; }
        }

        #endregion

        #region Edit

        /// <summary>
        /// Get the EditSelectedDomainCommand.
        /// </summary>
        public ICommand EditSelectedDomainCommand {
            get { return _editSelectedDomainCommand; }
        }

        #endregion

        #region HandleKeyInput

        /// <summary>
        /// Get the TableNodeKeyInputCommand.
        /// </summary>
        public ICommand HandleKeyInputCommand {
            get { return _handleKeyInputCommand; }
        }

        #endregion


        #endregion


        #region Constructors

        /// <summary>
        /// Initialiser vores DatabaseExplorerVM.
        /// </summary>
        public DatabaseExplorerVM() : base() {
            // Store the instance.
            Default = this;

            #region Setup command actions

            #region Register

            _registerDomainCommand = new RelayCommand(RegisterNewDomain);

            #endregion

            #region Unregister

            Action commandAction = UnregisterSelectedDomain;
            // Unregister is only offered for domain nodes; child nodes such as tables or users
            // never enable it.
            Func<bool> canExecute = () => ((SelectedNode != null) && (SelectedNode is DomainDatabaseExplorerNode));

            _unregisterDomainCommand = new RelayCommand(commandAction, canExecute);

            #endregion

            #region Refresh

            commandAction = RefreshSelectedNode;
            canExecute = () => (SelectedNode != null);

            _refreshSelectedNodeCommand = new RelayCommand(commandAction, canExecute);

            #endregion

            #region Connect

            commandAction = ConnectToSelectedDomain;
            // Connect and Edit share the same guard: both need a domain node that is not
            // connected, so a live connection cannot be edited underneath itself.
            canExecute = () => ((SelectedNode != null) && (SelectedNode is DomainDatabaseExplorerNode) && (!((DomainDatabaseExplorerNode)SelectedNode).IsConnected));

            _connectToSelectedDomainCommand = new RelayCommand(commandAction, canExecute);

            #endregion

            #region Disconnect

            commandAction = DisconnectFromSelectedDomain;
            // Exact inverse of the connect guard, so at most one of Connect and Disconnect is
            // enabled for a given domain node.
            canExecute = () => ((SelectedNode != null) && (SelectedNode is DomainDatabaseExplorerNode) && (((DomainDatabaseExplorerNode)SelectedNode).IsConnected));

            _disconnectFromSelectedDomainCommand = new RelayCommand(commandAction, canExecute);

            #endregion

            #region Edit

            commandAction = EditSelectedDomain;
            canExecute = () => ((SelectedNode != null) && (SelectedNode is DomainDatabaseExplorerNode) && (!((DomainDatabaseExplorerNode)SelectedNode).IsConnected));

            _editSelectedDomainCommand = new RelayCommand(commandAction, canExecute);

            #endregion

            #region HandleKeyInput

            _handleKeyInputCommand = new RelayCommand(HandleKeyInput);

            #endregion

            // Refresh commands when property has changed.
            PropertyChangedEventHandler refreshCommandAction = (o, e) => {
                // CanExecute is only recomputed on selection change; a change in IsConnected alone
                // is not picked up here, which is why connect and disconnect refresh the two
                // commands themselves.
                if (e.PropertyName == "SelectedNode") {
                    _unregisterDomainCommand.RefreshCanExecute();
                    _refreshSelectedNodeCommand.RefreshCanExecute();
                    _connectToSelectedDomainCommand.RefreshCanExecute();
                    _disconnectFromSelectedDomainCommand.RefreshCanExecute();
                    _editSelectedDomainCommand.RefreshCanExecute();
                }
            };
            // Hooked before the domain list is loaded, so any selection raised during population
            // already refreshes the commands.
            this.PropertyChanged += refreshCommandAction;

            #endregion

            // Runs last so every command exists before nodes, and any selection they cause,
            // appear.
            PopulateRegisteredDomainList();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Get or set the selected node.
        /// </summary>
        public IDatabaseExplorerNode SelectedNode {
            get { return _selectedNode; }
            set {
                // Same-node assignment returns early, so no IsSelected toggling and no
                // PropertyChanged, and the commands are not re-evaluated.
                if (_selectedNode == value) return;
                if (_selectedNode != null) {
                    // Clears the flag on the old node first so the tree never shows two selected
                    // nodes at once.
                    _selectedNode.IsSelected = false;
                }
                _selectedNode = value;
                if (_selectedNode != null) {
                    _selectedNode.IsSelected = true;
                }
                // The name must stay "SelectedNode"; the constructor's handler compares against
                // this exact string.
                RaisePropertyChanged("SelectedNode");
            }
        }

        /// <summary>
        /// Get whether the nodes show their descriptions (the Database Explorer options page).
        /// </summary>
        public bool DisplayNodeDescription {
            get { return IoC.Default.Get<IDatabaseExplorerOptions>().DisplayNodeDescription; }
        }

        /// <summary>
        /// Get the top nodes.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<IDatabaseExplorerNode> TopNodes {
            // A new read-only wrapper on every get; it still tracks _topNodes changes, but two
            // gets are not the same object.
            get { return new System.Collections.ObjectModel.ReadOnlyObservableCollection<IDatabaseExplorerNode>(_topNodes); }
        }

        /// <summary>
        /// Initializer vores database explorer liste.
        /// </summary>
        void PopulateRegisteredDomainList() {
            // Henter vores liste af database forbindelser fra det sidste program kørsel.
            var domainList = IoC.Default.Get<IDomainListOptions>();

            // Get all domains and create explorer nodes.
            foreach (var domain in domainList.RegisteredDomains) {
                // Nodes are created in the order the stored domain list returns them, which is the
                // order shown in the tree.
                _topNodes.Add(
                    new DomainDatabaseExplorerNode(domain.Id, domain.Alias, domain.DomainConfig)
                    );
            }
        }

        #endregion

        #region Register domain

        /// <summary>
        /// Add a new domain to the registered domains list.
        /// </summary>
        public void RegisterNewDomain() {
            var connectionWindow = new ConnectionWindow();
            // Nothing is stored or added when the dialog is cancelled.
            if(connectionWindow.ShowDialogWindow(MainWindow.Default)) {
                // Save the domain info to our options.
                var domainList = IoC.Default.Get<IDomainListOptions>();
                // The stored entry is created first because the node needs the Id it assigns.
                var domainInfo = domainList.RegisterDomain(connectionWindow.ConnectionAlias, connectionWindow.DomainConfiguration);

                // Add the domain to our list.
                var node = new DomainDatabaseExplorerNode(domainInfo.Id, connectionWindow.ConnectionAlias, connectionWindow.DomainConfiguration);
                _topNodes.Add(node);
                // Selecting the new node is required: ConnectToSelectedDomain acts on
                // SelectedNode, not on a passed node.
                SelectedNode = node;

                // Connect to the domain.
                ConnectToSelectedDomain();
            }
        }

        /// <summary>
        /// Removes the currently selected domain.
        /// </summary>
        void UnregisterSelectedDomain() {
            // Make sure the selecte node is a domain node.
            if ((SelectedNode == null) || (!(SelectedNode is DomainDatabaseExplorerNode))) return;
            // Cast is safe because the guard above returned for anything that is not a domain
            // node.
            var domainNode = (DomainDatabaseExplorerNode)SelectedNode;

            // Check if we should remove the domain.
            if (MessageBox.Show(
                    String.Format("Do you want to unregister the domain  '{0}'?", domainNode.ConnectionAlias),
                    "Confirm unregistering the domain",
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question,
                    MessageBoxResult.No
                ) != MessageBoxResult.Yes) return;

            // Are we removing a registered domain?
            if (_topNodes.Contains(SelectedNode)) {
                // Remove the domain.
                var domainList = IoC.Default.Get<IDomainListOptions>();
                // Removed from the stored list before the tree, using the Id, not the alias, which
                // may be duplicated.
                domainList.UnregisterDomain(domainNode.Id);

                // Remove it from list of registered domains.
                _topNodes.Remove(SelectedNode);
            }

            // Deselect node.
            SelectedNode = null;
        }

        #endregion

        #region Refresh selected node

        /// <summary>
        /// Refresh the selected node.
        /// </summary>
        void RefreshSelectedNode() {
            // Make sure we have a selected node.
            if (SelectedNode == null) return;

            // Refresh the selected node.
            SelectedNode.Refresh();
        }

        #endregion

        #region Connect / Disconnect

        /// <summary>
        /// Connect to the selecte domain.
        /// </summary>
        void ConnectToSelectedDomain() {
            // Make sure we have a select node, and that it is a domain node.
            if ((SelectedNode == null) || (!(SelectedNode is DomainDatabaseExplorerNode))) return;
            // Same guard as the command's CanExecute, repeated because RegisterNewDomain calls
            // this directly, not through the command.
            var domainNode = (DomainDatabaseExplorerNode)SelectedNode;

            // Only ArgumentException and DbException are reported; any other exception from
            // Connect propagates to the caller.
            try {
                domainNode.Connect();
            }
            catch (ArgumentException err) {
                // The connection string is passed to the message window as detail text for the
                // error.
                new MessageWindow(err.Message, "Connection Error", domainNode.DomainConfig.DbConnectionString, false) {
                    Owner = MainWindow.Default
                }.ShowDialog();
            }
            catch (DbException err) {
                new MessageWindow(err.Message, "Connection Error", domainNode.DomainConfig.DbConnectionString, false) {
                    Owner = MainWindow.Default
                }.ShowDialog();
            }

            // Refreshed whether or not the connect succeeded, since IsConnected may or may not
            // have changed.
            _connectToSelectedDomainCommand.RefreshCanExecute();
            _disconnectFromSelectedDomainCommand.RefreshCanExecute();
        }

        /// <summary>
        /// Disconnect from the selected domain.
        /// </summary>
        void DisconnectFromSelectedDomain() {
            // Make sure we have a select node, and that it is a domain node.
            if ((SelectedNode == null) || (!(SelectedNode is DomainDatabaseExplorerNode))) return;
            var domainNode = (DomainDatabaseExplorerNode)SelectedNode;

            // No exception handling here, unlike connect.
            domainNode.Disconnect();

            // Needed because IsConnected changed but SelectedNode did not, so the PropertyChanged
            // handler will not fire.
            _connectToSelectedDomainCommand.RefreshCanExecute();
            _disconnectFromSelectedDomainCommand.RefreshCanExecute();

        }

        #endregion

        #region Edit Domain

        /// <summary>
        /// Edit the selected domain.
        /// </summary>
        void EditSelectedDomain() {
            // Make sure we have a selected node, and that it is a domain node.
            if ((SelectedNode == null) || (!(SelectedNode is DomainDatabaseExplorerNode))) return;
            var domainNode = (DomainDatabaseExplorerNode)SelectedNode;

            // Create the connection window for editing the connection.
            var connectionWindow = new ConnectionWindow() {
                ConnectionAlias = domainNode.ConnectionAlias,
                DomainConfiguration = domainNode.DomainConfig
            };

            // Show the editing window.
            if (connectionWindow.ShowDialogWindow(MainWindow.Default)) {
                // Update with new values.
                domainNode.ConnectionAlias = connectionWindow.ConnectionAlias;
                // The node is updated even if no stored entry is found below; then the change
                // lasts only for this session.
                domainNode.DomainConfig = connectionWindow.DomainConfiguration;

                var domainList = IoC.Default.Get<IDomainListOptions>();
                // GetDomain may return null, e.g. when the entry was removed from the stored list
                // by other means; the save is skipped then.
                var domainInfo = domainList.GetDomain(domainNode.Id);
                if (domainInfo != null) {
                    domainInfo.Alias = domainNode.ConnectionAlias;
                    domainInfo.DomainConfig = domainNode.DomainConfig;

                    // Persists the whole list, not just this entry.
                    domainList.SaveRegisteredDomains();
                }
            }
        }

        #endregion

        #region Handle key inpput

        /// <summary>
        /// Handle key input.
        /// </summary>
        void HandleKeyInput() {

        }

        #endregion

    }
}
