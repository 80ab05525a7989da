/*
 * Wraps one Index for display in the index list, exposing its display name and a uniqueness text
 * that reads the index's IsUnique through ErrorHandler.TryExecuteDbAction on each get.
 */
using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
    #region Types

    internal class TableIndexVM : ViewModelBase
    {
        // Fields
        private readonly Index _index;

        // Constructors
        public TableIndexVM(Index index)
        {
            if (index == null) { throw new ArgumentNullException("index"); }

            _index = index;
        }

        // Properties
        public Index Index
        {
            get { return _index; }
        }

        public string DisplayName
        {
            get { return CommonObjectDisplayNames.GetIndexDisplayName(_index); }
        }

        public string IsUnique
        {
            get
            {
                // Yields "Yes" for unique indexes and an empty string otherwise, so only unique
                // ones show a mark.
                return ErrorHandler.TryExecuteDbAction(() => _index.IsUnique, _index.Domain) ? "Yes" : string.Empty;
            }
        }
    }

    #endregion
}
