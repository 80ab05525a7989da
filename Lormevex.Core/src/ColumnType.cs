namespace Lormevex.Core
{
    /// <summary>
    /// Представляет собой тип данных для колонки таблицы
    /// </summary>
    public enum ColumnType
    {
        /// <summary>
        /// Текст
        /// </summary>
        String,
        /// <summary>
        /// Маленькое целое число
        /// </summary>
        SmallInteger,
        /// <summary>
        /// Ссылка на другую таблицу
        /// </summary>
        Reference,
        /// <summary>
        /// Десятичное число
        /// </summary>
        Decimal,
        /// <summary>
        /// Целое число
        /// </summary>
        Integer,
        /// <summary>
        /// Перечисляемое значение
        /// </summary>
        Enumeration,
        /// <summary>
        /// Дата и время
        /// </summary>
        DateTime,
        /// <summary>
        /// Логическое значение
        /// </summary>
        Boolean,
        /// <summary>
        /// Бинарные данные
        /// </summary>
        Binary,
        /// <summary>
        /// Большое целое число
        /// </summary>
        BigInteger,
        /// <summary>
        /// GUID
        /// </summary>
        Guid,
        /// <summary>
        /// Длинный текст
        /// </summary>
        Text,
        /// <summary>
        /// Интервал времени
        /// </summary>
        TimeSpan
    }
}
