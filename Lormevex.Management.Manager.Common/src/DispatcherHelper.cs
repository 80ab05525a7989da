/*
 * Helpers for the WPF dispatcher: DoEvents lets pending queued work run before it returns, and
 * RunOnDispatcher runs an action synchronously on the application's dispatcher.
 */
namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Windows;
    using System.Windows.Threading;

    public class DispatcherHelper
    {
        private static readonly DispatcherOperationCallback ExitFrameCallback = ExitFrame;

        public static void DoEvents()
        {
            var nestedFrame = new DispatcherFrame();
            // The Background-priority callback ends the nested frame, so PushFrame returns only
            // after work queued ahead of it at higher priority has been processed.
            var exitOperation = Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Background,
                ExitFrameCallback,
                nestedFrame);

            Dispatcher.PushFrame(nestedFrame);

            // If the frame ended without the callback running, the operation is aborted so it
            // cannot fire later.
            if (exitOperation.Status != DispatcherOperationStatus.Completed)
            {
                exitOperation.Abort();
            }
        }

        /// <summary>
        /// Runs the action on the application's UI thread and waits for it; worker threads use it
        /// to touch the UI.
        /// </summary>
        public static void RunOnDispatcher(Action action)
        {
            Application.Current.Dispatcher.Invoke(action);
        }

        private static object ExitFrame(object state)
        {
            var frame = state as DispatcherFrame;

            if (frame != null)
            {
                frame.Continue = false;
            }

            return null;
        }
    }
}
