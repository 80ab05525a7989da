using System;

namespace Lormevex.Core
{
    /// <summary>
    /// Represents a first degree row-level access right record: specified user and specified table and data action.
    /// </summary>
    public sealed class TableFullAccessRight : ITableAccessRight
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableFullAccessRight" /> class.
        /// </summary>
        ///<exception cref="ArgumentNullException"><paramref name="table" /> is <see langword="null"/> or <paramref name="user" /> is <see langword="null"/>.</exception>
        internal TableFullAccessRight(Table table, User user, DataAction dataAction)
        {
            // Table and user are required; every data action value is accepted without checking.
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            _table = table;
            _user = user;
            _dataAction = dataAction;
        }

        private readonly DataAction _dataAction;
        private readonly Table _table;
        private readonly User _user;

        /// <summary>
        /// Gets the table that is specified in this access right.
        /// </summary>
        /// <value>The table.</value>
        public Table Table
        {
            get { return _table; }
        }

        /// <summary>
        /// Gets the principal that is specified in this access right.
        /// </summary>
        /// <value>The user.</value>
        public User User
        {
            get { return _user; }
        }

        /// <summary>
        /// Gets the data action.
        /// </summary>
        /// <value>The data action.</value>
        public DataAction DataAction
        {
            get { return _dataAction; }
        }
    }
}
