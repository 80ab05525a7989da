/*
 * Wraps one Table for the recycle bin designer, exposing its name and the number of its rows
 * flagged as deleted. The count is fetched on first read by a count query and cached in
 * _deletedRowsCount. Refresh drops the cache and raises change notifications, so a bound view
 * reads both values again. Every database read goes through ErrorHandler with the table's domain.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Windows;
using Lormevex.Management.Manager.Common;
using Lormevex.Core;

namespace Lormevex.Management.Manager.RecycleBin
{
    class RecycleBinDesignerTableVM : ViewModelBase
    {
        // ** members

        private readonly Table _table;
        /// <summary>
        /// Null means the count has not been loaded yet, or has been cleared by Refresh.
        /// </summary>
        private long? _deletedRowsCount;


        /// <summary>
        /// Default constructor.
        /// </summary>
        public RecycleBinDesignerTableVM(Table table)
        {
            if (table == null) throw new ArgumentNullException("table");
            _table = table;
        }


        // ** public methods

        public Table Table { get { return _table; } }


        public string TableName
        {
            get
            {
                return ErrorHandler.TryExecuteDbAction(() =>
                    _table.Name,
                    _table.Domain);
            }
        }


        public string DeletedRowsCount
        {
            get
            {
                // Only the first read after construction or after Refresh queries the database;
                // later reads reuse the cached number.
                if (_deletedRowsCount == null)
                {
                    ErrorHandler.TryExecuteDbAction(() =>
                    {
                        _table.Domain.DbAccess.ExecuteScalar(cmd =>
                        {
                            cmd.CommandText = String.Format(
                                "select count(*) from {0} where {1}=0",
                                _table.FullInternalName, "is_active");
                        },
                        result =>
                        {
                            _deletedRowsCount = DbValue.GetBigInteger(result);
                        });
                    },
                    _table.Domain);
                }

                // Invariant culture is used, so a count of 1500 appears as "1500" with no group
                // separator.
                return _deletedRowsCount.Value.ToString(CultureInfo.InvariantCulture);
            }
        }


        /// <summary>
        /// Refresh row count for the attached table.
        /// </summary>
        public void Refresh()
        {
            _deletedRowsCount = null;

            // TableName is raised as well, so the name is re-read through ErrorHandler together
            // with the fresh count.
            RaisePropertyChanged("TableName");
            RaisePropertyChanged("DeletedRowsCount");
        }
    }
}
