using System;

namespace Lormevex.Core
{
    /// <summary>
    /// Ids of the ten system columns and of the default indexes of a new table; the constructor
    /// fills each with a new id, and a restore sets the ids it read.
    /// </summary>
    public sealed class TableParameters
    {
        public TableParameters()
        {
            IdColumnId = Guid.NewGuid();
            OwnerColumnId = Guid.NewGuid();
            CreatedByColumnId = Guid.NewGuid();
            CreatedOnColumnId = Guid.NewGuid();
            UpdatedByColumnId = Guid.NewGuid();
            UpdatedOnColumnId = Guid.NewGuid();
            DeletedByColumnId = Guid.NewGuid();
            DeletedOnColumnId = Guid.NewGuid();
            IsActiveColumnId = Guid.NewGuid();
            RowVersionColumnId = Guid.NewGuid();
            IdColumnIndexId = Guid.NewGuid();
            IsActiveColumnIndexId = Guid.NewGuid();
            DefaultIndexes = true;
        }

        public Guid IdColumnId { get; set; }
        public Guid OwnerColumnId { get; set; }
        public Guid CreatedByColumnId { get; set; }
        public Guid CreatedOnColumnId { get; set; }
        public Guid UpdatedByColumnId { get; set; }
        public Guid UpdatedOnColumnId { get; set; }
        public Guid DeletedByColumnId { get; set; }
        public Guid DeletedOnColumnId { get; set; }
        public Guid IsActiveColumnId { get; set; }
        public Guid RowVersionColumnId { get; set; }

        /// <summary>
        /// When set, Domain.AddTable adds a unique index on id and an index on is_active.
        /// </summary>
        public bool DefaultIndexes { get; set; }
        public Guid IdColumnIndexId { get; set; }
        public Guid IsActiveColumnIndexId { get; set; }
    }
}
