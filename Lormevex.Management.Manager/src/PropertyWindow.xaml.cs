using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager
{
    /// <summary>
    /// Shows property window pages as tabs; OK closes it with DialogResult true.
    /// </summary>
    internal partial class PropertyWindow : Window
    {
        public PropertyWindow(string objectName, IEnumerable<IPropertyWindowPage> pages)
        {
            InitializeComponent();

            Title = objectName + " Properties";
            // The pages are elements themselves, so the tabs get stand-ins: an element cannot be
            // both a tab's header item and its content.
            tcPages.ItemsSource = pages.Select(p => new { p.PageHeader, p.UI, p.MinPagePageWidth, p.MinPageHeight }).ToList();
            tcPages.SelectedIndex = 0;
        }

        private void Save(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
