namespace Lormevex.Core
{
    /// <summary>
    /// Представляет собой объект, который можно переименовать
    /// </summary>
    public interface IRenamable
    {
        /// <summary>
        /// Возвращает или устанавливает имя объекта
        /// </summary>
        string Name { get; set; }
    }
}
