namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.IO;
    using System.Security;
    using System.Data.Common;
    using System.Xml;
    using Lormevex.Core;
    using System.Windows;
    using Ninject;

    /// <summary>
    /// Represents an object for handling errors occurred in an application.
    /// </summary>
    public class ErrorHandler
    {
        #region Public methods

        /// <summary>
        /// Displays an error message using <see cref="ErrorWindow"/> class.
        /// </summary>
        /// <param name="e">An <see cref="Exception"/> to display.</param>
        /// <param name="domain">A <see cref="Domain"/> in which the exception was occured.</param>
        /// <param name="errorType">An <see cref="ErrorTypes"/> to display; a database error when left out.</param>
        public static void DisplayErrorMessage(Exception e, Domain domain, ErrorTypes errorType = ErrorTypes.DbAccess)
        {
            var errorTitle = string.Empty;
            switch (errorType)
            {
                case ErrorTypes.Critical:
                    errorTitle = "Critical Error";
                    break;
                case ErrorTypes.DbAccess:
                    errorTitle = "Database Error";
                    break;
                case ErrorTypes.FileAccess:
                    errorTitle = "File Access Error";
                    break;
                case ErrorTypes.Database:
                    errorTitle = "Database Error";
                    break;
                case ErrorTypes.DeleteItems:
                    errorTitle = "Delete Error";
                    break;
                case ErrorTypes.BackupError:
                    errorTitle = "Backup Error";
                    break;
            }

            // Without a running WPF application there is no dispatcher or owner window, so the
            // error is dropped silently.
            if (Application.Current == null)
                return;

            // BeginInvoke queues the modal dialog on the UI thread, so callers on worker threads
            // may report errors and the call returns before the dialog is closed.
            Application.Current.Dispatcher.BeginInvoke(new Action(()
                => new ErrorWindow(e, domain, errorType) { Title = errorTitle }
                    .ShowDialogWindow(IoC.Default.Get<IShell>().OwnerForDialogWindows)));
        }

        /// <summary>
        /// Tries to execute the specified action and displays an error message in a case of error.
        /// </summary>
        /// <param name="action">An <see cref="Action"/> to execute.</param>
        public static void TryExecuteFileAction(Action action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            // Only I/O, access and security exceptions are handled; all others propagate to the
            // caller.
            try
            {
                action();
            }
            catch (IOException e)
            {
                DisplayErrorMessage(e, null, ErrorTypes.FileAccess);
            }
            catch (UnauthorizedAccessException e)
            {
                DisplayErrorMessage(e, null, ErrorTypes.FileAccess);
            }
            catch (SecurityException e)
            {
                DisplayErrorMessage(e, null, ErrorTypes.FileAccess);
            }
        }

        /// <summary>
        /// Tries to execute a database-related action and displays an error message in case of error.
        /// </summary>
        /// <param name="action">An <see cref="Action"/> to execute.</param>
        /// <param name="domain">A <see cref="Domain"/> in which the exception was occured.</param>
        /// <param name="errorType">The <see cref="ErrorTypes"/> an error is shown as; a database access error when left out.</param>
        public static void TryExecuteDbAction(Action action, Domain domain, ErrorTypes errorType = ErrorTypes.DbAccess)
        {
            // The action is checked before the try block, so a null action throws instead of
            // showing a dialog.
            if (action == null)
                throw new ArgumentNullException("action");

            // Only argument, format, database and XML exceptions are handled; any other exception
            // propagates.
            try
            {
                action();
            }
            catch (ArgumentException e)
            {
                DisplayErrorMessage(e, domain, errorType);
            }
            catch (FormatException e)
            {
                DisplayErrorMessage(e, domain, errorType);
            }
            catch (DbException e)
            {
                DisplayErrorMessage(e, domain, errorType);
            }
            catch (XmlException e)
            {
                DisplayErrorMessage(e, domain, errorType);
            }
        }

        /// <summary>
        /// Executes the specified database-related action, handles any occured errors and returns a <see cref="Func{T}"/>
        /// result. in a case of error returns <c>default(T)</c>.
        /// </summary>
        /// <typeparam name="T">A type of object that is returned.</typeparam>
        /// <param name="action">A <see cref="Func{T}"/> to execute.</param>
        /// <param name="domain">A <see cref="Domain"/> in which the exception was occured.</param>
        /// <returns>A database-retrieved <typeparamref name="T"/> object; <c>default(T)</c> 
        /// in case of error.</returns>
        public static T TryExecuteDbAction<T>(Func<T> action, Domain domain)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            // Left at default(T) when a handled exception occurs, for example null for strings and
            // false for bool.
            var result = default(T);
            try
            {
                result = action();
            }
            catch (ArgumentException e)
            {
                DisplayErrorMessage(e, domain, ErrorTypes.DbAccess);
            }
            catch (FormatException e)
            {
                DisplayErrorMessage(e, domain, ErrorTypes.DbAccess);
            }
            catch (DbException e)
            {
                DisplayErrorMessage(e, domain, ErrorTypes.DbAccess);
            }
            catch (XmlException e)
            {
                DisplayErrorMessage(e, domain, ErrorTypes.DbAccess);
            }
            return result;
        }

        #endregion
    }
}
