using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;

namespace Lormevex.Core
{
    /// <summary>
    /// Represents an index on a table, encapsulates an information about it and provides methods for maintaining
    /// an index.
    /// </summary>
    public sealed class Index : IIdentifiedById, IRemovable, IRefreshable
    {
        /// <summary>
        /// Maximum count of columns to be indexed by one index. Actually in SQL Server this value may be changed to any other
        /// but after adding platform would crash when requesting an information about such index.
        /// </summary>
        public const int IndexedColumnMaxCount = 16;
        
        private readonly Table _table;
        /// <summary>
        /// Cached uniqueness flag. Refresh resets it to null.
        /// </summary>
        private bool? _isUnique;

        internal Index(Guid indexId, Table table)
        {
            if (table == null)
                throw new ArgumentNullException("table");

            Id = indexId;
            _table = table;
        }

        /// <summary>
        /// Gets the table, which this index belongs to.
        /// </summary>
        public Table Table
        {
            get { return _table; }
        }

        /// <summary>
        /// Gets the domain, which this index belongs to.
        /// </summary>
        public Domain Domain
        {
            get { return _table.Domain; }
        }

        /// <summary>
        /// Gets a read-only collection of Columns that are specified to the current index.
        /// </summary>
        public ICollection<Column> Columns
        {
            get { 
                var resultList = new List<Column>();

                //reasons we have to read from DB are overlapped indexes and possibility to have 16+ columns indexed
                var buffer = DbValue.GetBinary(ReadProperty(DomainConstants.ColumnColumnIdList));

                // A null list means the index row or its column list is missing. This is treated
                // as a failed operation.
                if (buffer == null)
                    throw new DbOperationException();

                const int GuidByteLength = 16;
                var i = 0;
                // The buffer is split into 16-byte chunks. Trailing bytes shorter than a chunk are
                // ignored. For example, a 40-byte buffer yields 2 columns and leaves 8 bytes
                // unused.
                while (i + GuidByteLength - 1 < buffer.Length)
                {
                    var columnIdBytes = new byte[GuidByteLength];

                    for (var j = 0; j < GuidByteLength; j++)
                        columnIdBytes[j] = buffer[i + j];

                    i += GuidByteLength;

                    // Columns are returned in the stored order. Each id must resolve through the
                    // table.
                    resultList.Add(_table.GetColumn(new Guid(columnIdBytes)));
                }

                return resultList;
            }
        }

        /// <summary>
        /// Gets the flag that indicates whether this index is unique or not.
        /// </summary>
        public bool IsUnique
        {
            // A null database value compares unequal to 1, so it gives false. The result is cached
            // until Refresh is called.
            get { return _isUnique ?? (_isUnique = DbValue.GetInteger(ReadProperty(DomainConstants.ColumnIsUnique)) == 1).Value; }
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// Checks if the index still exists in the domain.
        /// </summary>
        /// <returns>True if the index was found; otherwise, false.</returns>
        public bool Exists()
        {
            var wasFound = false;

            Domain.DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = string.Format(
                        "select count(*) from {0} where {1}=?",
                        Domain.GetObjectFullName(DomainConstants.MetaIndexes),
                        DomainConstants.ColumnIndexId);
                    // The raw 16-byte form of Id is bound as binary to match the id column.
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnId, OdbcType.Binary, GetRawId()));
                },
                result =>
                {
                    var intResult = DbValue.GetInteger(result);
                    wasFound = intResult != default(int) || intResult == null;
                });

            return wasFound;
        }

        /// <summary>
        /// Deletes the index from the domain.
        /// </summary>
        public void Delete()
        {
            Domain.DbAccess.ExecuteNonQuery(
                cmd =>
                {
                    cmd.CommandText = string.Format(
                        "{{call {0}(?)}}",
                        Domain.GetObjectFullName(DomainConstants.MetaDeleteIndex));
                    // The procedure performs the removal. No cached state here needs clearing
                    // afterwards.
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter("a_index_id", OdbcType.Binary, GetRawId()));
                });
        }

        /// <summary>
        /// Gets the raw (binary) Id.
        /// </summary>
        /// <returns>Byte array of 16 bytes in length.</returns>
        public byte[] GetRawId()
        {
            // Guid.ToByteArray always returns 16 bytes, which is the width the binary id
            // parameters expect.
            return Id.ToByteArray();
        }

        /// <summary>
        /// propertyName is formatted into the SQL text. Callers pass only column-name constants.
        /// </summary>
        private object ReadProperty(string propertyName)
        {
            object propertyValue = null;

            Domain.DbAccess.ExecuteScalar(
                cmd =>
                {
                    cmd.CommandText = string.Format(
                        "select {0} from {1} where {2}=?",
                        propertyName,
                        Domain.GetObjectFullName(DomainConstants.MetaIndexes),
                        DomainConstants.ColumnIndexId);
                    cmd.Parameters.Add(Domain.DbAccess.CreateParameter(DomainConstants.ColumnIndexId, OdbcType.Binary, GetRawId()));
                },
                result =>
                {
                    propertyValue = result;
                });

            return propertyValue;
        }

        #region IRefreshable Members

        public void Refresh()
        {
            _isUnique = null;
        }

        #endregion
    }
}
