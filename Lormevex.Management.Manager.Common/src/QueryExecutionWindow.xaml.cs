namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Windows;

    /// <summary>
    /// Represents a window that displays a status of actions (database-related operations) execution procedure.
    /// </summary>
    public partial class QueryExecutionWindow
    {
        #region Private fields
        
        /// <summary>
        /// The actions are copied into a list, so the source sequence is enumerated once and later
        /// changes to it are not seen.
        /// </summary>
        private readonly List<Action> _actionList;
        private Thread _executionThread; // thread in which the actions are executed
        private Thread _timerThread; // thread which displays the elaped time
        private DateTime _executionStartTime; // time when the execution started
        private int _executedScriptCount; // how many actions have been executed

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryExecutionWindow"/> class.
        /// </summary>
        /// <param name="actionList">An IEnumerable list of <see cref="Action"/> to execute.</param>
        public QueryExecutionWindow(IEnumerable<Action> actionList)
        {
            if (actionList == null)
                throw new ArgumentNullException("actionList");

            InitializeComponent();

            _actionList = new List<Action>();
            _actionList.AddRange(actionList);
            Initialize();

            // Closing before every action has run cancels both worker threads.
            Closing += (o, e) =>
            {
                if (_executedScriptCount != _actionList.Count) //<- executing scripts
                    CancelExecution(this, EventArgs.Empty);
            };
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Initializes the screen by starting execution timer thread and script executing thread.
        /// </summary>
        private void Initialize()
        {
            _executionStartTime = DateTime.Now;
            _timerThread = new Thread(DisplayExecutionStatus);
            _timerThread.Start();
            
            _executionThread = new Thread(ExecuteScripts);
            _executionThread.Start();
        }

        /// <summary>
        /// Displays the elapsed time.
        /// </summary>
        /// <remarks>This method must be executed in a timer thread.</remarks>
        private void DisplayExecutionStatus()
        {
            // The loop only ends when the application shuts down or the thread is aborted.
            while (true)
            {
                if (Application.Current == null)
                    break;

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    var diff = DateTime.Now - _executionStartTime;
                    // Total hours are used so runs longer than a day still show, for example
                    // 25:03:07 for 25 hours, 3 minutes and 7 seconds.
                    tbElapedTime.Text = string.Format("{0:00}:{1:00}:{2:00}", (int)diff.TotalHours, diff.Minutes, diff.Seconds);
                    tbCompletedTasks.Text = string.Format("{0} out of {1}", _executedScriptCount, _actionList.Count);
                }));
                Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Executes a list of <see cref="Action"/>.
        /// </summary>
        /// <remarks>This method must be executed in a separate thread.</remarks>
        private void ExecuteScripts()
        {
            // Reset before the loop so that the closing check compares against this run.
            _executedScriptCount = 0;
            foreach (var script in _actionList)
            {
                try
                {
                    script();
                }
                catch (Exception e)
                {
                    // Exceptions are rethrown on the UI thread so they surface there; an abort
                    // from cancellation is not rethrown.
                    Application.Current.Dispatcher.BeginInvoke(new Action(()
                        =>
                        {
                            if (e is ThreadAbortException == false)
                                throw e;
                        }));
                }
                // Failed actions count too, so the counter reaches the list size even when actions
                // throw.
                _executedScriptCount++;
            }

            Application.Current.Dispatcher.BeginInvoke(new Action(()
                =>
                {
                    // The timer is stopped before DialogResult is set, because setting it closes
                    // the window.
                    _timerThread.Abort();
                    DialogResult = true;
                }));
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Cancels the execution of all actions.
        /// </summary>
        private void CancelExecution(object sender, EventArgs e)
        {
            if (_timerThread.IsAlive)
                _timerThread.Abort();
            if (_executionThread.IsAlive)
                _executionThread.Abort();

            // DialogResult is set only while still unset, so a completed run's true result is
            // kept.
            if (DialogResult == null)
                DialogResult = false;
        }

        #endregion
    }
}
