/*
 * Records one column of a data reader's result: its name, lowercased, and its .NET field type,
 * both fixed after construction.
 */
using System;
using System.Data.Common;

namespace Lormevex.Management.Manager.UserModule
{
    class ColumnInfo
    {
        public ColumnInfo(DbDataReader reader, int columnIndex)
        {
            if (reader == null) throw new ArgumentNullException("reader");

            // Lowercased, so "ID" and "Id" yield the same name.
            ColumnName = reader.GetName(columnIndex).ToLower();
            ColumnType = reader.GetFieldType(columnIndex);
        }

        public string ColumnName { get; private set; }
        public Type ColumnType { get; private set; }
    }
}
