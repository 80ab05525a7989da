namespace Lormevex.Core
{
    /// <summary>
    /// Источник данных для объекта на отображение
    /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Источник - пользовательское представление
        /// </summary>
        UserView,
        /// <summary>
        /// Источник - внутренняя таблица
        /// </summary>
        InternalTable
    }
}
