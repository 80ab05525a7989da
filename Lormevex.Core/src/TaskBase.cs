namespace Lormevex.Core
{
    using System;

    /// <summary>
    /// Represents an abstract <see cref="ITask"/>-based class.
    /// </summary>
    public abstract class TaskBase : ITask
    {
        /// <summary>
        /// Occurs when the running task posts a message.
        /// </summary>.
        public event EventHandler<TaskMessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Runs the task.
        /// </summary>
        public abstract void Run();

        /// <summary>
        /// Raises the <see cref="MessageReceived"/> event.
        /// </summary>
        /// <param name="e">An <see cref="TaskMessageReceivedEventArgs"/> object that contains event data.</param>.
        protected void OnMessageReceived(TaskMessageReceivedEventArgs e)
        {
            // A null argument is rejected even when nobody has subscribed to the event.
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // The handler is read twice, so if it is unsubscribed on another thread between the
            // check and the call, the call could meet null.
            if (MessageReceived != null)
            {
                MessageReceived(this, e);
            }
        }
    }
}
