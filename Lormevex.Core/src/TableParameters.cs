using System;

namespace Lormevex.Core
{
    /// <summary>
    /// Ids of the ten system columns and of the default indexes of a new table; the constructor
    /// fills each with a new id.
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

        public Guid IdColumnId { get; private set; }
        public Guid OwnerColumnId { get; private set; }
        public Guid CreatedByColumnId { get; private set; }
        public Guid CreatedOnColumnId { get; private set; }
        public Guid UpdatedByColumnId { get; private set; }
        public Guid UpdatedOnColumnId { get; private set; }
        public Guid DeletedByColumnId { get; private set; }
        public Guid DeletedOnColumnId { get; private set; }
        public Guid IsActiveColumnId { get; private set; }
        public Guid RowVersionColumnId { get; private set; }

        /// <summary>
        /// When set, Domain.AddTable adds a unique index on id and an index on is_active.
        /// </summary>
        public bool DefaultIndexes { get; set; }
        public Guid IdColumnIndexId { get; private set; }
        public Guid IsActiveColumnIndexId { get; private set; }
    }
}
