using System;

namespace Lormevex.Core
{
    /// <summary>
    /// A record about particular user, who has access rights to particular table.
    /// </summary>
    public sealed class TableAccessRight : ITableAccessRight
    {
        private readonly DataAction _dataAction;
        private readonly User _owner;
        private readonly Table _table;
        private readonly User _user;

        /// <summary>
        /// Creates an instance an <see cref="TableAccessRight"/>.
        /// </summary>
        /// <param name="table">A <see cref="Table"/> object that represents a table, to which user has access.</param>
        /// <param name="user">A <see cref="User"/> object that represents a user, who own an access rights.</param>
        /// <param name="owner">A <see cref="User"/> object that represents an owner of a particular access rights.</param>
        /// <param name="dataAction">A <see cref="DataAction"/> object that represents a bitwise combination access rights.</param>
        internal TableAccessRight(Table table, User user, User owner, DataAction dataAction)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            _table = table;
            _user = user;
            _owner = owner;
            // DataAction is a value type, so it is stored without a null check; a zero value is
            // accepted.
            _dataAction = dataAction;
        }

        /// <summary>
        /// Gets a <see cref="User"/> object that is an owner of a particular access rights.
        /// </summary>
        public User Owner
        {
            get { return _owner; }
        }

        /// <summary>
        /// Gets a <see cref="Table"/> object that represents a table.
        /// </summary>
        public Table Table
        {
            get { return _table; }
        }

        /// <summary>
        /// Gets a <see cref="User"/> object that represents a user.
        /// </summary>
        public User User
        {
            get { return _user; }
        }

        /// <summary>
        /// Gets a <see cref="DataAction"/> object that represents a bitwise combination access rights.
        /// </summary>
        public DataAction DataAction
        {
            get { return _dataAction; }
        }
    }
}
