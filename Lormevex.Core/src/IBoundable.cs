namespace Lormevex.Core
{
    /// <summary>
    /// Интерфейс объекта, имеющего ограничения на присваиваемые ему значения
    /// </summary>
    /// <typeparam name="T">Тип ограниченного значения</typeparam>
    public interface IBoundable<T>
    {
        /// <summary>
        /// Возвращает или устанавливает минимально разрешённое значение
        /// </summary>
        T Minimum { get; set; }

        /// <summary>
        /// Возвращает или устанавливает максимально разрешённое значение
        /// </summary>
        T Maximum { get; set; }
    }
}
