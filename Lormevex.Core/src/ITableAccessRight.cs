namespace Lormevex.Core
{
    /// <summary>
    /// Представляет собой абстракцию от прав доступа на таблицу
    /// </summary>
    public interface ITableAccessRight
    {
        /// <summary>
        /// Возвращает пользователя, которому предоставлены права
        /// </summary>
        User User { get; }

        /// <summary>
        /// Возвращает таблицу, к которой предоставлен доступ
        /// </summary>
        Table Table { get; }

        /// <summary>
        /// Возвращает действие над данными
        /// </summary>
        DataAction DataAction { get; }
    }
}
