/*
 * Options page titled "Query Designer" that loads the font size and family from the shared query
 * designer options into its controls and writes them back on save, filling the family list with
 * the system's installed fonts.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Lormevex.Management.Manager.Common;
using Ninject;

namespace Lormevex.Management.Manager.UserModule
{
    /// <summary>
    /// Interaction logic for QueryDesignerOptionsPage.xaml
    /// </summary>
    internal partial class QueryDesignerOptionsPage : UserControl, IOptionsPage
    {
        public QueryDesignerOptionsPage()
        {
            InitializeComponent();
        }

        #region IOptionsPage Members

        public string DisplayName
        {
            get { return "Query Designer"; }
        }

        public int OrderIndex
        {
            get { return 10; }
        }

        public FrameworkElement UI
        {
            get { return this; }
        }

        public void InitializePage()
        {
            var options = IoC.Default.Get<IQueryDesignerOptions>();
            tbFontSize.Value = options.FontSize;
            cbFontFamily.Text = options.FontFamily;
            // Cleared first so calling InitializePage again doesn't duplicate the font list.
            cbFontFamily.Items.Clear();
            foreach (var fontFamily in Fonts.SystemFontFamilies)
            {
                cbFontFamily.Items.Add(fontFamily);
            }
        }

        public void Save()
        {
            var options = IoC.Default.Get<IQueryDesignerOptions>();
            // An empty size box leaves the stored size unchanged.
            if (tbFontSize.Value.HasValue)
            {
                options.FontSize = tbFontSize.Value.Value;
            }
            // Whitespace-only text is skipped too, because after trimming it would be empty and
            // the FontFamily setter throws on empty values.
            if (!String.IsNullOrWhiteSpace(cbFontFamily.Text))
            {
                options.FontFamily = cbFontFamily.Text.Trim();                
            }
        }

        #endregion
    }
}
