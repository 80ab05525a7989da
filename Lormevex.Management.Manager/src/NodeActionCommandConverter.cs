using System;
using System.Globalization;
using System.Windows.Data;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Turns an explorer node action into the command of its context menu item, enabled while the
    /// action's CanExecute is true.
    /// </summary>
    internal class NodeActionCommandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var action = value as IDatabaseExplorerNodeAction;
            if (action == null)
                return null;

            var command = new RelayCommand(action.Execute, () => action.CanExecute);
            action.CanExecuteChanged += (o, e) => command.RefreshCanExecute();
            return command;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
