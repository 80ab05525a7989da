namespace Lormevex.Core
{
    /// <summary>
    /// Интерфейс объекта, идентифицируемого по имени.
    /// Поставляет только имя объекта.
    /// </summary>
    public interface IIdentifiedByName
    {
        /// <summary>
        /// Возвращает имя объекта
        /// </summary>
        string Name { get; }
    }
}
