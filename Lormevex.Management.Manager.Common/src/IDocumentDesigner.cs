namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using Lormevex.Core;

    /// <summary>
    /// A document shown as a tab in the shell's IDesignerContainer. DocumentDesignerBase is the
    /// base class to use.
    /// </summary>
    public interface IDocumentDesigner : INotifyPropertyChanged
    {
        /// <summary>
        /// Identifies the kind of designer.
        /// </summary>
        Guid DesignerId { get; }
        Domain AttachedDomain { get; }
        string DisplayName { get; }
        string ShortDisplayName { get; }

        /// <summary>
        /// Designers with equal hash codes show the same document, so the container opens it once.
        /// </summary>
        int DocumentHashCode { get; }
        string IconPath { get; }
        bool HasUnsavedChanges { get; }
        FrameworkElement DesignerUI { get; }

        void Initialize();
        void SaveChanges();
        void HandleKeyInput(KeyEventArgs e);

        ICommand SaveCommand { get; }
        ICommand CloseCommand { get; }
        ICommand CloseAllCommand { get; }
        ICommand CloseAllButThisCommand { get; }
    }
}
