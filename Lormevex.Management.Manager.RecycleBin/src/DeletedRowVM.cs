/*
 * Holds one deleted row for display: its id, who deleted it and when, all fixed at construction.
 * RowIdValue keeps the raw Guid that the explorer UI hands to RowViewer. RowId and DeletedOn
 * produce display strings, with the date formatted through StringConverters on every read.
 */
using System;
using Lormevex.Management.Manager.Common;
using Lormevex.Core;

namespace Lormevex.Management.Manager.RecycleBin
{
    class DeletedRowVM : ViewModelBase
    {
        private readonly Guid _rowId;
        private readonly string _deletedBy;
        private readonly DateTime _deletedOn;


        public DeletedRowVM(Guid rowId, string deletedBy, DateTime deletedOn)
        {
            _rowId = rowId;
            _deletedBy = deletedBy;
            _deletedOn = deletedOn;
        }


        public string RowId { get { return _rowId.ToString(); } }
        public Guid RowIdValue { get { return _rowId; } }
        public string DeletedBy { get { return _deletedBy; } }
        public string DeletedOn { get { return StringConverters.DateTimeToString(_deletedOn); } }
    }
}
