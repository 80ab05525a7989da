namespace Lormevex.Management.Manager.Common
{
    using System;
    using Lormevex.Core;

    /// <summary>
    /// Defines the domain extension methods for common purposes.
    /// </summary>
    public static class DomainExtensions
    {
        #region Public methods

        /// <summary>
        /// Gets whether the current user can change data schema.
        /// </summary>
        /// <param name="domain">A <see cref="Domain"/> in which the user can be found.</param>
        /// <returns>True if the current user can change the data schema, false - otherwise.</returns>
        public static bool CurrentUserCanChangeSchema(this Domain domain)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");

            // checks whether the current user is allowed to change the data schema
            return ErrorHandler.TryExecuteDbAction(() => domain.CurrentUser.CanChangeSchema, domain);
        }

        /// <summary>
        /// Gets whether the current user can change data security.
        /// </summary>
        /// <param name="domain">A <see cref="Domain"/> in which the user can be found.</param>
        /// <returns>True if the current user can change the data security, false - otherwise.</returns>
        public static bool CurrentUserCanChangeSecurity(this Domain domain)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");
            
            // checks whether the current user is allowed to change the data security
            return ErrorHandler.TryExecuteDbAction(() => domain.CurrentUser.CanChangeSecurity, domain);
        }

        #endregion
    }
}
