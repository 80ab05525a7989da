/*
 * Wraps one Column for display in the column list, passing Id and Name through and turning the
 * column type and nullability into display strings. Refresh raises change notifications so
 * bindings re-read values from the wrapped Column after it was edited elsewhere.
 */
using System;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
  internal class TableColumnVM : ViewModelBase
  {
    private readonly Column _column;

    public TableColumnVM(Column column)
    {
      if (column == null) throw new ArgumentNullException("column");

      _column = column;
    }



    public Guid Id
    {
      get { return _column.Id; }
    }

    public string Name
    {
      get { return _column.Name; }
    }

    public string ColumnType
    {
      get
      {
        string type = ColumnTypeVM.GetColumnTypeName(_column.ColumnType);

        // String types append the maximum length, with a null length shown as max, so length 50
        // gives name(50); decimal types append precision and scale when both are non-null, as
        // (18,2), precision alone as (18), and otherwise the bare name.
        if (_column.ColumnType == Lormevex.Core.ColumnType.String)
        {
          int? maxLength = ErrorHandler.TryExecuteDbAction(() => ((StringColumn) _column).MaxLength, _column.Domain);
          type += String.Format("({0})", maxLength != null ? maxLength.ToString() : "max");
        }
        else if (_column.ColumnType == Lormevex.Core.ColumnType.Decimal)
        {
          int? precision = ErrorHandler.TryExecuteDbAction(() => ((DecimalColumn) _column).Precision, _column.Domain);
          int? scale = ErrorHandler.TryExecuteDbAction(() => ((DecimalColumn) _column).Scale, _column.Domain);

          if (precision != null && scale != null)
            type += String.Format("({0},{1})", precision, scale);
          else if (precision != null)
            type += String.Format("({0})", precision);
        }

        return type;
      }
    }

    public string AllowNulls
    {
      // Yes when the column accepts nulls, an empty string when it is NOT NULL.
      get { return !_column.IsNotNull ? "Yes" : string.Empty; }
    }

    public Column Column
    {
      get { return _column; }
    }



    public void Refresh()
    {
      RaisePropertyChanged("Name");
      RaisePropertyChanged("OrderIndex");
      RaisePropertyChanged("ColumnType");
      RaisePropertyChanged("AllowNulls");

      if (OnRefresh != null) OnRefresh(this, EventArgs.Empty);
    }
    public event EventHandler OnRefresh;
  }
}
