/*
 * Builds the main menu tree from every IMainMenuItem bound in IoC. Each item is wrapped in a
 * MainMenuItemVM that carries its command, icon and child entries. Items whose ParentMenuName is
 * null become top-level entries, and each other item goes under the item whose Name matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager
{
    internal class MainMenuVM : ViewModelBase
    {
        private readonly List<MainMenuItemVM> _menuItems;

        public MainMenuVM()
        {
            // Each bound item initializes once (key bindings and the like), then the items are
            // placed under their parents by ParentMenuName, in OrderIndex order.
            var items = IoC.Default.GetAll<IMainMenuItem>().ToList();
            items.ForEach(i => i.Initialize());
            _menuItems = BuildMenuItems(items, null);
        }

        private static List<MainMenuItemVM> BuildMenuItems(List<IMainMenuItem> items, string parentMenuName)
        {
            // Each level rescans the full list. For example, with File (parent null) and Exit
            // (parent File), the first call yields File, and BuildMenuItems(items, "File") yields
            // Exit. An item whose ParentMenuName matches no item reached from the top is left out
            // of the menu.
            return items.Where(i => i.ParentMenuName == parentMenuName)
                .OrderBy(i => i.OrderIndex)
                .Select(i => new MainMenuItemVM(i, BuildMenuItems(items, i.Name)))
                .ToList();
        }

        #region Public: Properties

        public IEnumerable<MainMenuItemVM> MenuItems
        {
            get { return _menuItems; }
        }

        #endregion
    }

    /// <summary>
    /// One entry of the main menu: the item, its command and its child entries.
    /// </summary>
    internal class MainMenuItemVM
    {
        public MainMenuItemVM(IMainMenuItem item, List<MainMenuItemVM> children)
        {
            Item = item;
            Children = children;

            // Items without a command keep a null Command. The RelayCommand reads item.CanExecute
            // on demand, and the item's CanExecuteChanged makes it query again.
            if (item.HasCommand)
            {
                var command = new RelayCommand(item.Execute, () => item.CanExecute);
                item.CanExecuteChanged += (o, e) => command.RefreshCanExecute();
                Command = command;
            }

            // IconPath may be relative or absolute; if it is empty or null, there is no icon. The
            // image is always 16 by 16.
            if (!string.IsNullOrEmpty(item.IconPath))
                Icon = new Image { Width = 16, Height = 16, Source = new BitmapImage(new Uri(item.IconPath, UriKind.RelativeOrAbsolute)) };
        }

        public IMainMenuItem Item { get; private set; }

        public List<MainMenuItemVM> Children { get; private set; }

        public ICommand Command { get; private set; }

        public Image Icon { get; private set; }
    }
}
