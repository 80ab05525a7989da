namespace Lormevex.Core
{
    /// <summary>
    /// Представляет собой действие над данными
    /// </summary>
    public enum DataAction
    {
        /// <summary>
        /// Выборка данных
        /// </summary>
        Select = 1,
        /// <summary>
        /// Вставка данных
        /// </summary>
        Insert,
        /// <summary>
        /// Обновление данных
        /// </summary>
        Update,
        /// <summary>
        /// Удаление данных
        /// </summary>
        Delete
    }
}
