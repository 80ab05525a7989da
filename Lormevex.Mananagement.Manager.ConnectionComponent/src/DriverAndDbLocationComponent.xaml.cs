/*
 * Provides a control that holds the connection location: driver type, driver name, host, port,
 * database name and schema. Each property reads and writes its input control directly, so nothing
 * is stored apart from the controls. Refresh fills the driver-name dropdown with ODBC drivers
 * registered on the local machine, sorted by name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace Lormevex.Mananagement.Manager.ConnectionComponent
{
    public partial class DriverAndDbLocationComponent
    {
        public DriverAndDbLocationComponent()
        {
            InitializeComponent();
        }

        #region Connection Parameters

        public string DriverType
        {
            get { return cbDriverType.Text; }
            set { cbDriverType.Text = value; }
        }

        public string DriverName
        {
            get { return cbDriverName.Text; }
            set { cbDriverName.Text = value; }
        }

        public string Host
        {
            get { return tbHost.Text; }
            set { tbHost.Text = value; }
        }

        public int? PortNumber
        {
            get { return tbPort.Value; }
            set { tbPort.Value = value; }
        }

        public string DbName
        {
            get { return tbDbName.Text; }
            set { tbDbName.Text = value; }
        }

        public string Schema
        {
            get { return tbSchema.Text; }
            set { tbSchema.Text = value; }
        }

        public bool SchemaIsVisible
        {
            // The getter checks only the schema field; the setter uses Hidden, which keeps the
            // layout space, unlike Collapsed.
            get { return gSchema.Visibility == Visibility.Visible; }
            set
            {
                tSchema.Visibility = value ? Visibility.Visible : Visibility.Hidden;
                gSchema.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        #endregion

        public void Refresh()
        {
            // The typed driver name is kept and restored after the list is rebuilt, so the current
            // choice survives the refresh even when that name is not a registered driver.
            string driverName = cbDriverName.Text;

            cbDriverName.Items.Clear();
            foreach (string name in from n in ReadOdbcDriverNames()
                                    orderby n
                                    select n)
            {
                cbDriverName.Items.Add(name);
            }

            cbDriverName.Text = driverName;
        }

        /// <summary>
        /// Reads the value names under the ODBC Drivers key, which are the driver names; a missing
        /// key gives an empty sequence. The sequence is lazy, so the registry is read only when it
        /// is enumerated.
        /// </summary>
        private IEnumerable<string> ReadOdbcDriverNames()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\ODBC\ODBCINST.INI\ODBC Drivers");
            if (key == null) yield break;
            foreach (string name in key.GetValueNames())
            {
                yield return name;
            }
        }
    }
}
