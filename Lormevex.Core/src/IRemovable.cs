namespace Lormevex.Core
{
    /// <summary>
    /// Предствляет собой любой объект, который можно удалить
    /// </summary>
    public interface IRemovable
    {
        /// <summary>
        /// Удаляет объект
        /// </summary>
        void Delete();

        /// <summary>
        /// Если указанный объект существует, то возвращает true, иначе false.
        /// </summary>
        bool Exists();
    }
}
