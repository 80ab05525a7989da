using Lormevex.Core;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
  /// <summary>
  /// One column chosen for a new index (NewIndexWindowVM), shown like a table column.
  /// </summary>
  internal class IndexedTableColumnVM : TableColumnVM
  {
    public IndexedTableColumnVM(Column column) : base(column)
    {
    }
  }
}
