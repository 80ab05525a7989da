namespace Lormevex.Core
{
    /// <summary>
    /// Представляет собой принципал домена (пользователя или роль). 
    /// </summary>
    public interface IPrincipal : IIdentifiedByName
    {
        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        string DisplayName { get; }
    }
}
