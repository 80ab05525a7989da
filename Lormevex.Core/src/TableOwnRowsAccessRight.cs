namespace Lormevex.Core
{
    using System;

    /// <summary>
    /// Represents an access right to a data action on a table's own rows.
    /// </summary>
    public class TableOwnRowsAccessRight : ITableAccessRight
    {
        /// <summary>
        /// The data action.
        /// </summary>.
        private readonly DataAction _dataAction;

        /// <summary>
        /// The table.
        /// </summary>
        private readonly Table _table;

        /// <summary>
        /// The user.
        /// </summary>.
        private readonly User _user;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableOwnRowsAccessRight"/> class.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="user">The user.</param>
        /// <param name="dataAction">The data action.</param>.
        internal TableOwnRowsAccessRight(Table table, User user, DataAction dataAction)
        {
            // The table and the user are both required. The data action is a value type, so it
            // needs no null check.
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            // All three fields are readonly, so a right cannot be changed after it is created.
            _table = table;
            _user = user;
            _dataAction = dataAction;
        }

        /// <summary>
        /// Gets the user.
        /// </summary>.
        public User User
        {
            get { return _user; }
        }

        /// <summary>
        /// Gets the table.
        /// </summary>
        public Table Table
        {
            get { return _table; }
        }

        /// <summary>
        /// Gets the data action.
        /// </summary>
        public DataAction DataAction
        {
            get { return _dataAction; }
        }
    }
}
