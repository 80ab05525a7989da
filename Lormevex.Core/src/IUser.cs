using System.Collections.Generic;

namespace Lormevex.Core
{
    /// <summary>
    /// Представляет собой пользователя домена
    /// </summary>
    public interface IUser : IPrincipal
    {
        /// <summary>
        /// Определяет, может ли пользователь вносить изменения в схему
        /// </summary>
        bool CanChangeSchema { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IUser"/> can change security.
        /// </summary>
        /// <value><c>true</c> if can change security; otherwise, <c>false</c>.</value>
        bool CanChangeSecurity { get; }

        /// <summary>
        /// Возвращает список подразделений, в которых состоит пользователь
        /// </summary>
        ICollection<Unit> Units { get; }
    }
}
