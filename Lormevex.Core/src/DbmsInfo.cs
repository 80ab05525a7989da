/*
 * Reads facts about the database host through the domain's DbAccess. Product name and version come
 * from stored procedure calls that return them in output parameters, the metadata version comes
 * from the meta_version table, and feature flags are read from and written to meta_dbms_features.
 * Name, version and the column-renaming flag are cached after the first read, and Refresh clears
 * them so the next access queries again. AdjustDbmsFeatures derives the column-renaming flag from
 * the product name and version and writes it back to the feature table.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;

namespace Lormevex.Core
{
    /// <summary>
    /// Provides information about RDBMS host.
    /// </summary>
    public sealed class DbmsInfo : IRefreshable
    {
        private readonly Domain _domain;

        #region Private Fields

        /// <summary>
        /// A null value means not fetched yet; the getter fills it on first access.
        /// </summary>
        private string _productName;
        private string _productVersion;
        /// <summary>
        /// Nullable so that null can mean "not read yet", apart from a stored false.
        /// </summary>
        private bool? _columnRenaming;

        #endregion

        /// <summary>
        /// Initializes a new instance of the DbmsInfo class for the specified domain.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <exception cref="System.ArgumentNullException">You need to specify a domain.</exception>
        internal DbmsInfo(Domain domain)
        {
            if (domain == null)
                throw new ArgumentNullException("domain");

            _domain = domain;
        }

        /// <summary>
        /// Gets the name of the database product.
        /// </summary>
        public string ProductName
        {
            get
            {
                {
                    if (_productName == null)
                    {
                        // The parameter is created outside the lambda so its Value can be read
                        // after ExecuteNonQuery returns; Size caps the returned text at 64
                        // characters, and the {call name(?)} escape binds it by position.
                        var productNameParam = _domain.DbAccess.CreateParameter("result", OdbcType.NVarChar, string.Empty);
                        productNameParam.Size = 64;
                        productNameParam.Direction = ParameterDirection.Output;
                        _domain.DbAccess.ExecuteNonQuery(cmd => {
                            cmd.CommandText = string.Format("{{call {0}(?)}}", _domain.GetObjectFullName("meta_get_dbms_name"));
                            cmd.Parameters.Add(productNameParam);
                        });
                        _productName = (string)productNameParam.Value;
                    }
                    return _productName;
                }
            }
        }

        /// <summary>
        /// Gets the version of the database product.
        /// </summary>
        public string ProductVersion
        {
            get
            {
                if (_productVersion == null)
                {
                    // Same output-parameter pattern as ProductName, against the version procedure.
                    var productVersionParam = _domain.DbAccess.CreateParameter("result", OdbcType.NVarChar, string.Empty);
                    productVersionParam.Size = 64;
                    productVersionParam.Direction = ParameterDirection.Output;
                    _domain.DbAccess.ExecuteNonQuery(cmd => {
                        cmd.CommandText = string.Format("{{call {0}(?)}}", _domain.GetObjectFullName("meta_get_dbms_version"));
                        cmd.Parameters.Add(productVersionParam);
                    });
                    _productVersion = (string)productVersionParam.Value;
                }
                return _productVersion;
            }
        }

        /// <summary>
        /// Returns the major version of the meta program.
        /// </summary>
        public int MetadataMajorVersion
        {
            get
            {
                // Not cached, so each access runs the query. The callback runs once per row, so
                // the last row's value wins; with no rows, or a null from DbValue.GetInteger, the
                // result stays 0.
                var resultValue = 0;
                _domain.DbAccess.ExecuteReader(
                    cmd => { cmd.CommandText = string.Format("select {0} from {1}", "major", _domain.GetObjectFullName("meta_version")); },
                    result => resultValue = DbValue.GetInteger(result["major"]).GetValueOrDefault());
                return resultValue;
            }
        }

        /// <summary>
        /// Returns the minor version of the meta program.
        /// </summary>
        public int MetadataMinorVersion
        {
            get
            {
                // Same query shape as MetadataMajorVersion, reading the minor column.
                var resultValue = 0;
                _domain.DbAccess.ExecuteReader(
                    cmd => { cmd.CommandText = string.Format("select {0} from {1}", "minor", _domain.GetObjectFullName("meta_version")); },
                    result => resultValue = DbValue.GetInteger(result["minor"]).GetValueOrDefault());
                return resultValue;
            }
        }

        /// <summary>
        /// Returns a value indicating whether columns can be renamed.
        /// </summary>
        public bool HasColumnRenaming
        {
            // The first get reads the flag from the table and caches it; the setter writes to the
            // table first and then updates the cache.
            get { return _columnRenaming ?? (_columnRenaming = ReadFeatureAvailability("COLUMN_RENAMING")).Value; }
            private set
            {
                SetFeatureAvailability("COLUMN_RENAMING", value);
                _columnRenaming = value;
            }
        }

        #region Methods

        internal void AdjustDbmsFeatures()
        {
            var productName = ProductName.ToLower();
            var majorVersion = 0;
            var minorVersion = 0;
            var productVersion = ProductVersion;
            var versionSplit = productVersion.Split('.');
            if (versionSplit.Length > 0)
                majorVersion = int.Parse(versionSplit[0]);
            if (versionSplit.Length > 1)
                minorVersion = int.Parse(versionSplit[1]);
            // The name is lowercased above, so "ORACLE" and "Oracle" both match.
            switch (productName)
            {
                case "oracle":
                    if (majorVersion < 9 || (majorVersion == 9 && minorVersion < 2))
                    {
                        HasColumnRenaming = false;
                        return;
                    }
                    HasColumnRenaming = true;
                    break;
                case "sqlserver":
                    HasColumnRenaming = true;
                    break;
            }
        }

        private bool ReadFeatureAvailability(string featureName)
        {
            // Defaults to true. When no row matches, ExecuteScalar yields null, which also counts
            // as enabled; a stored 1 means enabled and any other number disabled.
            var resultValue = true;
            _domain.DbAccess.ExecuteScalar(
                cmd => {
                    cmd.CommandText = string.Format("select {0} from {1} where {2}=?", "is_enabled", _domain.GetObjectFullName("meta_dbms_features"), "feature_name");
                    cmd.Parameters.Add(_domain.DbAccess.CreateParameter("feature_name", OdbcType.NVarChar, featureName));
                },
                result => resultValue = result == null || Convert.ToInt16(result) == 1);
            return resultValue;
        }

        /// <summary>
        /// If no row has this feature name, the update changes nothing and the flag is not stored,
        /// though the HasColumnRenaming setter still caches it.
        /// </summary>
        private void SetFeatureAvailability(string featureName, bool isEnabled)
        {
            _domain.DbAccess.ExecuteNonQuery(cmd => {
                cmd.CommandText = string.Format("update {0} set {1}=? where {2}=?", 
                    _domain.GetObjectFullName("meta_dbms_features"), "is_enabled", "feature_name");
                // ODBC parameters bind by position, so the Add order must match the order of the ?
                // marks. Storing 1 or 0 as SmallInt matches the Convert.ToInt16 read in
                // ReadFeatureAvailability.
                cmd.Parameters.Add(_domain.DbAccess.CreateParameter("is_enabled", OdbcType.SmallInt, isEnabled ? 1 : 0));
                cmd.Parameters.Add(_domain.DbAccess.CreateParameter("feature_name", OdbcType.NVarChar, featureName));
            });
        }

        #endregion

        #region IRefreshable Members

        /// <summary>
        /// Refreshes the object by re-fetching the properties from the underlying database.
        /// </summary>
        public void Refresh()
        {
            // Only the cached values are reset; the metadata versions are always queried fresh.
            _productName = null;
            _productVersion = null;
            _columnRenaming = null;
        }

        #endregion
    }
}
