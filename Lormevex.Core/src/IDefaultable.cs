namespace Lormevex.Core
{
    /// <summary>
    /// Представляет собой объект, имеющий значение по умолчанию
    /// </summary>
    /// <typeparam name="T">Тип значения по умолчанию</typeparam>
    public interface IDefaultable<T>
    {
        /// <summary>
        /// Возвращает или устанавливает значение по умолчанию
        /// </summary>
        T DefaultValue { get; set; }
    }
}
