/*
 * Shows the rows of an executed SqlScript in a read-only WPF DataGrid and exposes that grid, the
 * script text and a row-count summary for binding. The constructor configures the columns from the
 * script's column infos and then adds the script's rows as items. Grid column 0 is a row index
 * bound to RowIndex, and each result column binds to ColumnDisplayValues by position. Copying,
 * GUID copying, saving to a file and CSV export run from per-cell context menus or Ctrl+C. All of
 * them read values through the rows' GetColumnValue, not through the displayed cell text.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Lormevex.Management.Manager.Common;
using System.Windows.Controls.Primitives;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DataGridTextColumn = System.Windows.Controls.DataGridTextColumn;
using DataGridSelectionMode = System.Windows.Controls.DataGridSelectionMode;
using DataGridSelectionUnit = System.Windows.Controls.DataGridSelectionUnit;
using DataGridGridLinesVisibility = System.Windows.Controls.DataGridGridLinesVisibility;
using DataGridColumnHeader = System.Windows.Controls.Primitives.DataGridColumnHeader;

namespace Lormevex.Management.Manager.UserModule
{
    internal class SelectResultPanelVM : ViewModelBase
    {
        private readonly SqlScript _sqlScript;
        /// <summary>
        /// One grid is created per view model and filled once in the constructor; the DataGrid
        /// property hands this same instance to the view.
        /// </summary>
        private readonly DataGrid _dataGrid = new DataGrid();

        public SelectResultPanelVM(SqlScript sqlScript)
        {
            if (sqlScript == null)
                throw new ArgumentNullException("sqlScript");

            // The script must be stored before the two setup calls, because both read _sqlScript.
            _sqlScript = sqlScript;
            ConfigureDataGrid();
            PopulateDataGrid();
        }

        private void ConfigureDataGrid()
        {
            _dataGrid.Name = "dgSelectResults";
            _dataGrid.IsReadOnly = true;
            // Single selection with cell units means CurrentCell names exactly one value, which
            // every copy and save action reads.
            _dataGrid.SelectionMode = DataGridSelectionMode.Single;
            _dataGrid.SelectionUnit = DataGridSelectionUnit.Cell;
            _dataGrid.BorderThickness = new Thickness(0);
            // Columns are built by hand from ColumnInfos; auto-generation would add columns for
            // the row objects' public properties instead.
            _dataGrid.AutoGenerateColumns = false;
            _dataGrid.CanUserSortColumns = false;
            _dataGrid.CanUserResizeRows = false;
            _dataGrid.CanUserDeleteRows = false;
            _dataGrid.CanUserAddRows = false;
            // Virtualization creates containers only for the visible rows and columns, which keeps
            // large result sets responsive.
            _dataGrid.EnableRowVirtualization = true;
            _dataGrid.EnableColumnVirtualization = true;
            _dataGrid.GridLinesVisibility = DataGridGridLinesVisibility.Vertical;
            // Alternation of 2 with a grey alternate background stripes every other row.
            _dataGrid.AlternationCount = 2;
            _dataGrid.AlternatingRowBackground = new SolidColorBrush(Colors.LightGray);
            _dataGrid.VerticalGridLinesBrush = new SolidColorBrush(Colors.Gray);
            // Freezes the leading "#" row-index column so it stays visible while scrolling
            // horizontally.
            _dataGrid.FrozenColumnCount = 1;
            // One shared header style centres every header, including "#".
            var centerStyle = new Style() { TargetType = typeof(DataGridColumnHeader) };
            centerStyle.Setters.Add(new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            var rowIndexColumn = new DataGridTextColumn()
            {
                Header = "#",
                Binding = new Binding("RowIndex"),
                HeaderStyle = centerStyle
            };
            // Column 0 is the row index, so grid column i maps to data value i - 1 throughout this
            // class.
            _dataGrid.Columns.Add(rowIndexColumn);
            // Counts result columns from 0, one less than their grid position. For example, the
            // third result column binds ColumnDisplayValues[2] and sits at grid index 3.
            var columnIndex = 0;
            foreach (var columnInfo in _sqlScript.ColumnInfos)
            {
                var gridTextColumn = new DataGridTextColumn()
                {
                    Header = columnInfo.ColumnName,
                    Binding = new Binding(string.Format("ColumnDisplayValues[{0}]", columnIndex)),
                    HeaderStyle = centerStyle
                };
                var contextMenu = CreateColumnContextMenu(columnInfo);
                if (contextMenu != null)
                {
                    // The menu is attached through a cell style so right-clicking any cell in this
                    // column shows it; its actions then work on the grid's CurrentCell.
                    var style = new Style(typeof(DataGridCell));
                    style.Setters.Add(new Setter(FrameworkElement.ContextMenuProperty, contextMenu));
                    gridTextColumn.CellStyle = style;
                }
                _dataGrid.Columns.Add(gridTextColumn);
                columnIndex++;
            }
            // Ctrl+C is intercepted and marked handled so the grid's own copy does not also run;
            // only the current cell's value is copied.
            _dataGrid.PreviewKeyDown += (o, e) =>
                                            {
                                                // Only the Control bit is tested, so Ctrl+Shift+C
                                                // also takes this path.
                                                if (e.Key == Key.C &&
                                                    (e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                                                {
                                                    CopyCurrentValue();
                                                    e.Handled = true;
                                                }
                                            };
        }

        private ContextMenu CreateColumnContextMenu(ColumnInfo columnInfo)
        {
            // Every result column gets "Copy Cell Value" and the CSV export entry; binary columns
            // get two more items in between.
            var contextMenu = new ContextMenu();
            var copyCellValueMenuItem = new MenuItem
            {
                Header = "Copy Cell Value"
            };
            copyCellValueMenuItem.Click += (o, e) => CopyCurrentValue();
            contextMenu.Items.Add(copyCellValueMenuItem);
            // Only binary columns get the GUID and save-to-file entries, because both convert the
            // cell text back to bytes.
            if (columnInfo.ColumnType == typeof (byte[]))
            {
                var copyCellValueAsGuidMenuItem = new MenuItem
                {
                    Header = "Copy Cell Value As GUID"
                };
                copyCellValueAsGuidMenuItem.Click += (o, e) => CopyCurrentValueAsGuid();
                contextMenu.Items.Add(copyCellValueAsGuidMenuItem);

                var saveCellValueToFileMenuItem = new MenuItem
                {
                    Header = "Save Cell Value To File..."
                };
                saveCellValueToFileMenuItem.Click += (o, e) => SaveCurrentValueToFile();
                contextMenu.Items.Add(saveCellValueToFileMenuItem);
            }

            // The separator sets the table-wide export apart from the per-cell actions; the export
            // ignores which cell was clicked.
            contextMenu.Items.Add(new Separator());
            var exportResultMenuItem = new MenuItem
            {
                Header = "Export Table To CSV..."
            };
            exportResultMenuItem.Click += (o, e) => ExportResultsAsCsv();
            contextMenu.Items.Add(exportResultMenuItem);
            return contextMenu;
        }

        private void CopyCurrentValue()
        {
            var cellInfo = _dataGrid.CurrentCell;
            var dataGridRow = cellInfo.Item as TableDataRow;
            // The position in the grid's Columns collection is converted to a data index below by
            // subtracting one. For example, grid index 2 reads value 1.
            var columnIndex = _dataGrid.Columns.IndexOf(_dataGrid.CurrentCell.Column);
            // The bounds skip the row-index column "#" (index 0), which has no value to copy;
            // Ctrl+C there would hand Clipboard.SetText a null.
            if (dataGridRow != null && columnIndex > 0 && columnIndex < dataGridRow.ColumnDisplayValues.Count + 1)
            {
                Clipboard.SetText(dataGridRow.GetColumnValue(columnIndex - 1));
            }
        }

        private void CopyCurrentValueAsGuid()
        {
            var cellInfo = _dataGrid.CurrentCell;
            var dataGridRow = cellInfo.Item as TableDataRow;
            var columnIndex = _dataGrid.Columns.IndexOf(_dataGrid.CurrentCell.Column);
            if (dataGridRow != null && columnIndex >= 0 && columnIndex < dataGridRow.ColumnDisplayValues.Count + 1)
            {
                // GetColumnValue returns the same text form that "Copy Cell Value" puts on the
                // clipboard, so "NULL" is compared as text here.
                var value = dataGridRow.GetColumnValue(columnIndex - 1);
                // The text "NULL" marks a database null; it is copied as empty text rather than
                // parsed.
                if (value != "NULL")
                {
                    // The cell text is converted back to bytes; a 16-byte result is then copied in
                    // Guid's standard hyphenated form.
                    var byteArray = StringConverters.StringToByteArray(value);
                    // Only a 16-byte value forms a GUID; any other length copies empty text.
                    Clipboard.SetText(byteArray.Length == 16 ? new Guid(byteArray).ToString() : string.Empty);
                }
                else
                {
                    Clipboard.SetText(string.Empty);
                }
            }
        }


        private void SaveCurrentValueToFile()
        {
            var cellInfo = _dataGrid.CurrentCell;
            var dataGridRow = cellInfo.Item as TableDataRow;
            var columnIndex = _dataGrid.Columns.IndexOf(_dataGrid.CurrentCell.Column);
            if (dataGridRow != null && columnIndex >= 0 && columnIndex < dataGridRow.ColumnDisplayValues.Count + 1)
            {
                // The same index mapping as in the copy actions turns grid index 1 into value 0.
                var value = dataGridRow.GetColumnValue(columnIndex - 1);
                // Null cells have no bytes, so no dialog is shown and nothing is written.
                if (value != "NULL")
                {
                    // The bytes are parsed before the dialog opens, so the dialog only appears for
                    // a non-null value.
                    var byteArray = StringConverters.StringToByteArray(value);
                    // No extension is added, so the file is written exactly under the name the
                    // user typed.
                    var dlg = new Microsoft.Win32.SaveFileDialog
                    {
                        AddExtension = false,
                        CheckPathExists = true,
                        OverwritePrompt = true,
                        ValidateNames = true,
                        Filter = "All Files|*.*"
                    };
                    var result = dlg.ShowDialog();
                    // ShowDialog returns a nullable bool, and only an explicit true (the user
                    // confirmed) goes on to write the file.
                    if (result == true)
                    {
                        // Write failures go through the shared file error handler instead of
                        // propagating.
                        ErrorHandler.TryExecuteFileAction(() => File.WriteAllBytes(dlg.FileName, byteArray));
                    }
                }
            }
        }

        private void ExportResultsAsCsv()
        {
            // AddExtension with the CSV default extension gives a typed name without an extension
            // a .csv suffix; the CSV filter is listed first.
            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                AddExtension = true,
                CheckPathExists = true,
                DefaultExt = "*.csv",
                OverwritePrompt = true,
                ValidateNames = true,
                Filter = "CSV Files|*.csv|All Files|*.*",
                FilterIndex = 0
            };
            var result = dlg.ShowDialog();
            if (result == true)
            {
                // The header names follow ColumnInfos order, which is the same order as the grid's
                // result columns.
                var columns = _sqlScript.ColumnInfos.Select(i => i.ColumnName);
                // The row count is read once here, and the exporter's callback indexes rows from 0
                // up to this count.
                var rowCount = _sqlScript.Rows.Count;
                // The exporter pulls values lazily by row and column index, using the same value
                // source as copying, not the display text.
                var exporter = new CsvExporter(columns, rowCount, (rowIndex, columnIndex) => _sqlScript.Rows[rowIndex].GetColumnValue(columnIndex));
                // Export runs straight after the dialog, on the UI thread.
                exporter.Export(dlg.FileName);
            }
        }

        private void PopulateDataGrid()
        {
            // Items are added directly instead of via ItemsSource, so the grid holds its own list
            // of the script's rows.
            _dataGrid.Items.Clear();
            // Rows are added in the script's order; the "#" column shows each row's own RowIndex,
            // not its position in the grid.
            foreach (var item in _sqlScript.Rows)
            {
                _dataGrid.Items.Add(item);
            }
        }

        /// <summary>
        /// Returns the text of the script that produced these results.
        /// </summary>
        public string SqlScript
        {
            get { return _sqlScript.Script; }
        }

        /// <summary>
        /// The view places this grid directly in its layout, so the columns and handlers set up in
        /// ConfigureDataGrid come along with it.
        /// </summary>
        public DataGrid DataGrid
        {
            get { return _dataGrid; }
        }

        public string QuerySummary
        {
            // For example 250 rows shows "250 row(s)".
            get { return string.Format("{0} row(s)", _sqlScript.Rows.Count); }
        }
    }
}
