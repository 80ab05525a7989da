/*
 * Runs a trimmed SQL script through the domain's DbAccess and keeps the outcome as bindable state.
 * Execute clears the previous results, then takes a reader path or a non-query path depending on
 * whether the lowercased script contains "select". The reader path fills ColumnInfos and Rows.
 * ArgumentException, FormatException and DbException become error state instead; any other
 * exception leaves Execute uncaught. The summary text, its color and the copy button's visibility
 * raise PropertyChanged so a bound view updates. The copy command is enabled only while an
 * exception is stored, and its CanExecute is refreshed at the end of each completed Execute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.UserModule
{
  internal class SqlScript : INotifyPropertyChanged
  {
    /// <summary>
    /// Used as a substring test, not a statement parser.
    /// </summary>
    public const string SelectStatement = "select";

    private readonly Domain _domain;
    private readonly string _script;
    private readonly RelayCommand _copyToClipboardCommand;
    private readonly List<ColumnInfo> _columnInfos = new List<ColumnInfo>();
    private readonly List<TableDataRow> _rows = new List<TableDataRow>();
    private string _executionSummary = string.Empty;
    private Color _executionSummaryColor = Colors.Black;
    private Visibility _copyErrorButtonIsVisible = Visibility.Collapsed;
    private Exception _sqlException;
    private bool _hasExecutionError;

    public SqlScript(Domain domain, string script)
    {
      if (domain == null)
      {
        throw new ArgumentNullException("domain");
      }

      if (script == null)
      {
        throw new ArgumentNullException("script");
      }

      _domain = domain;
      _script = script.Trim();
      // The CanExecute lambda reads _sqlException, so the button state changes only when
      // RefreshCanExecute is called after that field changes.
      _copyToClipboardCommand = new RelayCommand(CopyToClipboard, () => _sqlException != null);
    }

    public Domain Domain
    {
      get { return _domain; }
    }

    public ICommand CopyToClipboardCommand
    {
      get { return _copyToClipboardCommand; }
    }

    public string Script
    {
      get { return _script; }
    }

    public ICollection<ColumnInfo> ColumnInfos
    {
      get { return _columnInfos; }
    }

    public IList<TableDataRow> Rows
    {
      get { return _rows; }
    }

    public bool HasExecutionError
    {
      get { return _hasExecutionError; }
    }

    public string ExecutionSummary
    {
      get { return _executionSummary; }
      private set
      {
        if (_executionSummary == value)
        {
          return;
        }

        _executionSummary = value;
        RaisePropertyChanged("ExecutionSummary");
      }
    }

    public Color ExecutionSummaryColor
    {
      get { return _executionSummaryColor; }
      private set
      {
        if (_executionSummaryColor == value)
        {
          return;
        }

        _executionSummaryColor = value;
        RaisePropertyChanged("ExecutionSummaryColor");
      }
    }

    public Visibility CopyErrorButtonIsVisible
    {
      get { return _copyErrorButtonIsVisible; }
      private set
      {
        if (_copyErrorButtonIsVisible == value)
        {
          return;
        }
        _copyErrorButtonIsVisible = value;
        RaisePropertyChanged("CopyErrorButtonIsVisible");
      }
    }

    public void Execute()
    {
      try
      {
        // Resetting first means a failed run never shows rows, columns or the error from an
        // earlier run. _hasExecutionError raises no change notification.
        _rows.Clear();
        _columnInfos.Clear();
        _hasExecutionError = false;
        _sqlException = null;
        ExecutionSummaryColor = Colors.Black;
        CopyErrorButtonIsVisible = Visibility.Collapsed;

        var stopwatch = new Stopwatch();
        stopwatch.Start();
        // For the reader path, the count is the number of rows read. For the other path, it is
        // whatever ExecuteNonQuery returns.
        int rowsAffected = ContainsSelectStatement
                             ? ExecuteSelectStatement()
                             : ExecuteNonSelectStatement();
        stopwatch.Stop();
        // For example, three rows read in about 12 ms give "3 row(s) affected (elapsed time:
        // 00:00:00.0120000)".
        ExecutionSummary = string.Format("{0} row(s) affected (elapsed time: {1})",
                                          rowsAffected, stopwatch.Elapsed);
      }
      catch (ArgumentException ex)
      {
        HandleExecutionError(ex);
      }
      catch (FormatException ex)
      {
        HandleExecutionError(ex);
      }
      catch (DbException ex)
      {
        HandleExecutionError(ex);
      }

      // Runs after both success and a handled error, so the command's enabled state follows
      // _sqlException.
      _copyToClipboardCommand.RefreshCanExecute();
    }

    /// <summary>
    /// Records the failure for the view: trimmed message in red, copy button shown, and the
    /// exception kept for CopyToClipboard.
    /// </summary>
    private void HandleExecutionError(Exception e)
    {
      _hasExecutionError = true;
      ExecutionSummary = e.Message.Trim();
      ExecutionSummaryColor = Colors.Red;
      CopyErrorButtonIsVisible = Visibility.Visible;
      _sqlException = e;
    }

    public bool ContainsSelectStatement
    {
      // For example, "SELECT * FROM T" lowercases to "select * from t" and matches, and so does
      // any script with "select" anywhere in it.
      get { return _script.ToLower().Contains(SelectStatement); }
    }

    private int ExecuteNonSelectStatement()
    {
      return _domain.DbAccess.ExecuteNonQuery(cmd => { cmd.CommandText = _script; });
    }

    private int ExecuteSelectStatement()
    {
      int rowCount = 0;
      _domain.DbAccess.ExecuteReader(cmd => { cmd.CommandText = _script; }, reader =>
      {
        // Column metadata is captured once, from the first row callback. If the query returns no
        // rows, ColumnInfos stays empty.
        if (_columnInfos.Count == 0)
        {
          for (int i = 0; i < reader.FieldCount; i++)
          {
            _columnInfos.Add(new ColumnInfo(reader, i));
          }
        }
        // Incremented before the row is built, so row indices start at 1.
        ++rowCount;
        _rows.Add(new TableDataRow(reader, rowCount));
      });
      return rowCount;
    }

    private void RaisePropertyChanged(string propertyName)
    {
      if (propertyName == null)
      {
        // Every caller passes a literal, so this guards only against future misuse.
        throw new ArgumentNullException("propertyName");
      }

      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    private void CopyToClipboard()
    {
      // Repeats the CanExecute condition in case the method is reached with no stored error.
      if (_sqlException == null)
      {
        return;
      }

      // The report is built from the stored exception and tagged as a database error before being
      // placed on the clipboard.
      var errorReport = ErrorReportBuilder.Build(_sqlException, _domain, ErrorTypes.Database);
      Clipboard.SetText(errorReport);
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
