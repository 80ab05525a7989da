/*
 * Defines a toolbar button, also bound to Ctrl+Shift+S, that saves every document designer with
 * unsaved changes. The icon Image is created lazily and shared by Content and CanExecute, so
 * CanExecute can dim the very image the toolbar shows. Initialize wires the shortcut and requests
 * a CanExecute re-check whenever the shell's current designer changes.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    internal class SaveAllDocumentDesignersButton : ToolbarButtonBase
    {
        /// <summary>
        /// Created on first use by either Content or CanExecute. Both must see the same instance
        /// for an opacity change to show on screen.
        /// </summary>
        private Image _buttonIcon;

        public override string Tooltip
        {
            get { return "Saves changes in all document designers (Ctrl+Shift+S)"; }
        }

        public override double OrderIndex
        {
            get { return 2; }
        }

        private Image CreateIcon()
        {
            return new Image
                       {
                           Width = 16,
                           Height = 16,
                           Margin = new System.Windows.Thickness(1),
                           Source = new BitmapImage(new Uri("/Images/save_all.png", UriKind.Relative))
                       };
        }

        public override System.Windows.FrameworkElement Content
        {
            get { return _buttonIcon ?? (_buttonIcon = CreateIcon()); }
        }

        public override void Initialize()
        {
            IoC.Default.Get<IShell>().AddKeyBinding(new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift),
                new RelayCommand(Execute, () => CanExecute));

            // Only a switch of current designer triggers a re-check. That is enough because
            // CanExecute depends solely on whether a current designer exists.
            IoC.Default.Get<IShell>().DesignerContainer.CurrentDesignerChanged += (o, e) => RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Besides returning the state, this sets the icon opacity: 1 when a designer is current,
        /// 0.3 when none is. Reading it therefore updates the button's look.
        /// </summary>
        public override bool CanExecute
        {
            get
            {
                var currentDesigner = IoC.Default.Get<IShell>().DesignerContainer.CurrentDesigner;
                var canExecute = currentDesigner != null;

                if (_buttonIcon == null)
                    _buttonIcon = CreateIcon();
                _buttonIcon.Opacity = canExecute ? 1 : 0.3;

                return canExecute;
            }
        }

        public override void Execute()
        {
            // Every designer in the container is visited, not just the current one, even though
            // the enabled state only needs some designer to be current.
            foreach (var designer in IoC.Default.Get<IShell>().DesignerContainer.Designers)
            {
                // Only designers with unsaved changes are saved: a table designer with no
                // current column has nothing to save and would throw.
                if (designer.HasUnsavedChanges)
                    designer.SaveChanges();
            }
        }
    }
}
