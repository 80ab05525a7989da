namespace Lormevex.Core
{
    /// <summary>
    /// Вспомогательный класс для хранимых процедур обновления версии БД, 
    /// который сохраняет процедуру перехода с одной версии на другую
    /// </summary>
    public abstract class SchemaUpdater
    {
        /// <summary>
        /// Имя продукта
        /// </summary>
        public abstract string ProductName { get; }

        /// <summary>
        /// Версия схемы, с которой производится обновление
        /// </summary>
        public abstract int FromVersion { get; }

        /// <summary>
        /// Версия схемы, до которой производится обновление
        /// </summary>
        public abstract int ToVersion { get; }

        /// <summary>
        /// Обновление схемы БД
        /// </summary>
        /// <param name="dbConnectionString">Строка соединения с БД</param>
        /// <param name="dbProvider">Модуль доступа к БД</param>
        public abstract void Update(string dbConnectionString, string dbProvider);
    }
}
