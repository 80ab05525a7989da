/*
 * A dialog that lists the units of the parent unit's domain that may be placed under that parent,
 * and adds the one the user picks. The constructor fills the combo box once. The selection handler
 * turns the add button on or off. The add handler looks the chosen name up again in the domain,
 * adds that unit under the parent and closes the dialog with a true result. Domain reads and the
 * add itself go through ErrorHandler.TryExecuteDbAction, and a load that returns null leaves
 * nothing to list or search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lormevex.Core;
using Lormevex.Management.Manager.Common;

namespace Lormevex.Management.Manager.SecurityAdminModule
{
    /// <summary>
    /// Interaction logic for AddUnitInUnitWindow.xaml
    /// </summary>
    internal partial class AddUnitInUnitWindow : Window
    {
        private readonly Unit _parentUnit;

        public AddUnitInUnitWindow(Unit parentUnit)
        {
            if (parentUnit == null) throw new ArgumentNullException("parentUnit");

            _parentUnit = parentUnit;
            InitializeComponent();
            PopulateUnitList();
        }

        private void PopulateUnitList()
        {
            cbUnitList.Items.Clear();
            var units = ErrorHandler.TryExecuteDbAction(() => _parentUnit.Domain.Units.ToList(), _parentUnit.Domain);
            if (units == null) return;

            foreach (var unit in units.OrderBy(r => r.Name))
            {
                var containsUnit = ErrorHandler.TryExecuteDbAction(() => _parentUnit.ContainsUnit(unit), _parentUnit.Domain);

                // A unit is offered only if three things hold: its name differs from the parent's,
                // the parent does not already contain it, and the parent is not found anywhere
                // below it. The last check keeps the hierarchy from gaining a loop. A null
                // containment result also leaves the unit out.
                if (unit.Name != _parentUnit.Name && containsUnit == false && !UnitIsAmongChildren(unit, _parentUnit))
                    cbUnitList.Items.Add(unit.Name);
            }

            if (cbUnitList.Items.Count > 0)
                cbUnitList.SelectedIndex = 0;
        }

        /// <summary>
        /// Searches depth-first, by name, through currentUnit's child units at every level, and
        /// returns true as soon as a unit named like targetUnit turns up.
        /// </summary>
        private bool UnitIsAmongChildren(Unit currentUnit, Unit targetUnit)
        {
            IList<Unit> units = ErrorHandler.TryExecuteDbAction(() => currentUnit.ChildUnits.ToList(), currentUnit.Domain);
            if (units == null) return false;

            foreach (var unit in units)
            {
                if (unit.Name == targetUnit.Name) return true;
                if (UnitIsAmongChildren(unit, targetUnit)) return true;
            }

            return false;
        }

        private Unit SelectedUnit
        {
            get
            {
                if (cbUnitList.SelectedIndex < 0 || cbUnitList.SelectedIndex >= cbUnitList.Items.Count) return null;

                // The combo box holds names only, so the unit is fetched from the domain again on
                // every read.
                return ErrorHandler.TryExecuteDbAction(() => _parentUnit.Domain.GetUnit((string)cbUnitList.SelectedItem), _parentUnit.Domain);
            }
        }

        private void SelectedUnitChanged(object sender, SelectionChangedEventArgs e)
        {
            btAddUnit.IsEnabled = SelectedUnit != null;
        }

        private void AddUnit(object sender, RoutedEventArgs e)
        {
            var selectedUnit = SelectedUnit;
            if (selectedUnit == null) return;

            // If the user may not change security, the dialog stays open and nothing is added.
            if (_parentUnit.Domain.CurrentUserCanChangeSecurity() == false) return;

            ErrorHandler.TryExecuteDbAction(() =>
            {
                if (_parentUnit.ContainsUnit(selectedUnit)) return;

                _parentUnit.AddUnit(selectedUnit);
            }, _parentUnit.Domain);

            DialogResult = true;
        }
    }
}
