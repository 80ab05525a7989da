/*
 * Wraps a query editor control and its view model as a designer document attached to one domain.
 * Unsaved-changes and script-file-name notifications from the view model are re-raised as the
 * designer's own change events, while saving and key input are delegated to the view model. Each
 * instance takes a sequence number from a shared static counter to title unsaved scripts.
 */
using System;
using System.Windows;
using Lormevex.Management.Manager.Common;
using Lormevex.Core;

namespace Lormevex.Management.Manager.UserModule
{
    internal class QueryDesigner : DocumentDesignerBase
    {
        /// <summary>
        /// Shared by all designers: the next number to hand out, incremented only after a
        /// construction gets past its argument checks.
        /// </summary>
        private static int _scriptIndex = 1;

        private readonly QueryDesignerUI _designerUI;

        public Domain Domain { get; private set; }
        public readonly Guid DesignerIdValue = new Guid("e218d9fa-fb02-4a0d-93f2-741816655b30");

        /// <summary>
        /// Field initializers run before the constructor body, so this captures the counter before
        /// its increment: the first designer gets 1, the second 2.
        /// </summary>
        private readonly int _currentScriptIndex = _scriptIndex;

        public QueryDesigner(Domain domain, string domainDisplayName, string initialScript = "")
        {
            if (domain == null) throw new ArgumentNullException("domain");
            if (domainDisplayName == null) throw new System.ArgumentNullException("domainDisplayName");
            if (initialScript == null) throw new System.ArgumentNullException("initialScript");

            Domain = domain;
            _designerUI = new QueryDesignerUI(domain, domainDisplayName, initialScript);
            _designerUI.ViewModel.HasUnsavedChangesChanged += (o, e) => RaiseHasUnsavedChangesModified();
            // A file name change alters DisplayName and ShortDisplayName, so both are announced.
            _designerUI.ViewModel.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "ScriptFileName")
                {
                    RaisePropertyChanged("DisplayName");
                    RaisePropertyChanged("ShortDisplayName");
                }
            };
            _scriptIndex++;
        }

        public override Guid DesignerId
        {
            get { return DesignerIdValue; }
        }

        public override Domain AttachedDomain
        {
            get { return Domain; }
        }

        public override string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(_designerUI.ViewModel.ScriptFileName))
                {
                    // Example: the third designer constructed, with no file yet, shows "<Unsaved
                    // script 3>".
                    return string.Format("<Unsaved script {0}>", _currentScriptIndex);
                }
                return _designerUI.ViewModel.ScriptFileName;
            }
        }

        public override int DocumentHashCode
        {
            get
            {
                // Saved scripts hash by file name, so two designers on the same file share a hash;
                // unsaved ones hash by their numbered title.
                if (!string.IsNullOrEmpty(_designerUI.ViewModel.ScriptFileName))
                {
                    return _designerUI.ViewModel.ScriptFileName.GetHashCode();
                }
                return DisplayName.GetHashCode();
            }
        }

        public override FrameworkElement DesignerUI
        {
            get { return _designerUI; }
        }

        public override string IconPath
        {
            get { return "pack://application:,,,/Lormevex.Management.Manager.UserModule;component/Images/script.png"; }
        }

        public override bool HasUnsavedChanges
        {
            get { return _designerUI.ViewModel.HasUnsavedChanges; }
        }

        public override void SaveChanges()
        {
            _designerUI.ViewModel.SaveChanges();
        }

        public override void Initialize()
        {}

        public override void HandleKeyInput(System.Windows.Input.KeyEventArgs e)
        {
            _designerUI.ViewModel.HandleKeyInput(e);
        }
    }
}
