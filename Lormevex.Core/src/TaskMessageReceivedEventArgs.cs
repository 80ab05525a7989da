namespace Lormevex.Core
{
    using System;

    /// <summary>
    /// Provides data for the <see cref="TaskBase.MessageReceived"/> event.
    /// </summary>
    public class TaskMessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TaskMessageReceivedEventArgs"/> class with the specified message.
        /// </summary>
        /// <param name="message">The message the task has posted.</param>
        public TaskMessageReceivedEventArgs(string message)
        {
            // A null message is rejected, so handlers can rely on Message never being null.
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // The setter is private, so the message cannot be changed after construction.
            Message = message;
        }

        /// <summary>
        /// The message the task has posted.
        /// </summary>
        public string Message { get; private set; }
    }
}
