using System;

namespace Lormevex.Core
{
    /// <summary>
    /// Предствляет собой объект, идентифицируемый по ID-идентификатору.
    /// </summary>
    public interface IIdentifiedById
    {
        /// <summary>
        /// Возвращает ID объекта.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Возвращает ID объекта в необработанном виде (для массива байтов в СУБД).
        /// </summary>
        byte[] GetRawId();
    }
}
