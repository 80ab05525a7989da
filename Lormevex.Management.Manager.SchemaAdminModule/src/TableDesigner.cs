/*
 * Exposes one table as a document in the designer framework and hands all content to a
 * TableDesignerUI built for that table. Unsaved-change state and saving pass straight through to
 * that UI, and the UI's change event is forwarded as the base class notification. The document is
 * identified by the fixed designer Id together with the hash of the table Id.
 */
using System;
using System.Windows;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SchemaAdminModule
{
  internal class TableDesigner : DocumentDesignerBase
  {
    public readonly Guid DesignerIdValue = new Guid("47523CD7-56E5-4231-BFA8-00ECC105E90E");

    // gesamte UI wird aus dem Designer-Modul übernommen:
    private readonly TableDesignerUI _designerUI;



    public TableDesigner(Table editedTable)
    {
      if (editedTable == null) throw new ArgumentNullException("editedTable");

      EditedTable = editedTable;
      _designerUI = new TableDesignerUI(editedTable);
      // Forwarding informs listeners of the designer whenever the UI's unsaved-changes state
      // changes.
      _designerUI.HasUnsavedChangesChanged += (o, e) => RaiseHasUnsavedChangesModified();
    }



    public Table EditedTable { get; private set; }



    public override Guid DesignerId
    {
      get { return DesignerIdValue; }
    }

    public override Domain AttachedDomain
    {
      get { return EditedTable.Domain; }
    }

    public override string DisplayName
    {
      get { return String.Format(EditedTable.Name); }
    }

    /// <summary>
    /// Derived from the table Id alone, so two designers for the same table report the same value.
    /// </summary>
    public override int DocumentHashCode
    {
      get { return EditedTable.Id.GetHashCode(); }
    }

    public override string IconPath
    {
      get { return "pack://application:,,,/Lormevex.Management.Manager.SchemaAdminModule;component/Images/design_table.png"; }
    }

    public override FrameworkElement DesignerUI
    {
      get { return _designerUI; }
    }

    public override bool HasUnsavedChanges
    {
      get { return _designerUI.HasUnsavedChanges; }
    }



    public override void SaveChanges()
    {
      _designerUI.SaveChanges();
    }

    public override void Initialize()
    {

    }
  }
}
