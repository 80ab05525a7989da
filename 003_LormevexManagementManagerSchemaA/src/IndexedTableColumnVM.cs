using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
  /// <summary>
  /// Display wrapper around one column chosen for a new index (NewIndexWindowVM).
  /// </summary>
  internal class IndexedTableColumnVM : ViewModelBase
  {
    private readonly Column _column;

    public IndexedTableColumnVM(Column column)
    {
      if (column == null) throw new ArgumentNullException("column");

      _column = column;
    }

    public Column Column
    {
      get { return _column; }
    }

    public string Name
    {
      get { return ErrorHandler.TryExecuteDbAction(() => _column.Name, _column.Domain); }
    }
  }
}
