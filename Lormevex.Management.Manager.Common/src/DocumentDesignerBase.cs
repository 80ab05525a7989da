/*
 * Base for designer documents: it wires save and close commands, builds a shortened display name
 * and raises property-change notifications. The save command is enabled only while
 * HasUnsavedChanges is true, so derived classes that override HasUnsavedChanges call
 * RaiseHasUnsavedChangesModified after a change, and the constructor's own PropertyChanged handler
 * then refreshes that command. The close commands look up IShell from IoC.Default each time they
 * run and delegate to its DesignerContainer, passing this instance where the container needs to
 * know which designer is meant.
 */
namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using Lormevex.Core;
    using Ninject;

    /// <summary>
    /// Base class for all designers (windows) that are registered in IDesignersContainer.
    /// See IDesignersContainer for details.
    /// </summary>
    public abstract class DocumentDesignerBase : IDocumentDesigner, INotifyPropertyChanged
    {
        /// <summary>
        /// Half of the 24-character limit that BuildShortDisplayName applies; a longer name keeps
        /// this many characters at each end.
        /// </summary>
        public const int ShortDisplayNameMaxHalfLength = 12;
        private readonly RelayCommand _saveCommand;
        private readonly RelayCommand _closeCommand;
        private readonly RelayCommand _closeAllCommand;
        private readonly RelayCommand _closeAllButThisCommand;

        protected DocumentDesignerBase()
        {
            // Only the save command gets a predicate; the other three are built from their action
            // alone.
            _saveCommand = new RelayCommand(SaveChanges, () => HasUnsavedChanges);
            _closeCommand = new RelayCommand(Close);
            _closeAllCommand = new RelayCommand(CloseAll);
            _closeAllButThisCommand = new RelayCommand(CloseAllButThis);
            // Subscribed in the constructor, so this handler sees every notification, including
            // one raised through RaisePropertyChanged("HasUnsavedChanges").
            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "HasUnsavedChanges")
                {
                    _saveCommand.RefreshCanExecute();
                }
            };
        }

        #region Virtual and Abstract members + some default logic properties

        /// <summary>
        /// Gets the Guid which represents the type of the opened designer.
        /// </summary>
        public abstract Guid DesignerId { get; }
        public abstract Domain AttachedDomain { get; }
        public abstract string DisplayName { get; }
        /// <summary>
        /// Derived from DisplayName, so two designers with equal names share this value.
        /// </summary>
        public virtual int DocumentHashCode
        {
            get
            {
                return DisplayName.GetHashCode();
            }
        }

        public virtual string ShortDisplayName
        {
            get
            {
                return BuildShortDisplayName();
            }
        }

        private string BuildShortDisplayName()
        {
            // A null or empty DisplayName gives an empty short name.
            if (string.IsNullOrEmpty(DisplayName))
            {
                return string.Empty;
            }
            // Example: a 30-character name becomes its first 12 characters, "...", and its last
            // 12, which is 27 characters in all.
            if (DisplayName.Length <= 24)
            {
                return DisplayName;
            }
            return string.Format(
                "{0}...{1}",
                DisplayName.Substring(0, ShortDisplayNameMaxHalfLength),
                DisplayName.Substring(DisplayName.Length - ShortDisplayNameMaxHalfLength, ShortDisplayNameMaxHalfLength));
        }

        public abstract string IconPath { get; }
        /// <summary>
        /// With this default the save command stays disabled.
        /// </summary>
        public virtual bool HasUnsavedChanges
        {
            get { return false; }
        }

        /// <summary>
        /// Raises event that HasUnsavedChanges property has been modified.
        /// </summary>
        protected void RaiseHasUnsavedChangesModified()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("HasUnsavedChanges"));
            }
        }

        public abstract FrameworkElement DesignerUI { get; }

        /// <summary>
        /// Initialization phase.
        /// </summary>
        public abstract void Initialize();

        /// <summary>
        /// Called by the save command; the default does nothing.
        /// </summary>
        public virtual void SaveChanges()
        {
        }

        /// <summary>
        /// Allows to handle Key input. This method is called from IShell.HandlePreviewKeyDown.
        /// When no designers tab is focused the IShell.HandlePreviewKeyDown is called anyway.
        /// </summary>
        public virtual void HandleKeyInput(KeyEventArgs e)
        {
        }

        #endregion

        #region Commands
        /// <summary>
        /// Exposed as ICommand, so bindings can't reach RelayCommand members such as
        /// RefreshCanExecute.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand;
            }
        }
        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand;
            }
        }
        public ICommand CloseAllCommand
        {
            get
            {
                return _closeAllCommand;
            }
        }
        public ICommand CloseAllButThisCommand
        {
            get
            {
                return _closeAllButThisCommand;
            }
        }

        /// <summary>
        /// IShell is resolved on each call rather than kept, so the command reaches whatever shell
        /// IoC.Default returns at that time.
        /// </summary>
        private void Close()
        {
            IoC.Default.Get<IShell>().DesignerContainer.CloseDesigner(this);
        }

        private void CloseAll()
        {
            IoC.Default.Get<IShell>().DesignerContainer.CloseAllDesigners();
        }

        private void CloseAllButThis()
        {
            IoC.Default.Get<IShell>().DesignerContainer.CloseAllButThisDesigner(this);
        }
        #endregion Commands

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event which indicates that the specified property has changed.
        /// </summary>
        /// <param name="propertyName">The name of the property. Cannot be null.</param>
        /// <exception cref="ArgumentNullException">
        ///     When <paramref name="propertyName"/> is null.
        /// </exception>
        protected void RaisePropertyChanged(string propertyName)
        {
            // Checked before the subscriber test, so a null name throws even when nothing listens.
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion // INotifyPropertyChanged Members
    }
}
