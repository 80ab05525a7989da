namespace Lormevex.Core
{
    /// <summary>
    /// Represents an object that can be refreshed.
    /// </summary>
    public interface IRefreshable
    {
        /// <summary>
        /// Refresh the object.
        /// </summary>
        void Refresh();
    }
}
