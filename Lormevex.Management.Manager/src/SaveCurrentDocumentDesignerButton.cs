/*
 * Defines a toolbar button, also bound to Ctrl+S, that saves the current document designer. It is
 * enabled only while a current designer exists and has unsaved changes. To track this, it listens
 * both for switches of current designer and for HasUnsavedChanges notifications from the designer
 * held in _currentDesigner. CanExecute also dims the lazily created icon that Content shows.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    internal class SaveCurrentDocumentDesignerButton : ToolbarButtonBase
    {
        /// <summary>
        /// Holds the designer whose PropertyChanged event this button is attached to, so the
        /// handler can be detached from that same object on the next switch.
        /// </summary>
        private IDocumentDesigner _currentDesigner;
        /// <summary>
        /// Shared by Content and CanExecute so that opacity changes reach the displayed image.
        /// </summary>
        private Image _buttonIcon;

        public override string Tooltip
        {
            get { return "Save changes in the current document designer (Ctrl+S)"; }
        }

        public override double OrderIndex
        {
            get { return 1; }
        }

        private Image CreateIcon()
        {
            return new Image
                       {
                           Width = 16,
                           Height = 16,
                           Margin = new System.Windows.Thickness(1),
                           Source = new BitmapImage(new Uri("/Images/save.png", UriKind.Relative))
                       };
        }

        public override System.Windows.FrameworkElement Content
        {
            get { return _buttonIcon ?? (_buttonIcon = CreateIcon()); }
        }

        public override void Initialize()
        {
            // keyboard shortcut
            IoC.Default.Get<IShell>().AddKeyBinding(new KeyGesture(Key.S, ModifierKeys.Control),
                new RelayCommand(Execute, () => CanExecute));

            // Captures the designer current at start-up so the first switch has a previous value
            // to detach from.
            _currentDesigner = IoC.Default.Get<IShell>().DesignerContainer.CurrentDesigner;
            // subscribe to HasUnsavedChanges-changes when switching the current designer
            IoC.Default.Get<IShell>().DesignerContainer.CurrentDesignerChanged += (o, e) =>
            {
                // unsubscribe from the old designer, if any
                if (_currentDesigner != null)
                    _currentDesigner.PropertyChanged -= HandleHasUnsavedChangesInCurrentDesigner;

                // Reassignment happens only after detaching from the old designer. Doing it first
                // would lose the reference and leave the old designer still triggering re-checks.
                _currentDesigner = IoC.Default.Get<IShell>().DesignerContainer.CurrentDesigner;
                // Re-check at once, since the new designer may already have unsaved changes or
                // there may be no designer at all.
                RaiseCanExecuteChanged();

                // subscribe to the new designer, if any
                if (_currentDesigner != null)
                    _currentDesigner.PropertyChanged += HandleHasUnsavedChangesInCurrentDesigner;
            };
        }

        /// <summary>
        /// Only HasUnsavedChanges matters. Notifications for other properties, or with a null or
        /// empty name, are ignored.
        /// </summary>
        private void HandleHasUnsavedChangesInCurrentDesigner(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasUnsavedChanges")
                RaiseCanExecuteChanged();
        }

        public override bool CanExecute
        {
            get
            {
                var currentDesigner = IoC.Default.Get<IShell>().DesignerContainer.CurrentDesigner;
                // Example: a designer open with no edits gives false and an icon at opacity 0.3.
                // After an edit raises HasUnsavedChanges, the value becomes true and the opacity
                // 1.
                var canExecute = currentDesigner != null && currentDesigner.HasUnsavedChanges;

                if (_buttonIcon == null)
                    _buttonIcon = CreateIcon();
                _buttonIcon.Opacity = canExecute ? 1 : 0.3;

                return canExecute;
            }
        }

        public override void Execute()
        {
            var currentDesigner = IoC.Default.Get<IShell>().DesignerContainer.CurrentDesigner;
            // The CanExecute test is repeated so that a call while the command is disabled does
            // nothing.
            if (currentDesigner == null || !currentDesigner.HasUnsavedChanges)
                return;

            currentDesigner.SaveChanges();
        }
    }
}
