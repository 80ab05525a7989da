/*
 * View model for a SQL query editor bound to one domain. It holds the script text and the current
 * selection, and it tracks unsaved changes by comparing the text with the last text loaded from or
 * written to a file. It opens and saves files through standard dialogs. To run a script it splits
 * the selection, or the whole script if nothing is selected, into parts with ScriptParser. It runs
 * the parts in a modal QueryExecutionWindow and then rebuilds the result panels from the same part
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;
using Ninject;
using Microsoft.Win32;

namespace Lormevex.Management.Manager.UserModule
{
    internal class QueryDesignerVM : ViewModelBase
    {
        #region Declarations

        private readonly Domain _domain;
        private readonly String _domainDisplayName;
        private string _script;
        /// <summary>
        /// Starts empty, so a non-empty initial script counts as unsaved until it is saved or
        /// replaced by a loaded file.
        /// </summary>
        private string _savedScript = string.Empty;
        private string _scriptFileName;
        private String _selectedScript = string.Empty;
        private ISqlScriptResultPanel _currentPanel;
        private readonly SmartCollection<ISqlScriptResultPanel> _resultPanels = new SmartCollection<ISqlScriptResultPanel>();
        
        /// <summary>
        /// Added in the constructor as the first panel and never removed by ExecuteScript, so it is
        /// always present and stays first in the collection.
        /// </summary>
        private readonly ScriptExecutionSummaryPanel _summaryPanel = new ScriptExecutionSummaryPanel();

        private RelayCommand _openFromFileCommand;
        private RelayCommand _saveAsToFileCommand;
        private RelayCommand _executeScriptCommand;

        #endregion

        #region Constructor

        public QueryDesignerVM(Domain domain, String domainDisplayName, String initialScript)
        {
            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }
            if (domainDisplayName == null)
            {
                throw new ArgumentNullException("domainDisplayName");
            }
            if (initialScript == null)
            {
                throw new ArgumentNullException("initialScript");
            }

            _domain = domain;
            _domainDisplayName = domainDisplayName;
            // Assigned to the field rather than the Script property, so no change events fire
            // during construction.
            _script = initialScript;

            // Create commands
            CreateCommands();

            // Populate
            _resultPanels.Add(_summaryPanel);
        }

        #endregion

        #region Properties

        public string ScriptFileName
        {
            get { return _scriptFileName; }
            // Private setter, so the name changes only after a successful open or Save As.
            private set
            {
                _scriptFileName = value; 
                RaisePropertyChanged("ScriptFileName");
            }
        }
        
        public ICommand OpenFromFileCommand
        {
            get { return _openFromFileCommand; }
        }

        public ICommand SaveAsToFileCommand
        {
            get { return _saveAsToFileCommand; }
        }

        public ICommand ExecuteScriptCommand
        {
            get { return _executeScriptCommand; }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Called once from the constructor; the command getters always return these same
        /// instances.
        /// </summary>
        private void CreateCommands()
        {
            _openFromFileCommand = new RelayCommand(OpenFromFile);
            _saveAsToFileCommand = new RelayCommand(SaveAsToFile);
            _executeScriptCommand = new RelayCommand(ExecuteScript);
        }


        #endregion

        #region Open script from file
        private void OpenFromFile()
        {
            OpenFileDialog dlg = new OpenFileDialog
                                     {
                                         AddExtension = true,
                                         CheckFileExists = true,
                                         CheckPathExists = true,
                                         DefaultExt = ".sql",
                                         Multiselect = false,
                                         Filter = "SQL Scripts|*.sql|Text Files|*.txt|All Files|*.*",
                                         FilterIndex = 0,
                                         ShowReadOnly = true
                                     };
            // ShowDialog returns a nullable bool; null or false means the user cancelled, and then
            // nothing changes.
            if (dlg.ShowDialog() ?? false)
            {
                // If ReadAllText throws, the rest of the delegate is skipped, so the previous
                // text, saved baseline and file name are kept.
                ErrorHandler.TryExecuteFileAction(
                    delegate
                    {
                        Script = File.ReadAllText(dlg.FileName);
                        // Script recieved from file is considered to be saved
                        _savedScript = _script;
                        ScriptFileName = dlg.FileName;
                        // Raised again because the Script setter already raised the event before
                        // _savedScript was updated, when the state still looked unsaved.
                        RaiseHasUnsavedChangesChanged();
                    });
            }
        }
        #endregion

        #region Save script to new file
        private void SaveAsToFile()
        {
            SaveFileDialog dlg = new SaveFileDialog
                                     {
                                         AddExtension = true,
                                         CheckPathExists = true,
                                         DefaultExt = ".sql",
                                         Filter = "SQL Scripts|*.sql|Text Files|*.txt|All Files|*.*",
                                         FilterIndex = 0
                                     };
            if (dlg.ShowDialog() ?? false)
            {
                ErrorHandler.TryExecuteFileAction(
                    delegate
                    {
                        // Always writes the whole script, even when only part of it is selected.
                        File.WriteAllText(dlg.FileName, _script);
                        // Script from the editor is considered to be saved
                        _savedScript = _script;
                        ScriptFileName = dlg.FileName;
                        RaiseHasUnsavedChangesChanged();
                    });
            }
        }
        #endregion

        #region Query script

        /// <summary>
        /// Gets or sets script for database execution
        /// </summary>
        public String Script
        {
            get { return _script; }
            set
            {
                // String equality compares content, so assigning identical text raises no
                // notifications.
                if (_script == value)
                {
                    return;
                }
                _script = value;
                RaisePropertyChanged("Script");
                
                // Execute property changed event
                RaiseHasUnsavedChangesChanged();
            }
        }

        /// <summary>
        /// Gets or sets selected script.
        /// </summary>
        public String SelectedScript
        {
            get { return _selectedScript; }
            set
            {
                if (_selectedScript == value)
                {
                    return;
                }
                _selectedScript = value;
                RaisePropertyChanged("SelectedScript");
            }
        }

        public string FontFamily
        {
            // Read from the options service on each get; no change notification is raised if the
            // options change later.
            get { return IoC.Default.Get<IQueryDesignerOptions>().FontFamily; }
        }

        public Double FontSize
        {
            get { return IoC.Default.Get<IQueryDesignerOptions>().FontSize; }
        }

        public ISqlScriptResultPanel CurrentPanel
        {
            get
            {
                return _currentPanel;
            }
            set
            {
                if (_currentPanel == value)
                {
                    return;
                }
                _currentPanel = value;
                RaisePropertyChanged("CurrentPanel");
            }
        }

        public ReadOnlyObservableCollection<ISqlScriptResultPanel> ResultPanels
        {
            get
            {
                // A new read-only wrapper is returned on each get, but it wraps the same live
                // collection, so later additions and removals are still visible.
                return new ReadOnlyObservableCollection<ISqlScriptResultPanel>(_resultPanels);
            }
        }

        private void ExecuteScript()
        {
            // A non-empty selection takes priority. For example, with "select 1; select 2" in the
            // editor and "select 2" selected, only "select 2" runs. An empty or null selection
            // runs the whole script.
            ExecuteScript(!String.IsNullOrEmpty(SelectedScript) ? SelectedScript : Script);
        }

        private void ExecuteScript(string script)
        {
            // Argument check
            if (script == null)
            {
                throw new ArgumentNullException("script");
            }
            // A whitespace-only script returns before parsing, so no window is shown and the
            // existing result panels are left untouched.
            if (String.IsNullOrEmpty(script.Trim()))
            {
                return;
            }

            #region Parse script

            // Materialised because SplitIntoParts is a lazy iterator that creates new SqlScript
            // objects on each enumeration. Without ToList, the objects executed by the window
            // would not be the ones read afterwards for errors and results.
            List<SqlScript> parts = new ScriptParser(_domain, script).SplitIntoParts().ToList();

            #endregion

            #region Execute script in modal window

            // Each action is bound to one part's Execute, so the window runs the same objects that
            // are inspected below.
            List<Action> actions = parts.Select(p => new Action(p.Execute)).ToList();
            
            // The panels are cleared after the dialog closes whatever its result, but they are
            // refilled only when the dialog returns true.
            bool? result = new QueryExecutionWindow(actions)
                               {
                                   Owner = IoC.Default.Get<IShell>().OwnerForDialogWindows
                               }.ShowDialog();

            #endregion

            #region Clear old result panels
            
            // Remove windows from collection
            foreach (var scriptResultPanel in _resultPanels.ToList().Where(p => p != _summaryPanel))
            {
                // Also removes controls from parent collection
                _resultPanels.Remove(scriptResultPanel);
            }

            // !!! Fill summary panel with empty list so that old info is removed
            _summaryPanel.Refresh(new List<SqlScript>());

            #endregion

            #region Add result panels

            // Displaying of result conditions
            if (!(result ?? false))
            {
                // A run that is cancelled or that does not return true leaves only the empty
                // summary panel.
                return;
            }

            // Fill summary grid
            _summaryPanel.Refresh(parts);

            // Create windows
            int index = 1;
            foreach (SqlScript part in parts)
            {
                // Only error-free parts that contain a select get a panel, and the numbering
                // counts only these. For example, parts [select ok, insert, select failed, select
                // ok] give "Result 1" for the first and "Result 2" for the last.
                if (part.ContainsSelectStatement && !part.HasExecutionError)
                {
                    _resultPanels.Add(new SelectResultPanel(String.Format("Result {0}", index), part));
                    index++;
                }
            }

            // Select summary panel on errors, otherwise the last result panel
            if (parts.Any(p => p.HasExecutionError))
            {
                // Any failed part brings the summary into view, even when some result panels were
                // added.
                CurrentPanel = _summaryPanel;
            }
            else
            {
                // When no result panels were added, the last panel is the summary panel, because
                // it always stays first.
                CurrentPanel = _resultPanels.LastOrDefault();
            }

            #endregion
        }

        #endregion

        #region Status information

        public string DomainDisplayName
        {
            get { return _domainDisplayName; }
        }

        public string CurrentUserName
        {
            get
            {
                // Queried from the domain on every get, through the error handler.
                return ErrorHandler.TryExecuteDbAction(() => _domain.CurrentUser.Name, _domain);
            }
        }

        #endregion

        #region Save strategy

        public bool HasUnsavedChanges
        {
            get
            {
                // Compares content, so editing the text back to the saved version gives false
                // again.
                return _script != _savedScript;
            }
        }

        /// <summary>
        /// Event occurs when <see cref="HasUnsavedChanges"/> property value is changed.
        /// </summary>
        public event EventHandler HasUnsavedChangesChanged;

        private void RaiseHasUnsavedChangesChanged()
        {
            if (HasUnsavedChangesChanged != null)
            {
                HasUnsavedChangesChanged(this, EventArgs.Empty);
            }
        }

        public void SaveChanges()
        {
            // A script already tied to a file is written there without a dialog; otherwise this
            // falls back to the Save As dialog, which also sets the file name.
            if (!String.IsNullOrEmpty(ScriptFileName))
            {
                ErrorHandler.TryExecuteFileAction(
                    delegate
                    {
                        // If the write throws, the baseline is not moved and the script still
                        // counts as unsaved.
                        File.WriteAllText(ScriptFileName, _script);
                        // Script from the editor is considered to be saved
                        _savedScript = _script;
                        RaiseHasUnsavedChangesChanged();
                    });
            }
            else
            {
                SaveAsToFile();
            }
        }

        #endregion

        #region Keyboard input

        public void HandleKeyInput(KeyEventArgs e)
        {
            // Argumenet check
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // Requires Control as the only modifier, so Ctrl+Shift+O does not open a file. F5
            // below executes regardless of modifiers.
            if (e.Key == Key.O && Keyboard.Modifiers == ModifierKeys.Control)
            {
                OpenFromFile();
            }
            else if (e.Key == Key.F5)
            {
                ExecuteScript();
            }
        }

        #endregion
    }
}
