using System;

namespace Lormevex.Core
{
    /// <summary>
    /// Предствляет собой выполняемую задачу, уведомляющую о ходе выполнения сообщениями
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// Запускает процесс
        /// </summary>
        void Run();

        /// <summary>
        /// Событие, генерируемое при получении процессом сообщения
        /// </summary>
        event EventHandler<TaskMessageReceivedEventArgs> MessageReceived;
    }
}
