using System;

namespace Lormevex.Core
{
    /// <summary>
    /// Represents a third degree row-level access right record: specified user and specified table with data access data key.
    /// </summary>
    public sealed class TableUnitAccessRight : ITableAccessRight
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableUnitAccessRight" /> class.
        /// </summary>
        ///<exception cref="ArgumentNullException"><paramref name="table" /> is <see langword="null"/> or <paramref name="user" /> is <see langword="null"/>.</exception>
        internal TableUnitAccessRight(Table table, User user, Guid unitId, DataAction dataAction)
        {
            // Table and user are required; the unit id may be any Guid, including Guid.Empty when
            // the column held null.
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
            _unitId = unitId;
            _dataAction = dataAction;
        }

        private readonly DataAction _dataAction;
        private readonly Guid _unitId;
        private readonly Table _table;
        private readonly User _user;

        /// <summary>
        /// Gets the identifier of the unit that owns rows this access right is applied to.
        /// </summary>
        /// <value>The unit id.</value>
        public Guid UnitId
        {
            get { return _unitId; }
        }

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
