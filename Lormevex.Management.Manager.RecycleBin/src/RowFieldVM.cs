/*
 * An immutable display record for one field of a deleted row: its column name, its value already
 * rendered as text, and its column type. The type lets the copy command tell the Binary and Text
 * placeholders apart from real values.
 */
using System;
using Lormevex.Core;

namespace Lormevex.Management.Manager.RecycleBin
{

    class RowFieldVM
    {
        private readonly string _fieldName;
        private readonly string _fieldValue;
        private readonly ColumnType _fieldType;


        public RowFieldVM(string fieldName, string fieldValue, ColumnType fieldType)
        {
            if (fieldName == null) throw new ArgumentNullException("fieldName");
            if (fieldValue == null) throw new ArgumentNullException("fieldValue");

            _fieldName = fieldName;
            _fieldValue = fieldValue;
            _fieldType = fieldType;
        }


        public string FieldName { get { return _fieldName; } }
        public string FieldValue { get { return _fieldValue; } }
        public ColumnType FieldType { get { return _fieldType; } }
    }
}
