using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Lormevex.Management.Manager.Common.Interfaces;
using Ninject;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Represents the top node of a registered domain; its DataContext is the Domain while
    /// connected and null otherwise.
    /// </summary>
    internal class DomainDatabaseExplorerNode : DatabaseExplorerNodeBase
    {
        /// <summary>
        /// The category of the domain property pages.
        /// </summary>
        public static readonly Guid DomainCategoryId = new Guid("9E3B0F4C-6B1D-4C52-A0E7-2D5F8C1A7B34");

        private string _connectionAlias;

        public DomainDatabaseExplorerNode(Guid id, string connectionAlias, DomainConfiguration domainConfig)
        {
            Id = id;
            _connectionAlias = connectionAlias;
            DomainConfig = domainConfig;
        }

        /// <summary>
        /// Gets the id of the domain in the registered domain list.
        /// </summary>
        public Guid Id { get; private set; }

        public string ConnectionAlias
        {
            get { return _connectionAlias; }
            set
            {
                _connectionAlias = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Gets or sets the stored configuration the node connects with.
        /// </summary>
        public DomainConfiguration DomainConfig { get; set; }

        private Domain CurrentDomain
        {
            get { return (DataContext as Domain); }
        }

        public bool IsConnected
        {
            get { return (CurrentDomain != null); }
        }

        /// <summary>
        /// Gets whether the current connection was made with the credentials stored in DomainConfig
        /// rather than with those typed into the user credentials window.
        /// </summary>
        public bool ConnectionUsesDefaultCredentials { get; private set; }

        /// <summary>
        /// Gets or sets whether the next Connect asks for the user credentials even when
        /// DomainConfig holds them.
        /// </summary>
        public bool AskForUserCredentialsNextTime { get; set; }

        public override string Name
        {
            get { return "Domain"; }
        }

        public override string DisplayName
        {
            get { return ConnectionAlias; }
        }

        public override string FullDescription
        {
            get
            {
                if (CurrentDomain == null)
                    return String.Empty;

                return ErrorHandler.TryExecuteDbAction(() => CurrentDomain.CurrentUser.Name, CurrentDomain);
            }
        }

        /// <summary>
        /// The domain node is a top node: the explorer creates it from the registered domains.
        /// </summary>
        public override string ParentNodeName
        {
            get { return null; }
        }

        public override string IconPath
        {
            get { return "/Images/database.png"; }
        }

        public override Guid? ObjectCategoryId
        {
            get { return DomainCategoryId; }
        }

        /// <summary>
        /// Connects to the domain; the user credentials window is asked when DomainConfig holds no
        /// user name or when AskForUserCredentialsNextTime is set. Connection errors are thrown.
        /// </summary>
        public void Connect()
        {
            if (IsConnected)
                return;

            var domainConfig = DomainConfig;
            var builder = DomainConfig.GetConnectionStringBuilder();
            var useDefaultCredentials = !AskForUserCredentialsNextTime && (builder == null || !String.IsNullOrEmpty(builder.UserName));

            if (!useDefaultCredentials)
            {
                var credentialsWindow = IoC.Default.Get<IUserCredentialsWindow>();
                credentialsWindow.DomainConfig = DomainConfig;

                if (!credentialsWindow.ShowDialogWindow(IoC.Default.Get<IShell>().OwnerForDialogWindows))
                    return;

                domainConfig = credentialsWindow.DomainConfig;
            }

            // Setting the DataContext refreshes the node, which loads its child nodes.
            DataContext = Domain.Build(domainConfig);
            ConnectionUsesDefaultCredentials = useDefaultCredentials;
            AskForUserCredentialsNextTime = false;
            IsExpanded = true;
        }

        public void Disconnect()
        {
            DataContext = null;
        }

        /// <summary>
        /// Refreshes the node: the domain drops its cached objects and the child nodes are rebuilt.
        /// </summary>
        public override void Refresh()
        {
            RaisePropertyChanged("DisplayName");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("ToolTip");

            ChildrenInternal.Clear();

            if (CurrentDomain != null)
            {
                CurrentDomain.Refresh();

                foreach (var childNode in GetChildNodeCandidates(CurrentDomain))
                    ChildrenInternal.Add(childNode);
            }

            base.Refresh();
        }
    }
}
